// Stand-in of the game engine's API: the frame loop that drives it (the stand-in's own driver), Time, Screen and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class GUIControlRecord
    {
        public string Kind;
        public Rect Rect;
        public string Text;

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} [{1:0.#},{2:0.#},{3:0.#},{4:0.#}] {5}", Kind, Rect.x, Rect.y, Rect.width, Rect.height, (Text ?? string.Empty).Replace("\r", string.Empty).Replace("\n", "\\n"));
        }
    }

    /// <summary>The stand-in's driver: runs frames in simulated time and feeds queued input. Coordinates are GUI ones (origin top-left).</summary>
    public static class EngineLoop
    {
        public const float DeltaTime = 1f / 32f;

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Component> s_components = new List<Component>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
        static readonly Queue<List<Event>> s_input = new Queue<List<Event>>();
        static List<GUIControlRecord> s_lastControls = new List<GUIControlRecord>();
        static string s_persistentDataPath;
        internal static float s_time;
        static int s_frame;

        public static string PersistentDataPath
        {
            get { return s_persistentDataPath ?? Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "persistent")); }
            set { s_persistentDataPath = value; }
        }
        public static RuntimePlatform Platform { get; set; } = DefaultPlatform();
        public static SystemLanguage SystemLanguage { get; set; } = DefaultLanguage();
        public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool IsDebugBuild { get; set; } = true;
        public static int ScreenWidth { get; set; } = 1024;
        public static int ScreenHeight { get; set; } = 768;
        public static List<GUIControlRecord> LastControls { get { return s_lastControls; } }

        static RuntimePlatform DefaultPlatform()
        {
            if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
            return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        }

        static SystemLanguage DefaultLanguage()
        {
            switch (CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
            {
                case "fr": return SystemLanguage.French;
                case "de": return SystemLanguage.German;
                case "en": return SystemLanguage.English;
                case "es": return SystemLanguage.Spanish;
                case "it": return SystemLanguage.Italian;
                default: return SystemLanguage.Unknown;
            }
        }

        public static void Reset()
        {
            // Objects made while others are torn down (a singleton found again) go too.
            for (int l_round = 0; l_round < 10 && s_objects.Count > 0; l_round++)
            {
                foreach (GameObject l_go in s_objects.ToArray())
                {
                    if (l_go.transform.parent == null) DestroyNow(l_go);
                }
            }
            s_objects.Clear();
            s_components.Clear();
            s_coroutines.Clear();
            s_destroys.Clear();
            s_input.Clear();
            s_lastControls = new List<GUIControlRecord>();
            s_time = 0f;
            s_frame = 0;
            Input.Clear();
            GUI.ClearState();
            Event.current = null;
            ScreenWidth = 1024;
            ScreenHeight = 768;
            Platform = DefaultPlatform();
            SystemLanguage = DefaultLanguage();
            InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            IsDebugBuild = true;
            PlayerPrefs.s_prefs = null;
            Resources.s_cache.Clear();
        }

        public static void Frame()
        {
            s_time += DeltaTime;
            s_frame++;
            WWW.WaitPending();
            List<Event> l_events = s_input.Count > 0 ? s_input.Dequeue() : new List<Event>();
            Input.Apply(l_events);

            foreach (Component l_c in s_components.ToArray())
            {
                if (!l_c.m_awoken && !l_c.m_destroyed && l_c.gameObject.activeInHierarchy) Wake(l_c);
            }
            foreach (MonoBehaviour l_mb in Behaviours())
            {
                if (!l_mb.m_started && Runs(l_mb))
                {
                    l_mb.m_started = true;
                    Messages.Send(l_mb, "Start");
                }
            }
            // FixedUpdate runs exactly once per frame here, just before Update. Unity runs it zero
            // or more times per frame on its own fixed timestep.
            Broadcast("FixedUpdate");
            Broadcast("Update");
            RunCoroutines(false);
            Broadcast("LateUpdate");

            GuiPass(NewEvent(EventType.Layout));
            foreach (Event l_e in l_events)
            {
                EventType l_type = l_e.type;
                GuiPass(l_e);
                GUI.EndEvent(l_type, l_e);
            }
            GUI.s_records = new List<GUIControlRecord>();
            GuiPass(NewEvent(EventType.Repaint));
            s_lastControls = GUI.s_records;
            GUI.s_records = null;
            Event.current = null;

            RunCoroutines(true);
            foreach (KeyValuePair<Object, float> l_d in s_destroys.ToArray())
            {
                if (l_d.Value <= s_time)
                {
                    s_destroys.Remove(l_d);
                    DestroyNow(l_d.Key);
                }
            }
        }

        public static void Frames(int a_count)
        {
            for (int l_i = 0; l_i < a_count; l_i++) Frame();
        }

        public static void RunFor(float a_seconds)
        {
            float l_end = s_time + a_seconds;
            while (s_time < l_end) Frame();
        }

        public static bool RunUntil(Func<bool> a_condition, int a_maxFrames = 2000)
        {
            for (int l_i = 0; l_i < a_maxFrames; l_i++)
            {
                if (a_condition()) return true;
                Frame();
            }
            return a_condition();
        }

        public static void Step()
        {
            while (s_input.Count > 0) Frame();
            Frame();
        }

        public static void MouseDown(float a_x, float a_y, int a_button = 0) { Queue(MouseEvent(EventType.MouseDown, a_x, a_y, a_button)); }
        public static void MouseUp(float a_x, float a_y, int a_button = 0) { Queue(MouseEvent(EventType.MouseUp, a_x, a_y, a_button)); }
        public static void MouseMove(float a_x, float a_y) { Queue(MouseEvent(EventType.MouseMove, a_x, a_y, 0)); }
        public static void Click(float a_x, float a_y)
        {
            MouseDown(a_x, a_y);
            MouseUp(a_x, a_y);
        }
        public static void KeyDown(KeyCode a_key) { Queue(KeyEvent(EventType.KeyDown, a_key, Input.CharOf(a_key))); }
        public static void KeyUp(KeyCode a_key) { Queue(KeyEvent(EventType.KeyUp, a_key, '\0')); }
        public static void PressKey(KeyCode a_key)
        {
            KeyDown(a_key);
            KeyUp(a_key);
        }

        /// <summary>One batch: a KeyDown event per character ('\n' as the Return key), for the GUI only (no key is held).</summary>
        public static void Type(string a_text)
        {
            List<Event> l_batch = new List<Event>();
            foreach (char l_ch in a_text)
            {
                Event l_e = KeyEvent(EventType.KeyDown, l_ch == '\n' ? KeyCode.Return : KeyCode.None, l_ch)[0];
                l_e.m_typed = true;
                l_batch.Add(l_e);
            }
            s_input.Enqueue(l_batch);
        }

        static List<Event> MouseEvent(EventType a_type, float a_x, float a_y, int a_button)
        {
            return new List<Event> { new Event { type = a_type, m_mouse = new Vector2(a_x, a_y), button = a_button } };
        }

        static List<Event> KeyEvent(EventType a_type, KeyCode a_key, char a_char)
        {
            return new List<Event> { new Event { type = a_type, keyCode = a_key, character = a_char } };
        }

        static void Queue(List<Event> a_batch) { s_input.Enqueue(a_batch); }

        static Event NewEvent(EventType a_type) { return new Event { type = a_type, m_mouse = Input.s_mouse }; }

        public static string DumpControls()
        {
            StringBuilder l_sb = new StringBuilder();
            foreach (GUIControlRecord l_r in s_lastControls) l_sb.AppendLine(l_r.ToString());
            return l_sb.ToString();
        }

        public static GUIControlRecord FindControl(string a_textPart)
        {
            return s_lastControls.Find(a_r => a_r.Text != null && a_r.Text.Contains(a_textPart));
        }

        public static void Quit()
        {
            foreach (MonoBehaviour l_mb in Behaviours())
            {
                if (l_mb.gameObject.activeInHierarchy) Messages.Send(l_mb, "OnApplicationQuit");
            }
        }

        public static void Pause(bool a_paused)
        {
            foreach (MonoBehaviour l_mb in Behaviours())
            {
                if (l_mb.gameObject.activeInHierarchy) Messages.Send(l_mb, "OnApplicationPause", a_paused);
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> l_list = new List<MonoBehaviour>();
            foreach (Component l_c in s_components)
            {
                if (l_c is MonoBehaviour) l_list.Add((MonoBehaviour)l_c);
            }
            return l_list;
        }

        static bool Runs(MonoBehaviour a_mb)
        {
            return !a_mb.m_destroyed && a_mb.m_enabled && a_mb.m_awoken && a_mb.gameObject.activeInHierarchy;
        }

        static void Broadcast(string a_message)
        {
            foreach (MonoBehaviour l_mb in Behaviours())
            {
                if (l_mb.m_started && Runs(l_mb)) Messages.Send(l_mb, a_message);
            }
        }

        // Input goes first to the lowest depth (drawn last, on top); drawing goes from the highest depth down.
        static void GuiPass(Event a_event)
        {
            bool l_input = a_event.type != EventType.Layout && a_event.type != EventType.Repaint;
            foreach (MonoBehaviour l_mb in Behaviours().OrderBy(a_mb => l_input ? a_mb.m_guiDepth : -a_mb.m_guiDepth))
            {
                if (!l_mb.m_started || !Runs(l_mb) || Messages.Find(l_mb.GetType(), "OnGUI", false) == null) continue;
                Event.current = a_event;
                GUI.BeginCall(l_mb);
                Messages.Send(l_mb, "OnGUI");
            }
            GUI.BeginCall(null);
        }

        // Awake, then OnEnable when enabled: run at once for an active object, on activation otherwise.
        internal static void Wake(Component a_c)
        {
            MonoBehaviour l_mb = a_c as MonoBehaviour;
            if (!a_c.m_awoken)
            {
                a_c.m_awoken = true;
                if (l_mb != null) Messages.Send(l_mb, "Awake");
            }
            if (l_mb != null && l_mb.m_enabled && !l_mb.m_live && !l_mb.m_destroyed && l_mb.gameObject.activeInHierarchy)
            {
                l_mb.m_live = true;
                Messages.Send(l_mb, "OnEnable");
            }
        }

        internal static void Activate(GameObject a_go)
        {
            foreach (Component l_c in a_go.m_components.ToArray())
            {
                if (!l_c.m_destroyed && a_go.activeInHierarchy) Wake(l_c);
            }
            foreach (Transform l_child in a_go.transform.m_children.ToArray())
            {
                if (l_child.gameObject.m_activeSelf) Activate(l_child.gameObject);
            }
        }

        internal static void Deactivate(GameObject a_go)
        {
            foreach (Component l_c in a_go.m_components.ToArray()) Disable(l_c);
            foreach (Transform l_child in a_go.transform.m_children.ToArray())
            {
                if (l_child.gameObject.m_activeSelf) Deactivate(l_child.gameObject);
            }
        }

        static void Disable(Component a_c)
        {
            MonoBehaviour l_mb = a_c as MonoBehaviour;
            if (l_mb == null) return;
            foreach (Coroutine l_co in s_coroutines)
            {
                if (l_co.m_owner == l_mb) l_co.m_done = true;
            }
            if (l_mb.m_live)
            {
                l_mb.m_live = false;
                Messages.Send(l_mb, "OnDisable");
            }
        }

        internal static void DestroyLater(Object a_obj, float a_delay)
        {
            if (a_obj != null) s_destroys.Add(new KeyValuePair<Object, float>(a_obj, s_time + a_delay));
        }

        static void DestroyNow(Object a_obj)
        {
            if (a_obj == null) return;
            GameObject l_go = a_obj as GameObject;
            Component l_c = a_obj as Component;
            if (l_go != null)
            {
                foreach (Component l_comp in l_go.m_components.ToArray())
                {
                    if (!(l_comp is Transform)) DestroyNow(l_comp);
                }
                foreach (Transform l_child in l_go.transform.m_children.ToArray()) DestroyNow(l_child.gameObject);
                l_go.transform.parent = null;
                s_objects.Remove(l_go);
                s_components.Remove(l_go.transform);
                l_go.transform.m_destroyed = true;
            }
            else if (l_c is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject.");
                return;
            }
            else if (l_c != null)
            {
                Disable(l_c);
                if (l_c.m_awoken && l_c is MonoBehaviour) Messages.Send((MonoBehaviour)l_c, "OnDestroy");
                l_c.gameObject.m_components.Remove(l_c);
                s_components.Remove(l_c);
            }
            a_obj.m_destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour a_owner, IEnumerator a_routine, string a_name)
        {
            if (!a_owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + a_owner.name + "' is inactive!");
                return null;
            }
            Coroutine l_c = new Coroutine { m_owner = a_owner, m_methodName = a_name };
            l_c.m_stack.Push(a_routine);
            s_coroutines.Add(l_c);
            Resume(l_c);
            return l_c;
        }

        // Runs the coroutine to its next wait; a yielded enumerator runs nested until it ends.
        static void Resume(Coroutine a_c)
        {
            while (!a_c.m_done)
            {
                IEnumerator l_top = a_c.m_stack.Peek();
                bool l_more;
                try
                {
                    l_more = l_top.MoveNext();
                }
                catch (Exception l_e)
                {
                    Debug.LogError(l_e.ToString());
                    a_c.m_done = true;
                    return;
                }
                if (a_c.m_done) return;
                if (!l_more)
                {
                    a_c.m_stack.Pop();
                    a_c.m_done = a_c.m_stack.Count == 0;
                    continue;
                }
                object l_wait = l_top.Current;
                if (l_wait is IEnumerator)
                {
                    a_c.m_stack.Push((IEnumerator)l_wait);
                    continue;
                }
                a_c.m_wait = l_wait;
                a_c.m_frame = s_frame;
                a_c.m_until = l_wait is WaitForSeconds ? s_time + ((WaitForSeconds)l_wait).m_seconds : 0f;
                return;
            }
        }

        static void RunCoroutines(bool a_endOfFrame)
        {
            foreach (Coroutine l_c in s_coroutines.ToArray())
            {
                if (l_c.m_done || a_endOfFrame != l_c.m_wait is WaitForEndOfFrame) continue;
                if (l_c.m_owner.m_destroyed || !l_c.m_owner.gameObject.activeInHierarchy)
                {
                    l_c.m_done = true;
                    continue;
                }
                if (!a_endOfFrame && l_c.m_frame == s_frame) continue;
                if (l_c.m_wait is WaitForSeconds && s_time < l_c.m_until) continue;
                if (l_c.m_wait is WWW && !((WWW)l_c.m_wait).isDone) continue;
                if (l_c.m_wait is Coroutine && !((Coroutine)l_c.m_wait).m_done) continue;
                Resume(l_c);
            }
            s_coroutines.RemoveAll(a_c => a_c.m_done);
        }
    }

    public static class Time
    {
        /// <summary>
        /// Counts only simulated time. It grows by exactly the fixed step at the start of each
        /// Frame call and stands still between calls, unlike Unity's clock.
        /// </summary>
        public static float time { get { return EngineLoop.s_time; } }
        /// <summary>
        /// Always the fixed 1/32 second step, whereas Unity reports the measured duration of the
        /// last frame.
        /// </summary>
        public static float deltaTime { get { return EngineLoop.DeltaTime; } }
    }

    public static class Screen
    {
        public static int width { get { return EngineLoop.ScreenWidth; } }
        public static int height { get { return EngineLoop.ScreenHeight; } }
        /// <summary>
        /// A fixed 96, whereas Unity reports the device's dpi, or 0 when it cannot be determined.
        /// </summary>
        public static float dpi { get { return 96f; } }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return EngineLoop.IsDebugBuild; } }
        /// <summary>
        /// These only write a line to standard output, prefixed for warnings and errors. There is
        /// no stack trace, no context object and no log callbacks, as there are in Unity.
        /// </summary>
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }
}

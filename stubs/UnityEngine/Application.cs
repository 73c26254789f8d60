// Stand-in of the game engine's API: Application, PlayerPrefs (kept in a file), WWW (HttpClient and file://) and WWWForm.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor,
    }

    public enum SystemLanguage { English, French, German, Italian, Spanish, Unknown }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static RuntimePlatform platform { get { return EngineLoop.Platform; } }
        public static bool isPlaying { get { return true; } }
        public static bool isWebPlayer { get { return platform == RuntimePlatform.WindowsWebPlayer || platform == RuntimePlatform.OSXWebPlayer; } }
        /// <summary>
        /// This is the executable's folder here; a Unity Windows or Linux player gives its _Data
        /// folder instead.
        /// </summary>
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar); } }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(EngineLoop.PersistentDataPath);
                return EngineLoop.PersistentDataPath;
            }
        }
        /// <summary>The page's address in a web player; empty in this desktop player.</summary>
        public static string absoluteURL { get { return isWebPlayer ? "file://" + dataPath + "/index.html" : string.Empty; } }
        public static SystemLanguage systemLanguage { get { return EngineLoop.SystemLanguage; } }
        public static NetworkReachability internetReachability { get { return EngineLoop.InternetReachability; } }
    }

    /// <summary>Kept in persistentDataPath/playerprefs.txt ("type key value" per line, escaped), written on every change.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> s_prefs;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (s_prefs != null) return s_prefs;
                s_prefs = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return s_prefs;
                foreach (string l_line in File.ReadAllLines(FilePath))
                {
                    string[] l_f = l_line.Split('\t');
                    if (l_f.Length != 3) continue;
                    string l_value = Unescape(l_f[2]);
                    s_prefs[Unescape(l_f[1])] = l_f[0] == "i" ? int.Parse(l_value, CultureInfo.InvariantCulture)
                        : l_f[0] == "f" ? (object)float.Parse(l_value, CultureInfo.InvariantCulture) : l_value;
                }
                return s_prefs;
            }
        }

        static string Escape(string a_s) { return a_s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string a_s)
        {
            StringBuilder l_sb = new StringBuilder();
            for (int l_i = 0; l_i < a_s.Length; l_i++)
            {
                char l_c = a_s[l_i];
                if (l_c == '\\' && l_i + 1 < a_s.Length)
                {
                    char l_n = a_s[++l_i];
                    l_c = l_n == 't' ? '\t' : l_n == 'n' ? '\n' : l_n == 'r' ? '\r' : l_n;
                }
                l_sb.Append(l_c);
            }
            return l_sb.ToString();
        }

        public static void Save()
        {
            StringBuilder l_sb = new StringBuilder();
            foreach (KeyValuePair<string, object> l_p in Prefs)
            {
                string l_type = l_p.Value is int ? "i" : l_p.Value is float ? "f" : "s";
                string l_value = l_p.Value is float ? ((float)l_p.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(l_p.Value, CultureInfo.InvariantCulture);
                l_sb.Append(l_type).Append('\t').Append(Escape(l_p.Key)).Append('\t').Append(Escape(l_value)).Append('\n');
            }
            File.WriteAllText(FilePath, l_sb.ToString());
        }

        /// <summary>
        /// Every Set, and DeleteKey too, rewrites the whole file at once, where Unity keeps changes
        /// in memory until PlayerPrefs.Save or quit.
        /// </summary>
        static void Set(string a_key, object a_value)
        {
            Prefs[a_key] = a_value;
            Save();
        }

        static T Get<T>(string a_key, T a_default)
        {
            object l_v;
            return Prefs.TryGetValue(a_key, out l_v) && l_v is T ? (T)l_v : a_default;
        }

        public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static string GetString(string key) { return Get(key, string.Empty); }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (Prefs.Remove(key)) Save();
        }

        public static void DeleteAll()
        {
            Prefs.Clear();
            Save();
        }
    }

    public class WWWForm
    {
        /// <summary>
        /// Every form goes out as multipart/form-data here, even with text fields only; Unity's
        /// WWWForm sends such a form URL-encoded.
        /// </summary>
        readonly MultipartFormDataContent m_content = new MultipartFormDataContent();

        public void AddField(string fieldName, string value) { m_content.Add(new StringContent(value ?? string.Empty, Encoding.UTF8), fieldName); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            ByteArrayContent l_part = new ByteArrayContent(contents);
            l_part.Headers.ContentType = new MediaTypeHeaderValue(mimeType ?? "application/octet-stream");
            m_content.Add(l_part, fieldName, fileName ?? fieldName + ".dat");
        }

        internal HttpContent content { get { return m_content; } }
    }

    /// <summary>A download: http(s) through one shared HttpClient (GET, or POST of the form), file:// read from disk.</summary>
    public class WWW
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        static readonly List<WWW> s_pending = new List<WWW>();

        readonly Task m_task;
        byte[] m_bytes = new byte[0];
        string m_error;
        Texture2D m_texture;
        AssetBundle m_assetBundle;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                try { m_bytes = File.ReadAllBytes(Uri.UnescapeDataString(url.Substring("file://".Length))); }
                catch (Exception l_e) { m_error = "Couldn't open file " + url + ": " + l_e.Message; }
                m_task = Task.CompletedTask;
                return;
            }
            m_task = Fetch(form);
            lock (s_pending) s_pending.Add(this);
        }

        async Task Fetch(WWWForm a_form)
        {
            try
            {
                HttpResponseMessage l_r = a_form == null ? await s_client.GetAsync(url).ConfigureAwait(false)
                    : await s_client.PostAsync(url, a_form.content).ConfigureAwait(false);
                m_bytes = await l_r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!l_r.IsSuccessStatusCode) m_error = (int)l_r.StatusCode + " " + l_r.ReasonPhrase;
            }
            catch (Exception l_e)
            {
                m_error = l_e.Message;
            }
        }

        /// <summary>Waits (real time, at most 15 s in all) for the requests under way, so a local answer comes by the next frame.</summary>
        internal static void WaitPending()
        {
            // This blocks the calling thread, where Unity's WWW never blocks a frame and simply
            // reports isDone later.
            WWW[] l_pending;
            lock (s_pending)
            {
                l_pending = s_pending.ToArray();
                s_pending.Clear();
            }
            DateTime l_end = DateTime.UtcNow.AddSeconds(15);
            foreach (WWW l_w in l_pending)
            {
                TimeSpan l_left = l_end - DateTime.UtcNow;
                if (l_left > TimeSpan.Zero) l_w.m_task.Wait(l_left);
                if (!l_w.m_task.IsCompleted) lock (s_pending) s_pending.Add(l_w);
            }
        }

        public string url { get; private set; }
        public bool isDone { get { return m_task.IsCompleted; } }
        public string error { get { return isDone ? m_error : null; } }
        public byte[] bytes { get { return isDone ? m_bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        /// <summary>A texture of the image's size; data that is no image gives the engine's 8x8 placeholder.</summary>
        public Texture2D texture
        {
            get
            {
                if (m_texture == null)
                {
                    m_texture = new Texture2D(8, 8);
                    m_texture.LoadImage(bytes);
                }
                return m_texture;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (m_assetBundle == null) m_assetBundle = AssetBundle.FromBytes(bytes, Path.GetFileNameWithoutExtension(new Uri(url).LocalPath));
                return m_assetBundle;
            }
        }
    }
}

// Stand-in of the game engine's API: audio, physics, camera, animation, rendering and device pieces, as plain values or logged calls.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>Plays nothing: a clip has a length, read from a WAV header (other formats: one second).</summary>
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        /// <summary>
        /// Always true here, even for a clip that Unity would still be loading.
        /// </summary>
        public bool isReadyToPlay { get { return true; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }

        internal static AudioClip FromFile(byte[] a_d, bool a_wav)
        {
            int l_channels = 1, l_rate = 44100, l_align = 2, l_dataSize = 2 * 44100;
            if (a_wav && a_d.Length >= 12 && a_d[0] == 'R' && a_d[1] == 'I' && a_d[8] == 'W' && a_d[9] == 'A')
            {
                for (int l_p = 12; l_p + 8 <= a_d.Length; l_p += 8 + BitConverter.ToInt32(a_d, l_p + 4) + (BitConverter.ToInt32(a_d, l_p + 4) & 1))
                {
                    string l_id = System.Text.Encoding.ASCII.GetString(a_d, l_p, 4);
                    if (l_id == "fmt " && l_p + 22 <= a_d.Length)
                    {
                        l_channels = BitConverter.ToInt16(a_d, l_p + 10);
                        l_rate = BitConverter.ToInt32(a_d, l_p + 12);
                        l_align = BitConverter.ToInt16(a_d, l_p + 20);
                    }
                    else if (l_id == "data")
                    {
                        l_dataSize = BitConverter.ToInt32(a_d, l_p + 4);
                        break;
                    }
                }
            }
            return Create(string.Empty, l_dataSize / Math.Max(l_align, 1), l_channels, l_rate, false);
        }
    }

    /// <summary>Playing lasts the clip's length in simulated time; no sound comes out.</summary>
    public class AudioSource : Behaviour
    {
        bool m_playing, m_paused;
        float m_start, m_remaining;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;

        public bool isPlaying { get { return m_playing && clip != null && Time.time < m_start + clip.length; } }

        /// <summary>Starts the clip, or resumes it where it was paused.</summary>
        public void Play()
        {
            m_start = m_paused && clip != null ? Time.time - (clip.length - m_remaining) : Time.time;
            m_playing = true;
            m_paused = false;
        }

        public void Pause()
        {
            if (!isPlaying) return;
            m_remaining = m_start + clip.length - Time.time;
            m_playing = false;
            m_paused = true;
        }

        /// <summary>Fires the clip over what plays; the source's own clip and isPlaying are left as they are.</summary>
        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) Debug.LogError("PlayOneShot was called with a null AudioClip.");
        }
    }

    public class AudioListener : Behaviour { }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera of an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Component l_c in EngineLoop.s_components)
                {
                    Camera l_cam = l_c as Camera;
                    if (l_cam != null && l_cam.enabled && l_cam.gameObject.activeInHierarchy && l_cam.gameObject.tag == "MainCamera") return l_cam;
                }
                return null;
            }
        }
        public static Camera mainCamera { get { return main; } }

        /// <summary>
        /// Always the whole screen here, unlike Unity, where a camera's viewport rectangle can make
        /// it smaller.
        /// </summary>
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        /// <summary>No projection here: x and y are taken as screen coordinates.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
    }

    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126,
    }

    /// <summary>No integration: forces change the velocity, and the body moves only when its position is set.</summary>
    public class Rigidbody : Component
    {
        public float mass = 1f;
        /// <summary>
        /// Drag, useGravity, interpolation and constraints are only stored and nothing applies them
        /// here, whereas Unity's physics uses all of them on every step.
        /// </summary>
        public float drag;
        public bool useGravity = true;
        public RigidbodyInterpolation interpolation;
        public RigidbodyConstraints constraints;
        public Vector3 velocity;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        /// <summary>One physics step of the force: velocity += force / mass * deltaTime.</summary>
        public void AddForce(Vector3 force) { velocity += force * (Time.deltaTime / mass); }
    }

    public class Collider : Component { }
    public class BoxCollider : Collider { }

    public struct ContactPoint
    {
        public ContactPoint(Vector3 point, Vector3 normal) : this() { this.point = point; this.normal = normal; }
        public Vector3 point { get; private set; }
        public Vector3 normal { get; private set; }
    }

    /// <summary>Nothing detects collisions here: a test acting as the physics engine makes them and sends them.</summary>
    public class Collision
    {
        public Collision(Collider collider, ContactPoint[] contacts) { this.collider = collider; this.contacts = contacts; }
        public Collider collider { get; private set; }
        public ContactPoint[] contacts { get; private set; }
    }

    public static class Physics
    {
        /// <summary>
        /// The body is empty here, where Unity records that the two layers stop colliding. This
        /// stub detects no collisions, so the call has nothing to change.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { }
    }

    public class AnimationClip : Object { }

    public class AnimationState
    {
        internal AnimationState() { }
    }

    /// <summary>Every clip is a one-second placeholder; queued clips follow one another.</summary>
    public class Animation : Behaviour
    {
        const float ClipLength = 1f;
        readonly Queue<string> m_queue = new Queue<string>();
        string m_current;
        float m_start;

        public bool isPlaying
        {
            get
            {
                while (m_current != null && Time.time >= m_start + ClipLength && m_queue.Count > 0)
                {
                    m_start += ClipLength;
                    m_current = m_queue.Dequeue();
                }
                return m_current != null && Time.time < m_start + ClipLength;
            }
        }

        public bool Play(string animation)
        {
            m_queue.Clear();
            m_current = animation;
            m_start = Time.time;
            // Always true here, even for a name that has no clip, whereas Unity returns false.
            return true;
        }

        public AnimationState PlayQueued(string animation)
        {
            if (isPlaying) m_queue.Enqueue(animation);
            else Play(animation);
            // The returned state is a fresh empty object that is not tied to the queued clip.
            return new AnimationState();
        }

        public AnimationState CrossFadeQueued(string animation) { return PlayQueued(animation); }
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value) : this() { this.time = time; this.value = value; }
        public float time { get; set; }
        public float value { get; set; }
    }

    /// <summary>Linear between keys, held flat before the first and after the last.</summary>
    public class AnimationCurve
    {
        Keyframe[] m_keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get { return (Keyframe[])m_keys.Clone(); }
            set
            {
                m_keys = value != null ? (Keyframe[])value.Clone() : new Keyframe[0];
                Array.Sort(m_keys, (a_a, a_b) => a_a.time.CompareTo(a_b.time));
            }
        }

        public float Evaluate(float time)
        {
            if (m_keys.Length == 0) return 0f;
            if (time <= m_keys[0].time) return m_keys[0].value;
            for (int l_i = 1; l_i < m_keys.Length; l_i++)
            {
                if (time <= m_keys[l_i].time)
                {
                    Keyframe l_a = m_keys[l_i - 1], l_b = m_keys[l_i];
                    return l_a.value + (l_b.value - l_a.value) * (time - l_a.time) / (l_b.time - l_a.time);
                }
            }
            return m_keys[m_keys.Length - 1].value;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

        public Color color
        {
            get
            {
                Color l_c;
                return m_colors.TryGetValue("_Color", out l_c) ? l_c : Color.white;
            }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string propertyName, Color color) { m_colors[propertyName] = color; }
        public void SetTexture(string propertyName, Texture texture) { m_textures[propertyName] = texture; }
    }

    public class Renderer : Component
    {
        Material m_material;

        public Material material
        {
            get
            {
                if (m_material == null) m_material = new Material { name = gameObject.name + " (Instance)" };
                return m_material;
            }
            set { m_material = value; }
        }
    }

    public class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }

    public class MeshFilter : Component
    {
        Mesh m_mesh;

        public Mesh mesh
        {
            get
            {
                // Unity's getter hands back an instance copy of the shared mesh, but here a
                // missing mesh gives a new empty one with default bounds.
                if (m_mesh == null) m_mesh = new Mesh();
                return m_mesh;
            }
            set { m_mesh = value; }
        }
    }

    public class NetworkView : Behaviour { }

    public class GUITexture : Behaviour
    {
        public Texture texture { get; set; }
    }

    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path)
        {
            Debug.Log("Handheld.PlayFullScreenMovie " + path);
            // The movie is read from its path or from the streaming assets; playing it shows nothing here.
            return System.IO.File.Exists(path) || System.IO.File.Exists(Application.streamingAssetsPath + "/" + path);
        }
    }

    /// <summary>There is no Java side here: calls are logged.</summary>
    public class AndroidJavaObject
    {
        protected readonly string m_className;

        public AndroidJavaObject(string className, params object[] args) { m_className = className; }

        public void CallStatic(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaObject " + m_className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class Social
    {
        static readonly LocalUser s_localUser = new LocalUser();

        /// <summary>No platform is signed in: a local user with no name and no friends.</summary>
        public static ILocalUser localUser { get { return s_localUser; } }

        sealed class LocalUser : ILocalUser
        {
            public string userName { get { return string.Empty; } }
            public IUserProfile[] friends { get { return new IUserProfile[0]; } }
        }
    }

    /// <summary>Editor drawing: there is no renderer, so the calls draw nothing.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Returns the host machine's name rather than a device model.
        /// </summary>
        public static string deviceModel { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string processorType { get { return RuntimeInformation.ProcessArchitecture + " (" + Environment.ProcessorCount + " cores)"; } }
        /// <summary>
        /// Fixed at false here, unlike Unity, which reports true on phones that can vibrate.
        /// </summary>
        public static bool supportsVibration { get { return false; } }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        IUserProfile[] friends { get; }
    }
}

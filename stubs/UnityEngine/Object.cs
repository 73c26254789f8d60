// Stand-in of the game engine's API: objects, game objects, components, behaviours, transforms, coroutines and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        internal bool m_destroyed;
        string m_name = string.Empty;

        public virtual string name { get { return m_name; } set { m_name = value; } }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object x, Object y)
        {
            bool l_xNull = ReferenceEquals(x, null) || x.m_destroyed;
            bool l_yNull = ReferenceEquals(y, null) || y.m_destroyed;
            if (l_xNull || l_yNull) return l_xNull && l_yNull;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public override bool Equals(object other) { return (other == null || other is Object) && this == (other as Object); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { EngineLoop.DestroyLater(obj, t); }
        // There is no scene loading here, so every object already outlives its scene.
        public static void DontDestroyOnLoad(Object target) { }

        public static Object Instantiate(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            return original.CloneObject();
        }

        internal virtual Object CloneObject()
        {
            Object l_copy = (Object)MemberwiseClone();
            l_copy.name = name + "(Clone)";
            return l_copy;
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] l_all = FindObjectsOfType(type);
            return l_all.Length > 0 ? l_all[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> l_found = new List<Object>();
            foreach (GameObject l_go in EngineLoop.s_objects)
            {
                if (!l_go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(l_go)) l_found.Add(l_go);
                foreach (Component l_c in l_go.m_components)
                {
                    if (type.IsInstanceOfType(l_c)) l_found.Add(l_c);
                }
            }
            return l_found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal readonly bool m_template;
        readonly Transform m_transform;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type l_t in components) AddComponent(l_t);
        }

        // A template (a loaded prefab) is never in the scene: it is not found and gets no messages.
        internal GameObject(string a_name, bool a_template)
        {
            name = a_name;
            m_template = a_template;
            m_transform = new Transform();
            Attach(m_transform);
            if (!a_template) EngineLoop.s_objects.Add(this);
        }

        public Transform transform { get { return m_transform; } }
        public bool activeInHierarchy
        {
            get
            {
                if (m_template || m_destroyed || !m_activeSelf) return false;
                return m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy;
            }
        }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            if (value)
            {
                m_activeSelf = true;
                if (activeInHierarchy) EngineLoop.Activate(this);
            }
            else
            {
                bool l_was = activeInHierarchy;
                if (l_was) EngineLoop.Deactivate(this);
                m_activeSelf = false;
            }
        }

        internal void Attach(Component a_component)
        {
            a_component.m_gameObject = this;
            m_components.Add(a_component);
            if (!m_template) EngineLoop.s_components.Add(a_component);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent l_req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (l_req.m_Type0 != null && GetComponent(l_req.m_Type0) == null) AddComponent(l_req.m_Type0);
            }
            Component l_c = (Component)Activator.CreateInstance(componentType, true);
            Attach(l_c);
            if (activeInHierarchy) EngineLoop.Wake(l_c);
            return l_c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component l_c in m_components)
            {
                if (type.IsInstanceOfType(l_c)) return l_c;
            }
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T[] GetComponents<T>()
        {
            List<T> l_list = new List<T>();
            foreach (Component l_c in m_components)
            {
                if (l_c is T) l_list.Add((T)(object)l_c);
            }
            return l_list.ToArray();
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> l_list = new List<T>();
            CollectInChildren(l_list, includeInactive);
            return l_list.ToArray();
        }

        void CollectInChildren<T>(List<T> a_list, bool a_includeInactive)
        {
            if (!a_includeInactive && !activeInHierarchy) return;
            a_list.AddRange(GetComponents<T>());
            foreach (Transform l_child in m_transform.m_children)
            {
                l_child.gameObject.CollectInChildren(a_list, a_includeInactive);
            }
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool l_received = false;
            if (activeInHierarchy)
            {
                foreach (Component l_c in m_components.ToArray())
                {
                    if (l_c is MonoBehaviour && !l_c.m_destroyed) l_received |= Messages.Send((MonoBehaviour)l_c, methodName, value);
                }
            }
            if (!l_received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public Animation animation { get { return GetComponent<Animation>(); } }

        /// <summary>
        /// The name here is compared whole with each object's name, whereas Unity also treats a
        /// name containing '/' as a path walked down the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return EngineLoop.s_objects.Find(a_go => a_go.name == name && a_go.activeInHierarchy);
        }

        internal override Object CloneObject()
        {
            GameObject l_copy = CloneTree(null);
            l_copy.name = name + "(Clone)";
            if (l_copy.activeInHierarchy) EngineLoop.Activate(l_copy);
            return l_copy;
        }

        // A live copy: new components with their fields copied shallowly, children included.
        GameObject CloneTree(Transform a_parent)
        {
            GameObject l_go = new GameObject(name, false);
            l_go.m_activeSelf = m_activeSelf;
            l_go.tag = tag;
            l_go.layer = layer;
            l_go.m_transform.parent = a_parent;
            l_go.m_transform.localPosition = m_transform.localPosition;
            l_go.m_transform.localScale = m_transform.localScale;
            l_go.m_transform.rotation = m_transform.rotation;
            foreach (Component l_c in m_components)
            {
                if (l_c is Transform) continue;
                Component l_new = (Component)Activator.CreateInstance(l_c.GetType(), true);
                // Field values are copied as they are, so a field referring to a component or
                // child of the original still refers to the original here, whereas Unity's
                // Instantiate redirects such references to the matching objects of the copy.
                for (Type l_t = l_c.GetType(); l_t != typeof(MonoBehaviour) && l_t != typeof(Behaviour) && l_t != typeof(Component); l_t = l_t.BaseType)
                {
                    foreach (FieldInfo l_f in l_t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        l_f.SetValue(l_new, l_f.GetValue(l_c));
                    }
                }
                if (l_c is Behaviour) ((Behaviour)l_new).m_enabled = ((Behaviour)l_c).m_enabled;
                l_go.Attach(l_new);
            }
            foreach (Transform l_child in m_transform.m_children)
            {
                l_child.gameObject.CloneTree(l_go.m_transform);
            }
            return l_go;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken, m_live, m_started;
        internal int m_guiDepth;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public override string name { get { return m_gameObject != null ? m_gameObject.name : base.name; } set { m_gameObject.name = value; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }

        public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public NetworkView networkView { get { return GetComponent<NetworkView>(); } }

        internal override Object CloneObject()
        {
            GameObject l_copy = (GameObject)m_gameObject.CloneObject();
            return l_copy.m_components[m_gameObject.m_components.IndexOf(this)];
        }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (m_gameObject == null || !m_gameObject.activeInHierarchy || !m_awoken || !(this is MonoBehaviour)) return;
                if (value && !m_live)
                {
                    m_live = true;
                    Messages.Send((MonoBehaviour)this, "OnEnable");
                }
                else if (!value && m_live)
                {
                    m_live = false;
                    Messages.Send((MonoBehaviour)this, "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo l_m = Messages.Find(GetType(), methodName, value != null);
            if (l_m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator l_routine = (IEnumerator)l_m.Invoke(this, l_m.GetParameters().Length == 1 ? new object[] { value } : null);
            return EngineLoop.StartCoroutine(this, l_routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine l_c in EngineLoop.s_coroutines)
            {
                if (l_c.m_owner == this && l_c.m_methodName == methodName) l_c.m_done = true;
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        /// <summary>
        /// This stub only constructs the instance, whereas Unity also calls Awake and OnEnable on a
        /// ScriptableObject it creates.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> m_children = new List<Transform>();
        Transform m_parent;

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        /// <summary>
        /// The world position in this stub is just the parent's position plus localPosition, so the
        /// parent's rotation and scale have no effect and rotation is a plain field not linked to
        /// the parent, whereas in Unity the parent's rotation and scale transform the child.
        /// </summary>
        public Vector3 position
        {
            get { return m_parent != null ? m_parent.position + localPosition : localPosition; }
            set { localPosition = m_parent != null ? value - m_parent.position : value; }
        }

        // Re-parenting keeps the world position.
        public Transform parent
        {
            get { return m_parent; }
            set
            {
                Vector3 l_world = position;
                if (m_parent != null) m_parent.m_children.Remove(this);
                m_parent = value;
                if (value != null) value.m_children.Add(this);
                position = l_world;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal string m_methodName;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;
        internal float m_until;
        internal int m_frame;
        internal bool m_done;
    }

    /// <summary>
    /// This stub's RequireComponent takes only one type per attribute, whereas Unity's also has
    /// constructors taking two or three required types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }

    /// <summary>Message methods found by name, public or not, from the most derived type down; cached per type.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, bool), MethodInfo> s_cache = new Dictionary<(Type, string, bool), MethodInfo>();

        internal static MethodInfo Find(Type a_type, string a_name, bool a_withArg)
        {
            MethodInfo l_found;
            if (s_cache.TryGetValue((a_type, a_name, a_withArg), out l_found)) return l_found;
            for (Type l_t = a_type; l_t != null && l_found == null; l_t = l_t.BaseType)
            {
                foreach (MethodInfo l_m in l_t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int l_count = l_m.Name == a_name ? l_m.GetParameters().Length : 2;
                    if (l_count > 1) continue;
                    if (l_found == null || l_count == (a_withArg ? 1 : 0)) l_found = l_m;
                }
            }
            s_cache[(a_type, a_name, a_withArg)] = l_found;
            return l_found;
        }

        /// <summary>Calls the message if the behaviour has it; an exception is logged as the engine does.</summary>
        internal static bool Send(MonoBehaviour a_target, string a_name, object a_value = null)
        {
            MethodInfo l_m = Find(a_target.GetType(), a_name, a_value != null);
            if (l_m == null) return false;
            try
            {
                object l_result = l_m.Invoke(a_target, l_m.GetParameters().Length == 1 ? new object[] { a_value } : null);
                if (l_result is IEnumerator) a_target.StartCoroutine((IEnumerator)l_result);
            }
            catch (Exception l_e)
            {
                Debug.LogError((l_e is TargetInvocationException ? l_e.InnerException : l_e).ToString());
            }
            return true;
        }
    }
}

// Stand-in for the Unity engine's GameObject: a named object holding components and a transform,
// with its active state, component lookup and message sending by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_active = true;
        internal bool m_keep;      // kept across scene loads (DontDestroyOnLoad, set on the root)
        internal bool m_asset;     // a loaded prefab: not in the scene, no lifecycle
        readonly Transform m_transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Every object gets a RectTransform here, while Unity gives a new GameObject a plain
            // Transform.
            m_transform = new RectTransform();
            m_transform.Attach(this);
            m_components.Add(m_transform);
            Engine.Register(this);
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asset) : this(name) { m_asset = asset; }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_active; } }
        public bool activeInHierarchy
        {
            get { return !m_asset && m_active && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
        }
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, while Unity throws when the tag is set to one that is not
        /// defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            bool was = activeInHierarchy;
            m_active = value;
            bool now = activeInHierarchy;
            if (was != now) Engine.ActivationChanged(this, now);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = Engine.CreateComponent(this, type);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            return m_components.FirstOrDefault(c => !c.m_destroyed && c.GetType().Name == type);
        }
        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type)
        {
            return m_components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c)).ToArray();
        }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> found = new List<Component>();
            Collect(this, type, includeInactive, found);
            return found.ToArray();
        }
        static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !go.m_active) return;
            found.AddRange(go.GetComponents(type));
            foreach (Transform child in go.transform.m_children.ToArray()) Collect(child.gameObject, type, includeInactive, found);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_destroyed) received |= Engine.CallByName(mb, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // options is ignored here, so a message nothing receives logs no error, unlike Unity
            // with RequireReceiver.
            foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>(true)) Engine.CallByName(mb, methodName, value);
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        /// <summary>
        /// A tag that is not defined gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.LiveObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }
    }
}

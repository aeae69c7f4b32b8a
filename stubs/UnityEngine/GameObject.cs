// Stand-in for the Unity engine's GameObject: components, activation, tags, layers and lookups (engine host, not rebuilt).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        static readonly List<GameObject> s_Live = new List<GameObject>();

        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        internal bool m_IsAsset;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            s_Live.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any int is stored here. Unity rejects a layer outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted as a tag here, and null becomes "Untagged". Unity throws a
        /// UnityException when a tag is not defined in its tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }

        /// <summary>
        /// This is a plain string comparison, so a tag that is not defined simply gives false.
        /// Unity reports such a tag as an error.
        /// </summary>
        public bool CompareTag(string tag) { return m_Tag == tag; }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf || m_IsAsset || m_Destroyed) return false;
                Transform p = m_Transform.m_Parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            m_ActiveSelf = value;
            Wake();
        }

        // Brings every component of this hierarchy to its due state: Awake once when first active, then OnEnable/OnDisable.
        internal void Wake()
        {
            foreach (Component c in ComponentsSnapshot()) c.RefreshState();
            foreach (Transform child in m_Transform.ChildrenSnapshot()) child.gameObject.Wake();
        }

        internal static List<GameObject> Live() { return new List<GameObject>(s_Live); }

        internal List<Component> ComponentsSnapshot()
        {
            List<Component> list = new List<Component>(m_Components.Count);
            foreach (Component c in m_Components) if (!c.m_Destroyed) list.Add(c);
            return list;
        }

        // Components

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform)) ReplaceTransform(new RectTransform());
                return m_Transform;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type) == null) AddComponent(req.m_Type);
            }
            Component c = AddComponentRaw(componentType);
            Serializer.ApplyDefaults(c);
            c.RefreshState();
            return c;
        }

        internal Component AddComponentRaw(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            EngineLoop.Register(c);
            return c;
        }

        internal void ReplaceTransform(Transform replacement)
        {
            Transform old = m_Transform;
            replacement.m_GameObject = this;
            replacement.m_LocalPosition = old.m_LocalPosition;
            replacement.m_LocalRotation = old.m_LocalRotation;
            replacement.m_LocalScale = old.m_LocalScale;
            replacement.m_Parent = old.m_Parent;
            replacement.m_Children.AddRange(old.m_Children);
            foreach (Transform child in old.m_Children) child.m_Parent = replacement;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = replacement;
            m_Components[m_Components.IndexOf(old)] = replacement;
            m_Transform = replacement;
            old.m_Destroyed = true;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            Collect(typeof(T), list, false, false);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            Collect(type, list, true, includeInactive);
            return list.Count > 0 ? list[0] : null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(typeof(T), list, true, includeInactive);
            return list.ToArray();
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                Component c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        void Collect<T>(Type type, List<T> list, bool recursive, bool includeInactive)
        {
            if (recursive && !includeInactive && !activeInHierarchy) return;
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add((T)(object)c);
            }
            if (!recursive) return;
            foreach (Transform child in m_Transform.m_Children) child.gameObject.Collect(type, list, true, includeInactive);
        }

        // Messages

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in ComponentsSnapshot())
            {
                received |= Messages.Send(c, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // Lookups

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        /// <summary>
        /// A tag that is not defined gives null in this stub. Unity throws a UnityException for it.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Live())
            {
                if (go.m_Tag == tag && go.activeInHierarchy) return go;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in Live())
            {
                if (go.m_Tag == tag && go.activeInHierarchy) found.Add(go);
            }
            return found.ToArray();
        }

        // Destruction and copies

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            m_DestroyPending = true;
            // The whole hierarchy is disabled, parent first, before anything of it is destroyed.
            m_ActiveSelf = false;
            Wake();
            foreach (Transform child in m_Transform.ChildrenSnapshot()) child.gameObject.DestroyNow();
            List<Component> components = ComponentsSnapshot();
            for (int i = components.Count - 1; i >= 0; i--) components[i].DestroyNow();
            m_Transform.SetParentRaw(null);
            m_Transform.m_Destroyed = true;
            s_Live.Remove(this);
            m_Destroyed = true;
        }

        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            List<Component> sources = new List<Component>();
            GameObject clone = CloneNode(source, null, map, sources);
            foreach (Component c in sources) Serializer.CopyFields(c, (Component)map[c], map);
            return clone;
        }

        static GameObject CloneNode(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
        {
            GameObject clone = new GameObject(source.name);
            clone.m_ActiveSelf = source.m_ActiveSelf;
            clone.layer = source.layer;
            clone.m_Tag = source.m_Tag;
            if (source.m_Transform is RectTransform) clone.ReplaceTransform(new RectTransform());
            source.m_Transform.CopyTo(clone.m_Transform);
            clone.m_Transform.SetParentRaw(parent);
            map[source] = clone;
            map[source.m_Transform] = clone.m_Transform;
            foreach (Component c in source.ComponentsSnapshot())
            {
                if (c is Transform) continue;
                Component copy = clone.AddComponentRaw(c.GetType());
                Behaviour b = c as Behaviour;
                if (b != null) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                map[c] = copy;
                sources.Add(c);
            }
            foreach (Transform child in source.m_Transform.ChildrenSnapshot()) CloneNode(child.gameObject, clone.m_Transform, map, sources);
            return clone;
        }
    }
}

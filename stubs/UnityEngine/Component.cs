// Stand-in for the Unity engine's Component and Behaviour, and its message dispatch (engine host, not rebuilt).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;
        internal bool m_EnabledState;
        internal bool m_Started;

        /// <summary>
        /// This still returns the GameObject after the component is destroyed. Unity throws a
        /// MissingReferenceException when a destroyed component is used this way.
        /// </summary>
        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return m_GameObject.m_Transform; } }

        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }

        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

        internal virtual bool enabledSelf { get { return true; } }

        // Awake the first time the GameObject is active, then OnEnable/OnDisable as the component comes in and out of use.
        internal void RefreshState()
        {
            if (m_Destroyed || m_DestroyPending) return;
            bool active = m_GameObject.activeInHierarchy;
            if (active && !m_Awoken)
            {
                m_Awoken = true;
                Messages.Send(this, "Awake", null);
                if (m_Destroyed || m_DestroyPending) return;
                active = m_GameObject.activeInHierarchy;
            }
            bool wanted = active && enabledSelf;
            if (wanted == m_EnabledState) return;
            m_EnabledState = wanted;
            if (!wanted && !active) OnDeactivated();
            Messages.Send(this, wanted ? "OnEnable" : "OnDisable", null);
        }

        internal virtual void OnDeactivated() { }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            m_DestroyPending = true;
            if (m_EnabledState)
            {
                m_EnabledState = false;
                Messages.Send(this, "OnDisable", null);
            }
            OnDeactivated();
            if (m_Awoken) Messages.Send(this, "OnDestroy", null);
            m_GameObject.m_Components.Remove(this);
            m_Destroyed = true;
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }

        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }

        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }

        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject != null) RefreshState();
            }
        }

        public bool isActiveAndEnabled { get { return m_EnabledState; } }

        internal override bool enabledSelf { get { return m_Enabled; } }
    }

    // Finds and calls the engine's messages (Awake, Update, OnTriggerEnter ...) by name on any visibility, as Unity does.
    internal static class Messages
    {
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        static readonly HashSet<Type> s_EngineBases = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(ScriptableObject)
        };

        internal static MethodInfo[] Find(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_Cache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo[]>();
                s_Cache[type] = byName;
            }
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found)) return found;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && !s_EngineBases.Contains(t); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsAbstract || m.ContainsGenericParameters || m.GetParameters().Length > 1) continue;
                    if (list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition() || SameSignature(x, m))) continue;
                    list.Add(m);
                }
            }
            found = list.ToArray();
            byName[name] = found;
            return found;
        }

        static bool SameSignature(MethodInfo a, MethodInfo b)
        {
            ParameterInfo[] pa = a.GetParameters(), pb = b.GetParameters();
            return pa.Length == pb.Length && (pa.Length == 0 || pa[0].ParameterType == pb[0].ParameterType);
        }

        internal static bool Has(Component target, string name) { return Find(target.GetType(), name).Length > 0; }

        // Calls the method (no argument, or one the value fits); an exception is logged and the frame goes on, as in Unity.
        internal static bool Send(Object target, string name, object value)
        {
            MethodInfo zero = null, one = null;
            foreach (MethodInfo m in Find(target.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    if (zero == null) zero = m;
                }
                else if (one == null && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                {
                    one = m;
                }
            }
            MethodInfo chosen = value != null ? (one ?? zero) : (zero ?? one);
            if (chosen == null) return false;
            try
            {
                object result = chosen.Invoke(target, chosen.GetParameters().Length == 1 ? new object[] { value } : null);
                IEnumerator routine = result as IEnumerator;
                MonoBehaviour mb = target as MonoBehaviour;
                if (routine != null && mb != null) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }
    }
}

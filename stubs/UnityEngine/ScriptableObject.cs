// Stand-in for the Unity engine's ScriptableObject (engine host, not rebuilt).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        static readonly List<ScriptableObject> s_Live = new List<ScriptableObject>();

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serializer.ApplyDefaults(so);
            Register(so);
            return so;
        }

        // Tracks the instance (for FindObjectsOfType) and gives it Awake and OnEnable, as Unity does on creation.
        internal static void Register(ScriptableObject so)
        {
            s_Live.Add(so);
            Messages.Send(so, "Awake", null);
            Messages.Send(so, "OnEnable", null);
        }

        internal static List<ScriptableObject> Live()
        {
            s_Live.RemoveAll(so => so.m_Destroyed);
            return new List<ScriptableObject>(s_Live);
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            m_DestroyPending = true;
            Messages.Send(this, "OnDisable", null);
            Messages.Send(this, "OnDestroy", null);
            m_Destroyed = true;
        }

        internal static void Clear() { s_Live.Clear(); }
    }
}

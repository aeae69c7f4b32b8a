// Stand-in for the Unity engine's Object: names, Unity's null rule, Instantiate, Destroy and Find (engine host, not rebuilt).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags
    {
        DontSave = 52
    }

    public class Object
    {
        static int s_NextInstanceID;

        readonly int m_InstanceID = ++s_NextInstanceID;
        string m_Name = "";
        internal bool m_Destroyed;
        internal bool m_DestroyPending;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        public HideFlags hideFlags { get; set; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>
        /// Only the same reference counts as equal here, so a destroyed object's Equals(null) is
        /// false, unlike Unity, whose Equals follows the same null rule as ==.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }

        public override int GetHashCode() { return m_InstanceID; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        // Instantiate

        public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }

        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null, null); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, null, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Clone(original, parent, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject;
            Component sourceComponent = original as Component;
            if (sourceGo == null && sourceComponent == null)
            {
                Object copy = Serializer.CloneAsset(original);
                copy.name = original.name + "(Clone)";
                ScriptableObject so = copy as ScriptableObject;
                if (so != null) ScriptableObject.Register(so);
                return copy;
            }
            GameObject root = sourceGo != null ? sourceGo : sourceComponent.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = GameObject.CloneHierarchy(root, map);
            clone.name = root.name + "(Clone)";
            Transform t = clone.transform;
            if (parent != null) t.SetParent(parent, worldSpace);
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            clone.Wake();
            return sourceGo != null ? (Object)clone : map[sourceComponent];
        }

        // Destroy

        // The object goes at the end of the frame; until then it still compares unequal to null.
        public static void Destroy(Object obj)
        {
            if (IsNull(obj) || obj.m_DestroyPending) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            obj.m_DestroyPending = true;
            EngineLoop.ScheduleDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj)) obj.DestroyNow();
        }

        internal virtual void DestroyNow() { m_Destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            if (IsNull(target)) return;
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        // Find

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object o in EnumerateLive(typeof(T))) return (T)o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object o in EnumerateLive(typeof(T))) found.Add((T)o);
            return found.ToArray();
        }

        static IEnumerable<Object> EnumerateLive(Type type)
        {
            foreach (GameObject go in GameObject.Live())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.ComponentsSnapshot())
                {
                    if (type.IsInstanceOfType(c)) yield return c;
                }
            }
            foreach (ScriptableObject so in ScriptableObject.Live())
            {
                if (type.IsInstanceOfType(so)) yield return so;
            }
        }
    }
}

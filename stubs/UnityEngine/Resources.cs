// Stand-in for the Unity engine's Resources: Load returns what was registered under the path (engine host, not rebuilt).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly List<KeyValuePair<string, Object>> s_Assets = new List<KeyValuePair<string, Object>>();

        // Makes obj the asset at path. A GameObject becomes a prefab: it leaves the scene (no messages, not found) and is copied by Instantiate.
        public static void Register(string path, Object obj)
        {
            s_Assets.Add(new KeyValuePair<string, Object>(path, obj));
            GameObject go = obj as GameObject;
            if (go == null && obj is Component) go = ((Component)obj).gameObject;
            if (go != null && !go.m_IsAsset)
            {
                MarkAsset(go);
                go.Wake();
            }
        }

        static void MarkAsset(GameObject go)
        {
            go.m_IsAsset = true;
            foreach (Transform child in go.transform.ChildrenSnapshot()) MarkAsset(child.gameObject);
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (KeyValuePair<string, Object> pair in s_Assets)
            {
                Object asset = Match(pair.Value, systemTypeInstance);
                if (pair.Key == path && asset != null) return asset;
            }
            return null;
        }

        // Every asset registered in the folder at path (or at path itself).
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = path.TrimEnd('/');
            List<T> found = new List<T>();
            foreach (KeyValuePair<string, Object> pair in s_Assets)
            {
                Object asset = Match(pair.Value, typeof(T));
                if (asset != null && (folder == "" || pair.Key == folder || pair.Key.StartsWith(folder + "/"))) found.Add((T)asset);
            }
            return found.ToArray();
        }

        static Object Match(Object asset, Type type)
        {
            if (asset == null) return null;
            if (type.IsInstanceOfType(asset)) return asset;
            GameObject go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        internal static void Clear() { s_Assets.Clear(); }
    }
}

// Stand-in for the Unity engine's SceneManager: scenes are names; loads finish over frames and scenes hold no objects of their own (engine host, not rebuilt).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
        public bool isLoaded { get { return name != null && SceneManager.s_Loaded.Contains(this); } }

        public bool IsValid()
        {
            return name != null;
        }
    }

    public static class SceneManager
    {
        private class Load
        {
            public Scene scene;
            public LoadSceneMode mode;
            public AsyncOperation operation;
            public bool unload;
        }

        private const float ProgressPerFrame = 0.3f;

        internal static readonly List<Scene> s_Loaded = new List<Scene>();
        private static readonly List<Load> s_Queue = new List<Load>();
        private static Scene s_Active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager()
        {
            EngineLoop.OnFrame += Step;
            EngineLoop.OnReset += () =>
            {
                s_Loaded.Clear();
                s_Queue.Clear();
                s_Active = default(Scene);
            };
        }

        public static Scene GetActiveScene() { return s_Active; }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) throw new System.ArgumentException("SceneManager.SetActiveScene failed; scene '" + scene.name + "' is not loaded and therefore cannot be set active");
            s_Active = scene;
            return true;
        }

        // A loaded scene, else one on its way in, else an invalid scene.
        public static Scene GetSceneByName(string name)
        {
            foreach (Scene s in s_Loaded) if (s.name == name) return s;
            foreach (Load l in s_Queue) if (!l.unload && l.scene.name == name) return l.scene;
            return default(Scene);
        }

        // Like Unity, a plain load takes place at the next frame.
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Enqueue(new Scene(sceneName), mode, false).operation.progress = 0.9f;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return Enqueue(new Scene(sceneName), mode, false).operation;
        }

        // Scenes loaded by build index are named by that index.
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return Enqueue(new Scene(sceneBuildIndex.ToString()), LoadSceneMode.Single, false).operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return Enqueue(GetSceneByName(sceneName), LoadSceneMode.Additive, true).operation;
        }

        private static Load Enqueue(Scene scene, LoadSceneMode mode, bool unload)
        {
            Load load = new Load { scene = scene, mode = mode, operation = new AsyncOperation(), unload = unload };
            s_Queue.Add(load);
            return load;
        }

        // Operations finish one after another: progress rises to 0.9, then the scene comes in once activation is allowed.
        private static void Step()
        {
            while (s_Queue.Count > 0)
            {
                Load load = s_Queue[0];
                AsyncOperation op = load.operation;
                if (op.progress < 0.9f)
                {
                    op.progress = Mathf.Min(op.progress + ProgressPerFrame, 0.9f);
                    return;
                }
                if (!op.allowSceneActivation) return;
                s_Queue.RemoveAt(0);
                if (load.unload) Unload(load.scene);
                else Activate(load.scene, load.mode);
                op.Complete();
            }
        }

        private static void Activate(Scene scene, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                EngineLoop.DestroySceneObjects();
                foreach (Scene old in s_Loaded.ToArray()) Unload(old);
                Time.levelLoadTime = Time.time;
            }
            s_Loaded.Add(scene);
            if (mode == LoadSceneMode.Single || !s_Active.IsValid()) s_Active = scene;
            if (sceneLoaded != null) sceneLoaded(scene, mode);
        }

        private static void Unload(Scene scene)
        {
            s_Loaded.Remove(scene);
            if (s_Active.name == scene.name) s_Active = s_Loaded.Count > 0 ? s_Loaded[0] : default(Scene);
        }
    }
}

// Stand-in for the Unity engine's SceneManager: scenes are names; plain loads come in at the start of the next frame, async loads over frames, and scenes hold no objects of their own (engine host, not rebuilt).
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
            public bool plain;
        }

        private const float ProgressPerFrame = 0.3f;

        internal static readonly List<Scene> s_Loaded = new List<Scene>();
        private static readonly List<Load> s_Queue = new List<Load>();
        private static Scene s_Active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager()
        {
            EngineLoop.OnFrameStart += LoadPlain;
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

        // Like Unity, a plain load takes place at the start of the next frame.
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Enqueue(new Scene(sceneName), mode, false).plain = true;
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

        // At the start of a frame the last plain load comes in, with every load queued before it.
        private static void LoadPlain()
        {
            for (int last = s_Queue.FindLastIndex(l => l.plain); last >= 0; last--) Finish();
        }

        // Operations finish one after another: progress rises to 0.9, then the scene comes in once activation is allowed.
        private static void Step()
        {
            while (s_Queue.Count > 0 && !s_Queue[0].plain)
            {
                AsyncOperation op = s_Queue[0].operation;
                if (op.progress < 0.9f)
                {
                    op.progress = Mathf.Min(op.progress + ProgressPerFrame, 0.9f);
                    return;
                }
                if (!op.allowSceneActivation) return;
                Finish();
            }
        }

        private static void Finish()
        {
            Load load = s_Queue[0];
            s_Queue.RemoveAt(0);
            if (load.unload) Unload(load.scene);
            else Activate(load.scene, load.mode);
            load.operation.Complete();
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

// Stand-in for the Unity engine's player loop: one call runs one frame (engine host, not rebuilt).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineLoop
    {
        class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float rate;
        }

        static readonly List<Component> s_Components = new List<Component>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<Object> s_Destroys = new List<Object>();
        internal static int s_EndOfFramePhase;

        // Raised once a frame at its start, before Start, Update and the coroutines.
        public static event Action OnFrameStart;

        // Raised once a frame, after Update and the coroutines, before LateUpdate.
        public static event Action OnFrame;

        // Raised by Reset, after the objects are gone: other stand-ins clear their own state here.
        public static event Action OnReset;

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        public static void Frame()
        {
            Time.BeginFrame();
            if (OnFrameStart != null) OnFrameStart();

            foreach (Component c in Snapshot())
            {
                if (c.m_EnabledState && !c.m_Started && !c.m_Destroyed)
                {
                    c.m_Started = true;
                    Messages.Send(c, "Start", null);
                }
            }

            while (Time.FixedStepDue())
            {
                Time.BeginFixedStep();
                Send("FixedUpdate");
                Time.EndFixedStep();
            }

            Send("Update");
            StepCoroutines(Coroutine.Wait.NextFrame);
            RunInvokes();
            if (OnFrame != null) OnFrame();
            Send("LateUpdate");

            StepCoroutines(Coroutine.Wait.EndOfFrame);
            s_EndOfFramePhase++;

            RunDestroys();
            s_Components.RemoveAll(c => c.m_Destroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        // Destroys every object, stops coroutines and invokes, and clears time, resources and prefs held in memory.
        public static void Reset()
        {
            // OnDestroy handlers may create objects again (lazy singletons): repeat until none is left.
            for (int pass = 0; pass < 10 && GameObject.Live().Count > 0; pass++)
            {
                foreach (GameObject go in GameObject.Live())
                {
                    if (!go.m_Destroyed && go.transform.parent == null) go.DestroyNow();
                }
            }
            ScriptableObject.Clear();
            s_Components.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            s_EndOfFramePhase = 0;
            Time.Reset();
            Resources.Clear();
            PlayerPrefs.Clear();
            Input.Clear();
            if (OnReset != null) OnReset();
        }

        // Destroys the objects of the loaded scenes, keeping those marked DontDestroyOnLoad (a non-additive scene load).
        public static void DestroySceneObjects()
        {
            foreach (GameObject go in GameObject.Live())
            {
                if (!go.m_Destroyed && !go.m_IsAsset && go.transform.parent == null && !go.m_DontDestroyOnLoad) go.DestroyNow();
            }
        }

        internal static void Register(Component c) { s_Components.Add(c); }

        static List<Component> Snapshot() { return new List<Component>(s_Components); }

        static void Send(string message)
        {
            foreach (Component c in Snapshot())
            {
                if (c.m_EnabledState && c.m_Started && !c.m_Destroyed && Messages.Has(c, message)) Messages.Send(c, message, null);
            }
        }

        // Coroutines

        internal static void AddCoroutine(Coroutine c) { s_Coroutines.Add(c); }

        internal static List<Coroutine> Coroutines() { return new List<Coroutine>(s_Coroutines); }

        static void StepCoroutines(Coroutine.Wait phase)
        {
            foreach (Coroutine c in Coroutines())
            {
                if (c.m_Done || c.m_Owner.m_Destroyed) continue;
                bool resume;
                switch (c.m_Wait)
                {
                    case Coroutine.Wait.NextFrame:
                        resume = phase == Coroutine.Wait.NextFrame && c.m_Stamp < Time.frameCount;
                        break;
                    case Coroutine.Wait.Seconds:
                        resume = phase == Coroutine.Wait.NextFrame && c.m_Stamp < Time.frameCount && Time.time >= c.m_ResumeTime;
                        break;
                    case Coroutine.Wait.Operation:
                        resume = phase == Coroutine.Wait.NextFrame && c.m_Stamp < Time.frameCount && c.m_Operation.isDone;
                        break;
                    case Coroutine.Wait.EndOfFrame:
                        resume = phase == Coroutine.Wait.EndOfFrame && c.m_Stamp <= s_EndOfFramePhase;
                        break;
                    default:
                        resume = false;
                        break;
                }
                if (resume) c.Step();
            }
        }

        // Invoke and InvokeRepeating

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            s_Invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + time, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Exists(i => ReferenceEquals(i.owner, owner) && i.method == method);
        }

        static void RunInvokes()
        {
            foreach (Invocation i in new List<Invocation>(s_Invokes))
            {
                if (!s_Invokes.Contains(i) || i.time > Time.time) continue;
                if (i.rate > 0f) i.time += i.rate;
                else s_Invokes.Remove(i);
                if (!i.owner.m_Destroyed && !Messages.Send(i.owner, i.method, null))
                {
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                }
            }
        }

        // Destroy at the end of the frame

        internal static void ScheduleDestroy(Object target) { s_Destroys.Add(target); }

        static void RunDestroys()
        {
            List<Object> due = new List<Object>(s_Destroys);
            s_Destroys.Clear();
            foreach (Object target in due)
            {
                if (!target.m_Destroyed) target.DestroyNow();
            }
        }
    }

    // Time advances by a fixed step of 0.02 s a frame (scaled by timeScale for time and deltaTime), summed in doubles so it does not drift.
    public static class Time
    {
        const float Step = 0.02f;

        static double s_Time;
        static double s_UnscaledTime;
        static double s_FixedTime;
        static float s_DeltaTime = Step;
        static float s_TimeScale = 1f;
        static bool s_InFixedStep;

        public static int frameCount { get; private set; }

        /// <summary>
        /// Inside FixedUpdate this stub still gives the frame's time. Unity gives Time.fixedTime
        /// when this is read from FixedUpdate.
        /// </summary>
        public static float time { get { return (float)s_Time; } }

        public static float unscaledTime { get { return (float)s_UnscaledTime; } }

        /// <summary>
        /// This is the unscaled frame time, so it does not change within a frame. Unity instead
        /// reads the real time elapsed at the moment of the call.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }

        // Set by the scene loads to the time of the load.
        internal static float levelLoadTime { get; set; }

        public static float fixedDeltaTime { get; set; } = Step;

        public static float unscaledDeltaTime { get { return Step; } }

        public static float deltaTime { get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; } }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = Mathf.Max(0f, value); }
        }

        internal static void BeginFrame()
        {
            frameCount++;
            s_UnscaledTime += 0.02;
            s_DeltaTime = Step * s_TimeScale;
            s_Time += 0.02 * s_TimeScale;
        }

        internal static bool FixedStepDue() { return s_FixedTime + fixedDeltaTime <= s_Time + 1E-06; }

        internal static void BeginFixedStep()
        {
            s_FixedTime += fixedDeltaTime;
            s_InFixedStep = true;
        }

        internal static void EndFixedStep() { s_InFixedStep = false; }

        internal static void Reset()
        {
            frameCount = 0;
            s_Time = 0;
            s_UnscaledTime = 0;
            s_FixedTime = 0;
            levelLoadTime = 0f;
            fixedDeltaTime = Step;
            s_DeltaTime = Step;
            s_TimeScale = 1f;
            s_InFixedStep = false;
        }
    }
}

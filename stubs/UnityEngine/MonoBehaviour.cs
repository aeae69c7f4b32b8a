// Stand-in for the Unity engine's MonoBehaviour: coroutines, yield instructions and Invoke (engine host, not rebuilt).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            foreach (MethodInfo m in Messages.Find(GetType(), methodName))
            {
                if (typeof(IEnumerator).IsAssignableFrom(m.ReturnType) && m.GetParameters().Length == 0)
                {
                    return StartCoroutine((IEnumerator)m.Invoke(this, null), methodName);
                }
            }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine, methodName);
            EngineLoop.AddCoroutine(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in EngineLoop.Coroutines()) if (ReferenceEquals(c.m_Owner, this) && c.m_Routine == routine) c.Stop();
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.m_Owner, this)) routine.Stop();
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in EngineLoop.Coroutines()) if (ReferenceEquals(c.m_Owner, this) && c.m_MethodName == methodName) c.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in EngineLoop.Coroutines()) if (ReferenceEquals(c.m_Owner, this)) c.Stop();
        }

        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }

        public void CancelInvoke() { EngineLoop.CancelInvoke(this, null); }

        public void CancelInvoke(string methodName) { EngineLoop.CancelInvoke(this, methodName); }

        public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }

        internal override void OnDeactivated() { StopAllCoroutines(); }

        internal override void DestroyNow()
        {
            base.DestroyNow();
            CancelInvoke();
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil = -1f;

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public float waitTime { get; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_WaitUntil) return true;
                m_WaitUntil = -1f;
                return false;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        /// <summary>
        /// Nothing in this class reads the flag, and Complete finishes the operation whatever it
        /// holds, unlike Unity, where false keeps a scene load at progress 0.9 with isDone false.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;

        // Called by whoever drives the operation (scene loads, asset unloads) when it has finished.
        internal void Complete()
        {
            progress = 1f;
            isDone = true;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, NextFrame, Seconds, EndOfFrame, Operation, Routine }

        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly string m_MethodName;
        internal bool m_Done;
        internal Wait m_Wait;
        internal int m_Stamp;
        internal float m_ResumeTime;
        internal AsyncOperation m_Operation;
        internal Coroutine m_Child;
        Coroutine m_Parent;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_MethodName = methodName;
        }

        internal void Stop()
        {
            m_Done = true;
            m_Wait = Wait.None;
        }

        // Runs the routine up to its next yield and records what it waits for.
        internal void Step()
        {
            while (!m_Done)
            {
                m_Wait = Wait.None;
                bool more;
                try
                {
                    more = m_Routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (m_Done) return;
                if (!more)
                {
                    m_Done = true;
                    Coroutine parent = m_Parent;
                    m_Parent = null;
                    if (parent != null && !parent.m_Done && parent.m_Child == this) parent.Step();
                    return;
                }
                object current = m_Routine.Current;
                WaitForSeconds seconds = current as WaitForSeconds;
                Coroutine routine = current as Coroutine;
                IEnumerator nested = current as IEnumerator;
                if (seconds != null)
                {
                    m_Wait = Wait.Seconds;
                    m_ResumeTime = Time.time + seconds.m_Seconds;
                    m_Stamp = Time.frameCount;
                }
                else if (current is WaitForEndOfFrame)
                {
                    m_Wait = Wait.EndOfFrame;
                    m_Stamp = EngineLoop.s_EndOfFramePhase;
                }
                else if (current is AsyncOperation)
                {
                    m_Wait = Wait.Operation;
                    m_Operation = (AsyncOperation)current;
                    m_Stamp = Time.frameCount;
                }
                else if (routine != null || nested != null)
                {
                    if (routine == null)
                    {
                        routine = new Coroutine(m_Owner, nested, null);
                        EngineLoop.AddCoroutine(routine);
                        routine.Step();
                    }
                    if (routine.m_Done) continue;
                    routine.m_Parent = this;
                    m_Child = routine;
                    m_Wait = Wait.Routine;
                }
                else
                {
                    m_Wait = Wait.NextFrame;
                    m_Stamp = Time.frameCount;
                }
                return;
            }
        }
    }
}

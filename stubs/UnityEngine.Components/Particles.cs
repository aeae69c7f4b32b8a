// Stand-in for the Unity engine's ParticleSystem: play state and its clock, no particles are drawn (engine host, not rebuilt).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        /// <summary>
        /// Fixed at Unity's default duration and start lifetime of 5 seconds each; unlike Unity's
        /// main module, neither can be changed.
        /// </summary>
        private const float Duration = 5f, StartLifetime = 5f;
        [SerializeField] private bool m_Looping = true;
        [SerializeField] private float m_RateOverTime = 10f;
        private bool m_Playing;
        private bool m_Paused;
        private float m_Time;
        private readonly Dictionary<GameObject, List<ParticleCollisionEvent>> m_CollisionEvents = new Dictionary<GameObject, List<ParticleCollisionEvent>>();

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { this.constant = constant; }

            public float constant { get; }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public MinMaxCurve rate { get { return new MinMaxCurve(m_System.m_RateOverTime); } }
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system) { m_System = system; }

            public bool loop { set { m_System.m_Looping = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool isPlaying { get { return m_Playing && !m_Paused; } }

        // A system that is not looping plays for its duration; its last particles live on for their lifetime.
        public bool IsAlive(bool withChildren = true)
        {
            // Unity counts live particles, but here a clock stands in for them, so a non-looping
            // system stays alive for 10 seconds of unpaused play after Play (5 of duration plus 5
            // of lifetime).
            if (m_Playing && (m_Looping || m_Time < Duration + StartLifetime)) return true;
            return withChildren && ForChildren(ps => ps.IsAlive(false), true);
        }

        public void Play(bool withChildren = true)
        {
            if (!m_Playing) m_Time = 0f;
            m_Playing = true;
            m_Paused = false;
            if (withChildren) ForChildren(ps => { ps.Play(false); return false; }, false);
        }

        public void Stop(bool withChildren = true)
        {
            // Clears the play state at once, so IsAlive turns false straight away unless a child
            // still plays; Unity's Stop by default only stops emitting and keeps the system alive
            // until its particles die.
            m_Playing = false;
            m_Paused = false;
            if (withChildren) ForChildren(ps => { ps.Stop(false); return false; }, false);
        }

        public void Pause(bool withChildren = true)
        {
            if (m_Playing) m_Paused = true;
            if (withChildren) ForChildren(ps => { ps.Pause(false); return false; }, false);
        }

        private bool ForChildren(System.Func<ParticleSystem, bool> action, bool any)
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            {
                if (ps != this && action(ps) && any) return true;
            }
            return false;
        }

        private void Update()
        {
            if (!m_Playing || m_Paused) return;
            m_Time += Time.deltaTime;
            if (!m_Looping && m_Time >= Duration + StartLifetime) m_Playing = false;
        }

        // Driver hook (not Unity API): the collisions the engine reports for the next OnParticleCollision(other).
        public void SetCollisionEvents(GameObject other, params ParticleCollisionEvent[] events)
        {
            // Events stay stored for that object until the next call for it replaces them; Unity
            // reports only those of the latest collision step.
            m_CollisionEvents[other] = new List<ParticleCollisionEvent>(events);
        }

        internal List<ParticleCollisionEvent> CollisionEvents(GameObject other)
        {
            List<ParticleCollisionEvent> list;
            return m_CollisionEvents.TryGetValue(other, out list) ? list : new List<ParticleCollisionEvent>();
        }

        internal int CollisionEventCount()
        {
            int count = 0;
            foreach (List<ParticleCollisionEvent> list in m_CollisionEvents.Values) count += list.Count;
            return count;
        }
    }

    public struct ParticleCollisionEvent
    {
        public ParticleCollisionEvent(Vector3 intersection)
        {
            this.intersection = intersection;
        }

        public Vector3 intersection { get; }
    }

    public static class ParticlePhysicsExtensions
    {
        public static int GetSafeCollisionEventSize(this ParticleSystem ps)
        {
            return ps.CollisionEventCount();
        }

        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            collisionEvents.AddRange(ps.CollisionEvents(go));
            return collisionEvents.Count;
        }
    }
}

// Stand-in for the Unity engine's navigation: the whole world is walkable and agents go straight to their destination (engine host, not rebuilt).
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        // Every point is on the mesh.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            return true;
        }
    }

    // Each frame it moves its transform in a straight line toward the destination at its speed, facing the way it goes.
    public sealed class NavMeshAgent : Behaviour
    {
        private Vector3 m_Destination;
        private bool m_HasPath;

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float height { get; } = 2f;
        public int avoidancePriority { get; set; } = 50;
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }
        public Vector3 velocity { get; set; }

        public bool isOnNavMesh { get { return isActiveAndEnabled; } }
        public bool pathPending { get { return false; } }

        public Vector3 destination { get { return m_Destination; } }

        public float remainingDistance { get { return m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; } }

        public Vector3 desiredVelocity
        {
            get
            {
                if (!m_HasPath || isStopped) return Vector3.zero;
                Vector3 to = m_Destination - transform.position;
                return to.magnitude > 0f ? to.normalized * speed : Vector3.zero;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        public void Stop()
        {
            isStopped = true;
        }

        private void Update()
        {
            float dt = Time.deltaTime;
            Vector3 step = desiredVelocity * dt;
            float room = remainingDistance;
            if (step.magnitude > room) step = step.normalized * room;
            velocity = dt > 0f ? step / dt : Vector3.zero;
            if (step == Vector3.zero) return;
            transform.position += step;
            Vector3 flat = new Vector3(step.x, 0f, step.z);
            if (updateRotation && flat.sqrMagnitude > 0f) transform.rotation = Quaternion.LookRotation(flat);
        }
    }
}

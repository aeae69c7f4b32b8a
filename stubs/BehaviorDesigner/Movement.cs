// Small working replacement of Behavior Designer's Movement pack base types and the Tactical pack's IDamageable (third-party asset).
using UnityEngine;
using UnityEngine.AI;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    /// <summary>
    /// Base of the tasks that move the tree's NavMeshAgent.
    /// </summary>
    public abstract class NavMeshMovement : Action
    {
        public SharedFloat speed = 10;
        public SharedFloat angularSpeed = 120;
        public SharedFloat arriveDistance = 0.2f;
        public SharedBool _StopOnTaskEnd = true;

        protected NavMeshAgent navMeshAgent;

        public override void OnAwake()
        {
            navMeshAgent = GetComponent<NavMeshAgent>();
        }

        public override void OnStart()
        {
            navMeshAgent.speed = speed.Value;
            navMeshAgent.angularSpeed = angularSpeed.Value;
            navMeshAgent.isStopped = false;
        }

        protected bool SetDestination(Vector3 destination)
        {
            navMeshAgent.isStopped = false;
            return navMeshAgent.SetDestination(destination);
        }

        protected bool HasArrived()
        {
            return !navMeshAgent.pathPending && navMeshAgent.remainingDistance <= arriveDistance.Value;
        }

        protected void Stop()
        {
            navMeshAgent.isStopped = true;
        }

        protected bool SamplePosition(Vector3 position)
        {
            NavMeshHit hit;
            return NavMesh.SamplePosition(position, out hit, navMeshAgent.height * 2, NavMesh.AllAreas);
        }

        public override void OnEnd()
        {
            if (_StopOnTaskEnd.Value)
            {
                Stop();
            }
        }

        public override void OnBehaviorComplete()
        {
            Stop();
        }

        public override void OnReset()
        {
            speed = 10;
            angularSpeed = 120;
            arriveDistance = 0.2f;
            _StopOnTaskEnd = true;
        }
    }

    public static class MovementUtility
    {
        /// <summary>
        /// Returns the target when it lies within the view distance and inside the view cone
        /// around the forward direction. Obstacles are not checked (physics gives no hits).
        /// </summary>
        public static GameObject WithinSight(Transform transform, Vector3 positionOffset, float fieldOfViewAngle, float viewDistance, GameObject targetObject, Vector3 targetOffset, LayerMask ignoreLayerMask)
        {
            if (targetObject == null)
            {
                return null;
            }
            Vector3 direction = targetObject.transform.TransformPoint(targetOffset) - transform.TransformPoint(positionOffset);
            if (direction.magnitude < viewDistance && Vector3.Angle(direction, transform.forward) <= fieldOfViewAngle * 0.5f)
            {
                return targetObject;
            }
            return null;
        }
    }
}

namespace BehaviorDesigner.Runtime.Tactical
{
    public interface IDamageable
    {
    }
}

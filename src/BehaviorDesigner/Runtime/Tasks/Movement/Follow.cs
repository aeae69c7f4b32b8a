/*
 * Keeps a NavMesh agent chasing a target object. The destination is renewed only when the target
 * has moved at least moveDistance from the last recorded spot, and the agent is stopped once it
 * comes within stopDistance. The task never finishes on its own and returns Running every update.
 */
using UnityEngine;
using UnityEngine.AI;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks.Movement;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
	[TaskDescription("Follows the specified target using the Unity NavMesh."), 
    TaskCategory("Movement"),
	HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=23"),
	TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}FollowIcon.png")]
	public class Follow : NavMeshMovement
	{
		[Tooltip("The GameObject that the agent is following")]
		public SharedGameObject target;
		[Tooltip("Start moving towards the target if the target is further than the specified distance")]
		public SharedFloat moveDistance = 2.0f;
        public SharedFloat stopDistance;

        // The target can't be moved that often
        private Vector3 lastTargetPosition;
        /// <summary>
        /// True from the moment a destination is set until the agent stops near the target, so Stop
        /// runs once per approach.
        /// </summary>
        private bool hasMoved;
		
		public override void OnStart()
		{
			base.OnStart();
			// Offsets the remembered position so that an unmoved target triggers a destination on
			// the first update. For example, moveDistance 2 gives an offset of (3,3,3), about 5.2
			// units, which is at least 2.
			lastTargetPosition = target.Value.transform.position + Vector3.one * (moveDistance.Value + 1);
            hasMoved = false;
		}

		public override TaskStatus OnUpdate()
		{
			if (target != null && target.Value != null) {
                // If the magnitude of how far the target has moved is enough then move towards the new position
                var targetPosition = target.Value.transform.position;

                if ((targetPosition - lastTargetPosition).magnitude >= moveDistance.Value) {
                    SetDestination(targetPosition);
                    lastTargetPosition = targetPosition;
                    hasMoved = true;
                }
                else
                {
                    //if the agent has moved and is within the stopping distance from the target 
                   // continue with task
                    if (hasMoved)
                    {
                        if ((targetPosition - transform.position).magnitude < stopDistance.Value)
                        {
                            Stop();
                            hasMoved = false;
                            // Resetting the reference here means the target must move another
                            // moveDistance from this spot before the agent sets off again.
                            lastTargetPosition = targetPosition;
                        }
                    }
                   
                }
			} else {
                if (Application.isEditor) {
					Debug.LogError("Target is null");
				}
			}

			return TaskStatus.Running;
		}

		public override void OnReset()
		{
			base.OnReset();
			target = null;
			moveDistance = 2.0f;
		}
	}
}

/*
 * Steers a NavMesh agent away from a target object each update. It succeeds once the agent is
 * farther from the target than fleedDistance.
 */
using UnityEngine;
using UnityEngine.AI;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks.Movement;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
	[TaskDescription("Flee from the target specified using the Unity NavMesh."), 
    TaskCategory("Movement"),
	HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=4"),
	TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}FleeIcon.png")]
	public class Flee : NavMeshMovement
	{
		[Tooltip("The GameObject that the agent is fleeing from")]
		public SharedGameObject target;
		[Tooltip("The agent has fleed when the magnitude is greater than this value")]
		public SharedFloat fleedDistance = 20.0f;
		[Tooltip("The distance to look ahead when fleeing")]
		public SharedFloat lookAheadDistance = 5.0f;
		
		public override TaskStatus OnUpdate()
		{
			// Has the agent fled?
			if (Vector3.Magnitude(this.transform.position - target.Value.transform.position) > fleedDistance.Value) {
				return TaskStatus.Success;
			}

			// The destination is re-aimed every frame, so the agent keeps heading away even while
			// the target moves.
			SetDestination(Target());

			return TaskStatus.Running;
		}

		// Flee from the target
		private Vector3 Target()
		{
            // This is a point lookAheadDistance beyond the agent, straight away from the target.
            // For example, an agent at the origin, a target at (3,0,4) and a look-ahead of 5 give
            // (-3,0,-4).
            return this.transform.position + (this.transform.position - target.Value.transform.position).normalized * lookAheadDistance.Value;
		}

		public override void OnReset()
		{
			base.OnReset();
			fleedDistance = 20.0f;
			lookAheadDistance = 5.0f;
			target = null;
		}
	}
}

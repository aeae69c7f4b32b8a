/*
 * Sends the agent sideways: when the task starts it picks a point 50 units to the agent's right.
 * It re-issues that same destination on every update and keeps running.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;


        namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    [TaskCategory("Action")]
    [TaskDescription("Flanks the target from the left and right, without other agents")]
    [TaskIcon("Assets/Behavior Designer Tactical/Editor/Icons/{SkinColor}FlankIcon.png")]
    public class SingleFlank : NavMeshMovement
    {
        public SharedGameObject Target;
        [Tooltip("Optionally set an extra distance that the agents should first move towards. This will prevent the agents from crossing in front of the enemies")]
        public SharedFloat approachDistance = 2;
        [Tooltip("Optionally set this value to reduce the speed by this factor when in range and flanking")]
        public SharedFloat speedReduction = 1;

        private float attackStartTime;
        private List<Vector3> destinationOffset = new List<Vector3>();
        private bool inPosition;

        private float startAngle;
        private Vector3 destination;
        

        public override void OnStart()
        {
            
                attackStartTime = -1;
               

            
            // transform.right is read only here, so turning on the way does not move the goal.
            // Starting at the origin and facing +Z, the goal is (50, 0, 0).
            destination = transform.position  + (transform.right*50);
            SetDestination(destination);
        }

        public override TaskStatus OnUpdate()
        {
           
                    // The destination never changes after OnStart, and reaching it does not end
                    // the task.
                    SetDestination(destination);
        
            

            return TaskStatus.Running;
        }
        
        /// <summary>
        /// Only approachDistance goes back to its default.
        /// </summary>
        public override void OnReset()
        {
            base.OnReset();
            approachDistance = 2;
        }
    }
}

/*
 * Keeps the agent at the spot where it woke. When moved moveDistance or farther away it paths
 * back, and once inside stopDistance it stops; the task never finishes on its own.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;


        namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    [TaskDescription("Follows the specified target using the Unity NavMesh.")]
    [TaskCategory("Movement")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=23")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}FollowIcon.png")]
    public class GuardPosition : NavMeshMovement
    {
      
        public SharedFloat stopDistance;
        [Tooltip("Start moving towards the target if the target is further than the specified distance")]
        public SharedFloat moveDistance = 2;
        Vector3 startPosition;
       
        bool hasMoved;
        
      
        public override void OnAwake()
        {
            base.OnAwake();
            // Captured once on awake, so the guarded spot stays the same across restarts.
            startPosition = transform.position;
            hasMoved = false;
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        public override TaskStatus OnUpdate()
        {
            // With moveDistance 2 and stopDistance 0.5, a 3-unit push re-paths home on every
            // update. Between 0.5 and 2 units hasMoved keeps the agent on its path, and within 0.5
            // units it halts.
            if ((transform.position - startPosition).magnitude >= moveDistance.Value)
            {
                SetDestination(startPosition);
                hasMoved = true;
            }
            else if (hasMoved)
            {
                if ((transform.position - startPosition).magnitude < stopDistance.Value)
                {
                    Stop();
                    hasMoved = false;
                   
                }
            }

            return TaskStatus.Running;
        }
        
        public override void OnReset()
        {
            base.OnReset();
            moveDistance = 2;
        }
    }
}

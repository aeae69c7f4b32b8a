/*
 * Follows a chosen object with the NavMesh while keeping the agent tied to the spot where the task
 * started. Each update WithinBounds first compares squared distances from that spot with
 * MoveRadius. CheckIfAttacked then picks what to follow: Target2 when set, else backupTarget, else
 * Targetplayer. When the followed object is out of sight and beyond the radius, the agent heads
 * back and stops following until it is within 5 units of the start. Otherwise it re-paths when the
 * target drifts moveDistance and stops inside stopDistance.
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
    public class FollowWithinBounds : NavMeshMovement
    {
        [Tooltip("The GameObject that the agent is following")]
        public SharedGameObject target;
        [Tooltip("assign to attacktarget, if the object gets attacked from outside its distance it will follow that attacker")]
        public SharedGameObject Target2;
        public SharedGameObject Targetplayer;
        public SharedFloat stopDistance;
        [Tooltip("Start moving towards the target if the target is further than the specified distance")]
        public SharedFloat moveDistance = 2;
        public SharedFloat MoveRadius;
        [Tooltip("checks if the object can go back when the target dissapeared, use with: CanSeeObject")]
        public SharedBool TargetInSight;
        /// <summary>
        /// Both values are squared distances, compared with MoveRadius squared.
        /// </summary>
        float distanceFromStart;
        float targetDistanceFromStart;
        Vector3 startPosition;
        Vector3 lastTargetPosition;
        bool hasMoved;
        /// <summary>
        /// While this is true the follow step is skipped, so the trip back to startPosition is not
        /// overridden.
        /// </summary>
        bool returningToStart = false;
        GameObject backupTarget;
        public override void OnAwake()
        {
            base.OnAwake();
            // backupTarget holds whatever target refers to at wake, and again at each start.
            // CheckIfAttacked falls back to it once Target2 is empty.
            backupTarget = target.Value;
            CheckIfAttacked();
        }

        public override void OnStart()
        {
            base.OnStart();
            backupTarget = target.Value;
            // The bounds are centred wherever the agent stands when the task starts, so each
            // restart moves them.
            startPosition = transform.position;
            // Initializing the last target position to be a position that'll always trigger the SetDestination. 
            if (target.Value != null)
            {
                // An offset of moveDistance + 1 per axis forces the first update to set a
                // destination. With neither target nor Targetplayer set, lastTargetPosition keeps
                // its previous value.
                lastTargetPosition = target.Value.transform.position + Vector3.one * (moveDistance.Value + 1);
            }
            else if(Targetplayer.Value != null)
            {
                lastTargetPosition = Targetplayer.Value.transform.position + Vector3.one * (moveDistance.Value + 1);
            }
            hasMoved = false;
        }

        public override TaskStatus OnUpdate()
        {
            
            // Bounds are checked before the target is refreshed, so they use the target chosen in
            // the previous update.
            WithinBounds();
            CheckIfAttacked();

            if (!returningToStart && target != null && target.Value != null)
            {
                Vector3 sharedPosition = target.Value.transform.position;
                if ((sharedPosition - lastTargetPosition).magnitude >= moveDistance.Value)
                {
                    SetDestination(sharedPosition);
                    lastTargetPosition = sharedPosition;
                    hasMoved = true;
                }
                else if (hasMoved)
                {
                    if ((sharedPosition - transform.position).magnitude < stopDistance.Value)
                    {
                        Stop();
                        hasMoved = false;
                        lastTargetPosition = sharedPosition;
                    }
                }
            }
            else if (Application.isEditor)
            {
                Debug.LogError("Target is null");
            }
            return TaskStatus.Running;
        }
        public void CheckIfAttacked()
        {
            
            // Target2 takes priority: while it holds an object the agent chases it, and once it is
            // empty backupTarget is restored.
            if (Target2.Value != null)
            {
                target.Value = Target2.Value;
            }
            else
            {
                target.Value = backupTarget;
            }
            // Targetplayer is used only when both Target2 and the restored target are empty.
            if(Target2.Value == null && target.Value == null)
            {
                target.Value = Targetplayer.Value;
            }
        }
        public void WithinBounds()
        {
            distanceFromStart = Vector3.SqrMagnitude(startPosition - transform.position);
            if (target.Value != null)
            {
                // Without a target, the squared distance from the last update is kept.
                targetDistanceFromStart = Vector3.SqrMagnitude(startPosition - target.Value.transform.position);
            }
            // While the target is in sight, only the agent's own distance matters, and the agent
            // is halted past MoveRadius. Out of sight, the target's distance decides: with
            // MoveRadius 10 the limit is 100, so a target 12 units from the start (144) sends the
            // agent back.
            if (TargetInSight.Value)
            {
                if (distanceFromStart > MoveRadius.Value * MoveRadius.Value)
                {
                    Stop();
                }
            }
            else
            {
                if (targetDistanceFromStart > MoveRadius.Value * MoveRadius.Value)
                {
                    SetDestination(startPosition);
                    hasMoved = false;
                    returningToStart = true;
                }
                
            }
            if (returningToStart)
            {
               
                // Coming within 5 units of the start (squared 25) ends the return and re-enables
                // following.
                if (distanceFromStart < 5 * 5)
                {
                    returningToStart = false;
                }
            }
        }
        /// <summary>
        /// Only moveDistance goes back to its default.
        /// </summary>
        public override void OnReset()
        {
            base.OnReset();
            moveDistance = 2;
        }
    }
}

/*
 * Drives a NavMesh agent to a fight position and succeeds once it is close. The position is either
 * the FightPosition field or a random pick from a transform list stored in global variables under
 * GlobalVariableName. OnStart sets the first destination. OnUpdate picks again when needed, fails
 * when the list is empty, and succeeds when the agent is near.
 */
using UnityEngine;
using UnityEngine.AI;

namespace BehaviorDesigner.Runtime.Tasks.Basic.UnityVector3
{
    [TaskCategory("Movement")]
    [TaskDescription("Move from the current position to the target position.")]
    public class MoveToFightPosition : BehaviorDesigner.Runtime.Tasks.Movement.NavMeshMovement
    {
        public SharedBool GetPositionFromGlobalVariables;
        public SharedString GlobalVariableName;

        public SharedTransform FightPosition;

        private SharedTransformList allPositions;
        private SharedGameObjectList enemys;

        private int tankNumber;
        

        /// <summary>
        /// Set once a position has been chosen. Until then, each update calls GetData again and
        /// keeps returning Running.
        /// </summary>
        bool initialised;
        bool noGlobalTargets;

        public override void OnStart()
        {
            base.OnStart();
            noGlobalTargets = false;

            if (GetPositionFromGlobalVariables.Value)
            {
                GetData();
            }
            else
            {
                if (FightPosition.Value != null)
                {
                    initialised = true;
                    SetDestination(FightPosition.Value.position);
                }
                else Debug.Log("Behavoir MoveToFightPosition: position not set ");

            }
        }

        void GetData()
        {
            // The cast expects the named global to be a transform list. The list is read afresh on
            // every call, so entries added later can still be picked.
            allPositions = (SharedTransformList)GlobalVariables.Instance.GetVariable(GlobalVariableName.Value);

            if (allPositions.Value.Count > 0) // if avalible set target and start moving 
            {
                // Random.Range with int bounds excludes the upper bound, so a list of 3 yields
                // index 0, 1 or 2.
                FightPosition = allPositions.Value[Random.Range(0, allPositions.Value.Count)];
                initialised = true;

            }
            else if (allPositions.Value.Count == 0) 
            {
                // The flag fails every later update of this run; the next start clears it.
                noGlobalTargets = true;

            }

            if (FightPosition.Value != null)
            {
                SetDestination(FightPosition.Value.position);
            }

        }
        
        public override TaskStatus OnUpdate()
        {

            // A position that is cleared or whose object is destroyed compares equal to null, so
            // the task picks again from the global list before going on.
            if (GetPositionFromGlobalVariables.Value && FightPosition.Value == null)
            {
                GetData();
            }

            if (noGlobalTargets)
            {
                Debug.Log("No more targets avalible");
                return TaskStatus.Failure;
            }
                    //if garget not given correctly
            
            if (!initialised) 
            {
                GetData();
                return TaskStatus.Running;

            }

            // Squared distance avoids a square root. Below 5 means within about 2.24 units, and at
            // that point the agent is stopped and the task succeeds.
            if (Vector3.SqrMagnitude(transform.position - FightPosition.Value.position) < 5)
            {
                Stop();
                return TaskStatus.Success;
            }
            else
            {
                return TaskStatus.Running;
            }
        }
    }
}

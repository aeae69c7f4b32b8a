/*
 * Reports whether a target object has stayed put near a recorded reference position. OnStart
 * records the target's position and squares the move radius. Each OnUpdate measures how far the
 * target has drifted from that position and, when the drift is small, starts a two-second check.
 * That check updates isStandingStill, which OnUpdate reads to return Success or Failure.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=11")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}CanSeeObjectIcon.png")]
    [TaskCategory("Movement")]
    public class DidObjectMove : Conditional
    {
        public SharedFloat MoveRadius = 5;
        public SharedFloat WithinDistance = 45;
        public SharedGameObject TargetObject;

        /// <summary>
        /// Reference point that drift is measured from; it moves to the target's current position
        /// only after a check finds the target outside the radius.
        /// </summary>
        private Vector3 lastTargetLocation;
        private float radius;
        /// <summary>
        /// While true, a check is already waiting, so no second coroutine starts.
        /// </summary>
        private bool pauzeDistance = false;
        private bool isStandingStill = false;
        private float distance;
        private bool inRange = false;


        public override void OnStart()
        {
            base.OnStart();

            if (TargetObject != null && TargetObject.Value != null)
            {
                lastTargetLocation = TargetObject.Value.transform.position;
            }

            // Squared so it can be compared with sqrMagnitude; MoveRadius 5 gives 25.
            radius = MoveRadius.Value * MoveRadius.Value;
        }

        public override TaskStatus OnUpdate()
        {
            if (TargetObject.Value != null)
            {
                // Squared distance; a target 3 units from the reference gives 9.
                distance = (TargetObject.Value.transform.position - lastTargetLocation).sqrMagnitude;

                if (distance < WithinDistance.Value * WithinDistance.Value)
                {
                    inRange = true;
                }
                else
                {
                    inRange = false;
                }

                if (inRange && distance < radius && pauzeDistance == false)
                {
                    pauzeDistance = true;
                    StartCoroutine(StaysOnPosition());
                }

            }
            // Success needs the latest drift to be within WithinDistance and the last finished
            // check to have found the target still.
            if(inRange && isStandingStill == true)
            {
                return TaskStatus.Success;
            }
            else
            {
                return TaskStatus.Failure;
            }

        }

        IEnumerator StaysOnPosition()
        {
            yield return new WaitForSeconds(2.0f);

            pauzeDistance = false;

            // Reads distance as last set by OnUpdate during the wait; a value exactly equal to
            // radius counts as standing still.
            if (distance > radius)
            {
                isStandingStill = false;

                if (TargetObject.Value != null)
                {
                    lastTargetLocation = TargetObject.Value.transform.position;
                }
            }
            else 
            {
                isStandingStill = true;
            }
        }


    }
}

/*
 * NavMesh movement task that circles a target. It picks points on a ring of CircleRadius around
 * the target, indexed by an angle stored as a fraction of a full turn. OnUpdate sends the agent to
 * the current point. Once the agent is within 5 units, it either steps the angle and moves on
 * (KeepCircling) or stops. In CircleOnInterval mode, the Reset coroutine steps the angle after
 * Interval seconds. A target shift of more than 5 units and, when enabled, a drop in health also
 * pick a new point. SetAngle walks the angle in tenths and reverses direction after a random 3 to
 * 14 steps.
 */
using UnityEngine;
using System.Collections;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    [TaskDescription("Follows the specified target using the Unity NavMesh.")]
    [TaskCategory("Movement")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=23")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}FollowIcon.png")]
    public class CircleAttack : NavMeshMovement
    {
        [Tooltip("The GameObject that the agent is following")]
        public SharedGameObject target;

        [Tooltip("the size of the circle that the ai will follow")]
        public SharedFloat CircleRadius = 30;

        [Tooltip("the ai always keep circling")]
        public SharedBool KeepCircling;

        [Tooltip("the ai moves to the next point on interval")]
        public SharedBool CircleOnInterval;

        public SharedFloat Interval = 5;

        [Tooltip("the ai moves somewhere on the circle after taking damage")]
        public SharedBool NewPositionOnDamage;

        private Vector3 firingPosition;

        /// <summary>
        /// True until SetStartAngle has derived the first angle from positions.
        /// </summary>
        private bool startAngle = true;

        /// <summary>
        /// Destination last sent to the agent; arrival is measured against it.
        /// </summary>
        private Vector3 lastCirclePosition;

        /// <summary>
        /// True while a destination is outstanding; clearing it makes the next OnUpdate choose and
        /// send a new point.
        /// </summary>
        private bool hasMoved;

        /// <summary>
        /// Fraction of a turn. Both 0 and 1 map to the point on the target's +z side, and 0.25 maps
        /// to the +x side.
        /// </summary>
        private float angle;

        /// <summary>
        /// 0 steps the angle up and 1 steps it down.
        /// </summary>
        private int moveToSide;

        /// <summary>
        /// Steps since the last direction flip; reaching changeSideOn, the randomly drawn
        /// threshold, flips the direction.
        /// </summary>
        private int timesAnglesChanged;

        private int changeSideOn;

        private Vector3 lastTargetPosition;

        private Health objectHealth;

        /// <summary>
        /// Health at the last check; only a fall below it counts as damage.
        /// </summary>
        private float lastHealth;

        public override void OnStart()
        {
            base.OnStart();

             hasMoved = false;

            // With neither mode on, arrival would only stop the agent, so KeepCircling is forced
            // on. The value is written into the shared variable, so it stays set on later starts.
            if (!KeepCircling.Value && !CircleOnInterval.Value)
            {
                KeepCircling.Value = true;
                Debug.Log("Behavoir CircleAttack: no circling method has been chosen, now set to KeepCircling");
            }

            // Integer Random.Range excludes the upper bound, so the direction is 0 or 1. The angle
            // starts at that value until SetStartAngle replaces it before the first point is
            // chosen.
            moveToSide = Random.Range(0, 2);
            angle = moveToSide;

            changeSideOn = Random.Range(3, 15);

            // target must hold a GameObject before the task starts. This position is the reference
            // for the first target-movement check.
            lastTargetPosition = target.Value.transform.position;

            startAngle = true;

            // Only the hierarchy root is searched here; OnUpdate retries on the root and then on
            // this object while no Health is found.
            objectHealth = gameObject.transform.root.GetComponent<Health>();
            if (objectHealth != null)
            {
                lastHealth = objectHealth.CurrentHealth;
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (objectHealth == null)
            {
                objectHealth = gameObject.transform.root.GetComponent<Health>();
                if (objectHealth == null)
                {
                    objectHealth = gameObject.transform.GetComponent<Health>();
                }
                if (objectHealth != null)
                {
                    lastHealth = objectHealth.CurrentHealth;
                }
            }

            // Runs before point selection so that, outside interval mode, a moved target gets its
            // new point on this same update.
            IsTargetMoving();

            if(NewPositionOnDamage.Value)
            {
                CheckObjectHealth();
            }

            if (!hasMoved)
            {
                if (startAngle)
                {
                    SetStartAngle();
                }
                else
                {
                    SetAngle();
                }

     

                // The point is placed around the target's current position, so the ring follows
                // the target.
                lastCirclePosition = RandomCircle(target.Value.transform.position, CircleRadius.Value, angle);
                SetDestination(lastCirclePosition);
                hasMoved = true;

                // Each new point schedules a Reset, which sets up the next point after Interval
                // seconds; this chains one move per interval.
                if(CircleOnInterval.Value)
                {
                    StartCoroutine(Reset(Interval.Value));
                }
            }

            // Has the agent  crossed the circle yet?
            if (Vector3.SqrMagnitude(transform.position - lastCirclePosition) < 25f)
            {
                // Arrival means within 5 units (squared distance 25). KeepCircling steps the angle
                // and clears hasMoved, so the next update sends the agent on. Otherwise the agent
                // halts until a Reset, target movement or damage.
                if(KeepCircling.Value)
                {
                    SetAngle();
                    hasMoved = false;
                }
                else
                {
                    Stop();
                }


            }

            // The task never finishes by itself; it stays Running until its parent ends it.
            return TaskStatus.Running;
        }


        /// <summary>
        /// Interval-mode timer. After time seconds it sets the first angle if that is still
        /// pending, or otherwise steps the angle. It then clears hasMoved so OnUpdate sends the
        /// next point.
        /// </summary>
        IEnumerator Reset(float time)
        {
            yield return new WaitForSeconds(time);

            if(startAngle)
            {
                SetStartAngle();
            }
            else
            {
                SetAngle();
            }
           
            hasMoved = false;
        }

        /// <summary>
        /// Moves the angle 0.1 turn (36 degrees) in the current direction and counts the step. When
        /// the count reaches changeSideOn, the direction flips, the count restarts and a new
        /// threshold of 3 to 14 is drawn. A downward step that reaches 0 or below becomes 1, which
        /// is the same point on the ring.
        /// </summary>
        private void SetAngle()
        {
            if (timesAnglesChanged == changeSideOn)
            {
                if (moveToSide == 0)
                {
                    moveToSide = 1;
                }
                else
                {
                    moveToSide = 0;
                }
                timesAnglesChanged = 0;
                changeSideOn = Random.Range(3, 15);
            }

            if (moveToSide == 0)
            {
                angle += 0.1f;
                if (angle == 1.1f)
                {
                    angle = 0;
                }
            }
            else
            {
                angle -= 0.1f;
                if (angle <= 0f)
                {
                    angle = 1;
                }
            }
            timesAnglesChanged++;
        }

        /// <summary>
        /// Derives the first angle from the agent and target positions, both taken as vectors from
        /// the world origin, and hands later calls over to SetAngle.
        /// </summary>
        private void SetStartAngle()
        {

         // get the angle
         Vector3 targetDir = Vector3.Cross(Vector3.up, target.Value.transform.position);
         // Vector3.Angle returns an unsigned 0 to 180 degrees between the two position vectors.
         angle = Vector3.Angle(transform.position, target.Value.transform.position); 
 
         // figure out the sign (+/-) of the angle
         float dir = Mathf.Sign(Vector3.Dot(transform.position, targetDir));
         // The sign of the dot product with the cross vector gives the angle a direction.
         float correctAngle = dir * angle;

            // Clamping maps the signed degrees onto the 0 to 1 turn fraction that RandomCircle
            // uses, e.g. 40 becomes 1 and -40 becomes 0. The step also counts toward the next
            // direction flip.
            angle = Mathf.Clamp(correctAngle,0,1);
            timesAnglesChanged++;

            startAngle = false;
        }


        /// <summary>
        /// Converts the turn fraction to degrees and places a point radius away from center, in the
        /// horizontal plane at center's height. For example, radius 30 and angle 0.25 give 90
        /// degrees, which is center + (30, 0, 0).
        /// </summary>
        private Vector3 RandomCircle(Vector3 center, float radius, float angle)
        {
            float ang = angle * 360;
            Vector3 pos;

            pos.x = center.x + radius * Mathf.Sin(ang * Mathf.Deg2Rad);
            pos.y = center.y;
            pos.z = center.z + radius * Mathf.Cos(ang * Mathf.Deg2Rad);

            return pos;
        }

        /// <summary>
        /// target must be assigned again before the next start, since OnStart reads it.
        /// </summary>
        public override void OnReset()
        {
            base.OnReset();

            target = null;
        }


        /// <summary>
        /// A shift of more than 5 units (squared 25) counts as movement. The recorded position only
        /// updates when that happens, so slow drift accumulates until it crosses 5 units.
        /// </summary>
        private void IsTargetMoving()
        {

            if (Vector3.SqrMagnitude(target.Value.transform.position - lastTargetPosition) > 25f)
            {
                if(CircleOnInterval.Value)
                {
                    // In interval mode the next point waits for Reset; otherwise it is chosen on
                    // this update. A point already chosen has its Reset pending, so only a
                    // missing point starts one.
                    if (!hasMoved)
                    {
                        StartCoroutine(Reset(Interval.Value));
                    }
                    hasMoved = true;
                }
                else
                {
                    SetAngle();               
                    hasMoved = false;
                }

                lastTargetPosition = target.Value.transform.position;
            }
        }

        /// <summary>
        /// A drop below lastHealth sends the agent straight to the next point on the ring. A rise
        /// is not recorded, so after healing, only a fall below the earlier level counts as damage.
        /// </summary>
        private void CheckObjectHealth()
        {
            if(objectHealth != null)
            {
               if(lastHealth > objectHealth.CurrentHealth)
                {
                    lastHealth = objectHealth.CurrentHealth;
                    SetAngle();
                    lastCirclePosition = RandomCircle(target.Value.transform.position, CircleRadius.Value, angle);
                    SetDestination(lastCirclePosition);
                }
            }
        }

        public override void OnEnd()
        {
            base.OnEnd();

            startAngle = true;
        }
    }
}

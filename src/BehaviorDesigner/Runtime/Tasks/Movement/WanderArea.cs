/*
 * A NavMesh wander task that never finishes on its own. On arrival it can pause for a random time,
 * then picks a new destination. A destination is a random point at a distance between the min and
 * max wander distances. It lies along a direction that starts at the agent's facing and drifts
 * with each retry. Separately, every RepathAfterStandingStill seconds the task checks whether the
 * agent has barely moved and forces a new destination.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    [TaskCategory("Movement")]
    [TaskDescription(
        "Wander using the Unity NavMesh.")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}WanderIcon.png")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=9")]
    public class WanderArea : NavMeshMovement
    {
        [Tooltip("Minimum distance ahead of the current position to look ahead for a destination")]
        public SharedFloat minWanderDistance = 20;
        [Tooltip("Maximum distance ahead of the current position to look ahead for a destination")]
        public SharedFloat maxWanderDistance = 20;
        [Tooltip("The amount that the agent rotates direction")]
        public SharedFloat wanderRate = 2;
        [Tooltip("The minimum length of time that the agent should pause at each destination")]
        public SharedFloat minPauseDuration = 0;
        [Tooltip("The maximum length of time that the agent should pause at each destination (zero to disable)")]
        public SharedFloat maxPauseDuration = 0;
        [Tooltip("The maximum number of retries per tick (set higher if using a slow tick time)")]
        public SharedInt targetRetries = 1;
        /// <summary>
        /// The length of the stuck-check window in seconds.
        /// </summary>
        public SharedFloat RepathAfterStandingStill = 3;

        [Tooltip("Minimum distance ahead of the current position to look ahead for a destination")]
        public SharedBool stayInRangeOfStartPosition;
        

        private float pauseTime;
        /// <summary>
        /// -1 marks that no pause is running; it is set back to -1 only after a new target has been
        /// accepted.
        /// </summary>
        private float destinationReachTime;
        private Vector3 startposition;
        private Vector3 lastPosition;
        private float timeOnPosition;

        public override void OnStart()
        {
            startposition = transform.position;
            lastPosition = startposition;
            // The deadline for the first stuck check, e.g. 3 s after start with the default.
            timeOnPosition = Time.time + RepathAfterStandingStill.Value;
        }
     
        // Keeps running.
        public override TaskStatus OnUpdate()
        {

            CheckIfObjectIsStuck();

            if (HasArrived())
            {
                if (maxPauseDuration.Value > 0)
                {
                    // The first arrival tick starts the pause and picks its length between the min
                    // and max pause durations.
                    if (destinationReachTime == -1)
                    {
                        destinationReachTime = Time.time;
                        pauseTime = Random.Range(minPauseDuration.Value, maxPauseDuration.Value);
                    }

                    // Don't set a new target until the minimum pause has elapsed.
                    if (destinationReachTime + pauseTime <= Time.time) {
                        // The pause marker is cleared only when sampling succeeds, so a failed
                        // attempt retries next tick without restarting the pause.
                        if (TrySetTarget()){
                        destinationReachTime = -1;
                        }
                    }
                }
                else
                {
                    // With no pause configured, every tick spent at the destination tries again
                    // for a new one.
                    TrySetTarget();
                }
            }
            return TaskStatus.Running;
        }

        // Seek out a valid position.
        private bool TrySetTarget()
        {
            // Jitter builds up across retries, because each loop adds to the direction from the
            // previous one. With wanderRate 2, each retry adds a random vector up to 2 long to the
            // unit forward vector, so the heading can swing sharply.
            var wanderTarget = transform.forward;
            var validDestination = false;
            var retries = targetRetries.Value;

            var position = transform.position;

            // targetRetries caps the samples per call; at 0 or below nothing is sampled and false
            // is returned.
            while (!validDestination && retries > 0)
            {
                // Slightly change the direction that the agent is wandering and calculate the position.
                wanderTarget += Random.insideUnitSphere * wanderRate.Value;
                
                if (!stayInRangeOfStartPosition.Value)
                {
                    // With the default min and max of 20, the point is always exactly 20 units
                    // away.
                    position = transform.position + wanderTarget.normalized*Random.Range(minWanderDistance.Value, maxWanderDistance.Value);
                }
                else
                {
                    // Anchoring on the start position keeps every chosen destination within
                    // maxWanderDistance of where the task began.
                    position = startposition + wanderTarget.normalized * Random.Range(minWanderDistance.Value, maxWanderDistance.Value);
                }
                

                // The base class's SamplePosition decides whether the point is a usable NavMesh
                // destination.
                validDestination = SamplePosition(position);

                retries--;
            }
            if (validDestination)
            {
                SetDestination(position);
            }
            return validDestination;
        }

        private void CheckIfObjectIsStuck()
        {
            if (Time.time > timeOnPosition)
            {
                // A squared distance under 25 means the agent moved less than 5 units in the
                // window, e.g. in the default 3 s.
                if ((transform.position - lastPosition).sqrMagnitude < 25)
                {
                    TrySetTarget();
                }

                // The deadline and the reference position are renewed whether or not the agent was
                // stuck.
                timeOnPosition = Time.time + RepathAfterStandingStill.Value;
                lastPosition = transform.position;
            }
        }

        /// <summary>
        /// Restores the inspector defaults; RepathAfterStandingStill and stayInRangeOfStartPosition
        /// are left as they are.
        /// </summary>
        public override void OnReset()
        {
            minWanderDistance = 20;
            maxWanderDistance = 20;
            wanderRate = 2;
            minPauseDuration = 0;
            maxPauseDuration = 0;
            targetRetries = 1;
        }
    }
}

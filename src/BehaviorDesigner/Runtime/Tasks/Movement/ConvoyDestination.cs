/*
 * Moves an escorted agent with the NavMesh toward a followed object, optionally along a list of
 * waypoints, but only once escorts are in place. On awake it spawns three marker objects around
 * the agent. While the agent is not alone, each update checks the global "Agents" list, pairing
 * agent i with marker i, to see whether every marker is occupied. Route mode swaps the followed
 * object for the current waypoint and moves on to the next waypoint when close. The follow step
 * re-paths only when the followed object has moved at least moveDistance, and it stops the agent
 * inside stopDistance. The task never finishes on its own.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;


        namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    [TaskDescription("Follows the specified target using the Unity NavMesh.")]
    [TaskCategory("Movement")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=23")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}FollowIcon.png")]
    public class ConvoyDestination : NavMeshMovement
    {
        [Tooltip("The GameObject that the agent is following")]
        public SharedGameObject target;
        public SharedGameObjectList RouteToTarget;
        public SharedFloat stopDistance;
        [Tooltip("Start moving towards the target if the target is further than the specified distance")]
        public SharedFloat moveDistance = 2;
        [Tooltip("if the convoy is being defended use this to make a more accurate path")]
        public SharedBool useRouteToTarget = false;
        public SharedBool IsAlone = true;
        public SharedGameObjectList DefendPositions;
        public SharedFloat DefencePositionsDistance = 10;
       
        /// <summary>
        /// Holds the position the destination was last set to. A new destination is only issued
        /// once the target has drifted moveDistance from it.
        /// </summary>
        private Vector3 lastTargetPosition;
        private bool hasMoved;
        /// <summary>
        /// Gates all following. It is true from the start when IsAlone is set; otherwise
        /// WaitForDefence sets it, and nothing here clears it again.
        /// </summary>
        public bool defenceReady=false;
        int agentsReady=0;
        bool ArePositionsSet=false;
        List<GameObject> agentsCopy = new List<GameObject>();
       
        GameObject currentRouteTarget;
        int currentRouteIndex=0;


        public override void OnAwake()
        {
            base.OnAwake();

            SetDefencePositions();
        }

        public override void OnStart()
        {
            base.OnStart();

            // Offsetting by moveDistance + 1 on every axis makes the first update count as a move.
            // With moveDistance 2 the offset is (3,3,3), about 5.2 units, which is at least 2, so
            // SetDestination fires at once.
            lastTargetPosition = target.Value.transform.position + Vector3.one * (moveDistance.Value + 1);
            hasMoved = false;
            if (useRouteToTarget.Value)
            {
                _StopOnTaskEnd.Value = false;
            }
            if (IsAlone.Value)
            {
                defenceReady = true;
            }
        }

        public override TaskStatus OnUpdate()
        {
            // Readiness is polled every update until it turns true. Following is skipped
            // meanwhile, but route mode still runs and holds the agent with Stop.
            if (IsAlone.Value == false && defenceReady==false)
            {
                WaitForDefence();
            }

            if (useRouteToTarget.Value)
            {
                FollowRoute();
            }
            if (defenceReady)
            {
                if (target != null && target.Value != null)
                {
                        Vector3 sharedPosition = target.Value.transform.position;
                        // Only a drift of at least moveDistance since the last destination
                        // re-paths the agent, so small target motion does not trigger a new path
                        // each frame.
                        if ((sharedPosition - lastTargetPosition).magnitude >= moveDistance.Value)
                        {
                            SetDestination(sharedPosition);
                            lastTargetPosition = sharedPosition;
                            hasMoved = true;
                        }
                        else if (hasMoved)
                        {
                            // Within stopDistance of the target the agent halts and hasMoved
                            // clears, so it stays idle until the target drifts again.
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
            }
                return TaskStatus.Running;
        }
        /// <summary>
        /// Markers are placed at (+2, 0, +D), (+2, 0, −D) and (−D, 0, 0) from the agent in world
        /// axes, parented to the agent's root. With D = 10 and the agent at the origin they sit at
        /// (2,0,10), (2,0,−10) and (−10,0,0). They are appended to the shared DefendPositions list,
        /// and ArePositionsSet stops a second call from adding more.
        /// </summary>
        private void SetDefencePositions()
        {
            if (!ArePositionsSet)
            {
                // The temporary object only serves as the clone source and is destroyed once the
                // three copies exist.
                GameObject defence = new GameObject();
                DefendPositions.Value.Add(Instantiate(defence, new Vector3(this.transform.position.x + 2, this.transform.position.y, this.transform.position.z + DefencePositionsDistance.Value), Quaternion.identity, this.transform.root));
                DefendPositions.Value.Add(Instantiate(defence, new Vector3(this.transform.position.x + 2, this.transform.position.y, this.transform.position.z - DefencePositionsDistance.Value), Quaternion.identity, this.transform.root));
                DefendPositions.Value.Add(Instantiate(defence, new Vector3(this.transform.position.x - DefencePositionsDistance.Value, this.transform.position.y, this.transform.position.z), Quaternion.identity, this.transform.root));
                Destroy(defence);
                ArePositionsSet = true;
            }
        }
        private void WaitForDefence()
        {
            SharedGameObjectList agents = (SharedGameObjectList)GlobalVariables.Instance.GetVariable("Agents");
            agentsCopy = agents.Value;
            if (agentsCopy.Count > 0)
            {
                agentsReady = 0;
                for (int i=0; i<DefendPositions.Value.Count;i++)
                {
                    if (agentsCopy.Count <= i)
                    {
                        break;
                    }
                    // An agent counts as in place within a squared distance of 50, about 7.07
                    // units of its marker.
                    if (Vector3.SqrMagnitude(agents.Value[i].transform.position - DefendPositions.Value[i].transform.position) < 50)
                    {
                        agentsReady += 1;
                    }
                }
                // Every entry in DefendPositions must be occupied. With fewer agents than markers
                // the loop breaks early, so the count never reaches the marker total and readiness
                // never comes.
                if (agentsReady == DefendPositions.Value.Count)
                {
                    defenceReady = true;
                }
            }
           
        }
        private void FollowRoute()
        {
            // Within a squared distance of 50 of the current waypoint, the index moves on to the
            // next waypoint.
            if (currentRouteIndex < RouteToTarget.Value.Count)
            {
                if (Vector3.SqrMagnitude(this.transform.position - RouteToTarget.Value[currentRouteIndex].transform.position) < 50)
                {
                    if (currentRouteIndex == RouteToTarget.Value.Count)
                    {
                        Stop();
                    }
                    else
                    {
                        currentRouteIndex++;
                    }

                }
                
            }
            // Each update the target is replaced by the current waypoint and the destination is
            // set straight to it. Before readiness, or after the last waypoint, the agent is
            // stopped instead.
            if (currentRouteIndex < RouteToTarget.Value.Count)
            {
                if (defenceReady)
                {
                    target = RouteToTarget.Value[currentRouteIndex];
                    SetDestination(target.Value.transform.position);
                }
                else
                {
                    Stop();
                }
            }
            else
            {
                Stop();
            }
        }
        /// <summary>
        /// Restores defaults for target and moveDistance only; the spawned markers and the other
        /// shared fields are left unchanged.
        /// </summary>
        public override void OnReset()
        {
            base.OnReset();
            target = null;
            moveDistance = 2;
        }
    }
}

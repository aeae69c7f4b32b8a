/*
 * NavMesh follow task for a convoy escort. While it has no defence positions and a convoy is set,
 * it copies the convoy tree's DefencivePositions list. It then finds this agent's slot by its
 * index in Agents and retargets itself to the position at that slot. From then on, it sends a new
 * destination whenever the target has moved at least moveDistance since the last one. It stops
 * once within stopDistance. A front tank also re-sends the target position every update.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    [TaskDescription("Follows the specified target using the Unity NavMesh.")]
    [TaskCategory("Movement")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=23")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}FollowIcon.png")]
    public class ConvoyDefence : NavMeshMovement
    {
        [Tooltip("The GameObject that the agent is following")]
        public SharedGameObject target;

        // Start moving towards the target if the target is further than the specified distance

        [Tooltip("Start moving towards the target if the target is further than the specified distance")]
        public SharedFloat moveDistance = 2;

        public SharedFloat stopDistance;


        private Vector3 lastTargetPosition;
        private bool hasMoved;

        public SharedGameObject ConvoyToBeDefended;

        public SharedGameObjectList DefencivePositions;

        public SharedGameObjectList Agents;

        public GameObject assingedPosition;

        public int agentIndex = 0;

        public bool moveToStartPosition = false;

        public bool frontTank = false;


        public override void OnStart()
        {
            base.OnStart();

            // Offsetting by moveDistance + 1 on every axis makes the first update see movement.
            // With moveDistance 2, the offset is (3, 3, 3), about 5.2 long, which is at least 2,
            // so a destination is sent at once.
            lastTargetPosition = target.Value.transform.position + Vector3.one * (moveDistance.Value + 1);
            hasMoved = false;
        }

        public override TaskStatus OnUpdate()
        {
            // The convoy must carry a BehaviorTree, on itself or a child, that defines
            // DefencivePositions. Once a non-empty list is copied, slot assignment does not run
            // again.
            if (DefencivePositions.Value.Count == 0 && ConvoyToBeDefended.Value != null)
             {
                 BehaviorTree behaviorContainer = ConvoyToBeDefended.Value.GetComponentInChildren<BehaviorTree>();
                 SharedGameObjectList tempList = (SharedGameObjectList)behaviorContainer.GetVariable("DefencivePositions");
                 DefencivePositions.Value = tempList.Value;

                SetDefencePositions();
             }

            //move to defence position at start of behavior
            if(moveToStartPosition && !frontTank)
            {
                // Within 5 units (squared 25) of the assigned position, the start move ends.
                // hasMoved stays true, so the stop-distance check below keeps applying.
                if(Vector3.SqrMagnitude(transform.position - assingedPosition.transform.position) < 25)
                {
                    Stop();
                    hasMoved = true;
                    moveToStartPosition = false;
                }
            }

            if (frontTank)
            {
                SetDestination(target.Value.transform.position);
            }

            if (target != null && target.Value != null)
            {
                // If the target is further away than move distance then start moving
                Vector3 targetPos = target.Value.transform.position;
                // Distance is measured from where the last destination was sent, not frame to
                // frame, so small steps add up until they reach moveDistance.
                if ((targetPos - lastTargetPosition).magnitude >= moveDistance.Value)
                {
                    SetDestination(targetPos);
                    lastTargetPosition = targetPos;
                    hasMoved = true;
                }
                else if (hasMoved)
                {
                    // The target has stopped moving so stop moving towards it if the agent has stopped
                    if ((targetPos - transform.position).magnitude < stopDistance.Value)
                    {
                        Stop();
                        hasMoved = false;
                        lastTargetPosition = targetPos;
                    }
                }
            }
            else if (Application.isEditor)
            {
                Debug.LogError("Target is null");
            }

            return TaskStatus.Running;
        }

        /// <summary>
        /// Finds this agent's slot by matching its hierarchy root in Agents. If the agent is
        /// absent, agentIndex keeps its current value, 0 by default. A slot past the end of the
        /// list assigns nothing. Otherwise the agent gets that position as its target, e.g. index 2
        /// with four positions takes DefencivePositions[2].
        /// </summary>
        private void SetDefencePositions()
        {
            List<GameObject> playerTanks = new List<GameObject>();
            playerTanks = Agents.Value;

            for (int i = 0; i < Agents.Value.Count; i++)
            {

                if(playerTanks[i] == transform.root.gameObject)
                {
                    agentIndex = i;
                }
            }

            if (agentIndex < DefencivePositions.Value.Count)
            {
                assingedPosition = DefencivePositions.Value[agentIndex].gameObject;
                target = assingedPosition;

                moveToStartPosition = true;
            }
        }


        public override void OnReset()
        {
            base.OnReset();

            // agentIndex, assingedPosition and DefencivePositions keep their values, so a filled
            // list is not reassigned.
            target = null;
            moveDistance = 2;
        }

        public override void OnEnd()
        {
            base.OnEnd();
            // Each time the task ends, this agent's transform is reported through
            // EventManager.AgentKilled.
            EventManager.AgentKilled(transform);
        }
    }
}

/*
 * Assigns an enemy's behaviour tree and its variables from inspector settings. In edit mode,
 * Update keeps the child BehaviorTree's external tree matched to the selected aiType every frame.
 * In play mode, Start does this once and then SetVariables renames the object and writes the
 * player, the optional speed and target tag, and the chosen type's variables into the tree. The AI
 * list is indexed by the numeric value of aiType, so it needs a tree at each such position, and a
 * BehaviorTree must exist among the children.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using UnityEngine;

[ExecuteInEditMode]
[System.Serializable]
public class SetAI : MonoBehaviour
{

    public bool assignAiType = true;
    public AIType aiType;
    public bool SetSpeed;
    public float Speed = 20;
    public bool SetTargetTag;
    public string TargetTag;
    public List<GameObject> PatrolWayPoints = new List<GameObject>();
    public GameObject ConvoyWayPoint;
    public List<GameObject> ConvoyRoute = new List<GameObject>();
    public GameObject ConvoyToDefend;
    public bool ConvoyIsAlone = true;
    public bool ConvoyRouteToTarget;
    public bool GetPosFromGlobalVar;
    public bool MoveToAttackPosition;
    public Transform InvaderAttackPosition;
    
    /// <summary>
    /// These hidden shared fields hold values before they are written to the tree. The list fields
    /// must already hold a list, because their contents are cleared and refilled rather than
    /// replaced.
    /// </summary>
    [HideInInspector]
    public SharedGameObjectList _PatrolWayPoints;
    [HideInInspector]
    public SharedGameObjectList _ConvoyRoute;
    [HideInInspector]
    public SharedGameObject _ConvoyWayPoint;
    [HideInInspector]
    public SharedGameObject _ConvoyToDefend;
    [HideInInspector]
    public SharedBool _ConvoyIsAlone;
    [HideInInspector]
    public SharedBool _ConvoyRouteToTarget;
    [HideInInspector]
    public SharedBool _InvaderGetPosFromGlobalVar;
    [HideInInspector]
    public SharedTransform _InvaderAttackPosition;

    [HideInInspector]
    public SharedString _TargetTag;
    [HideInInspector]
    public SharedFloat _Speed;
    public List<ExternalBehaviorTree> AI = new List<ExternalBehaviorTree>();

    BehaviorTree behavoirTree;
    ExternalBehaviorTree aiTree;

    void Start()
    {
        if (Application.isPlaying)
        {
            if (assignAiType == true)
            {
                aiTree = AI[(int)aiType];
                behavoirTree = GetComponentInChildren<BehaviorTree>();
                behavoirTree.ExternalBehavior = aiTree;
                SetVariables();
            }
        }
    }
    void Update()
    {
        if (!Application.isPlaying)
        {
            if (assignAiType == true)
            {
                aiTree = AI[(int)aiType];
                behavoirTree = GetComponentInChildren<BehaviorTree>();
                behavoirTree.ExternalBehavior = aiTree;
            }
        }
    }

    void SetVariables()
    {
        SetName();

        // The player is located by its Player tag at the moment Start runs.
        SharedGameObject Player = GameObject.FindWithTag("Player");
        behavoirTree.SetVariableValue("Player", Player.Value);

        // Speed and TargetTag reach the tree only when their toggles are on.
        if (SetSpeed)
        {
            _Speed.Value = Speed;
            behavoirTree.SetVariableValue("Speed", _Speed.Value);
        }

        if (SetTargetTag)
        {
            _TargetTag.Value = TargetTag;
            behavoirTree.SetVariableValue("TargetTag", _TargetTag.Value);
        }

        switch (aiType)
        {
            case AIType.Invader:
                _InvaderGetPosFromGlobalVar.Value = GetPosFromGlobalVar;
                behavoirTree.SetVariableValue("GetPosFromGlobalVar", _InvaderGetPosFromGlobalVar.Value);
                // When the position comes from a global variable, no attack position is written.
                // Otherwise InvaderAttackPosition is written under AttackTarget, whereas the Boss
                // case writes it under AttackPosition.
                if (GetPosFromGlobalVar == false)
                {
                    _InvaderAttackPosition = InvaderAttackPosition;
                    behavoirTree.SetVariableValue("AttackTarget", _InvaderAttackPosition.Value);
                }
                break;

            case AIType.Patrol:
                // Clearing first drops earlier entries before the waypoints are copied in, in
                // order.
                _PatrolWayPoints.Value.Clear();
                for (int i = 0; i < PatrolWayPoints.Count; i++)
                {
                    _PatrolWayPoints.Value.Add(PatrolWayPoints[i]);
                }
                behavoirTree.SetVariableValue("Patrol", _PatrolWayPoints.Value);
                break;

            case AIType.Convoy:
                if (ConvoyWayPoint != null)
                {
                    _ConvoyWayPoint.Value = ConvoyWayPoint;
                    behavoirTree.SetVariableValue("WayPoint", _ConvoyWayPoint.Value);
                }
                _ConvoyIsAlone.Value = ConvoyIsAlone;
                behavoirTree.SetVariableValue("IsAlone", _ConvoyIsAlone.Value);
                _ConvoyRouteToTarget = ConvoyRouteToTarget;
                behavoirTree.SetVariableValue("UseRouteToTarget", _ConvoyRouteToTarget.Value);
                // A route is written only when it has at least two points.
                if (ConvoyRoute.Count > 1)
                {
                    _ConvoyRoute.Value.Clear();
                    for (int i = 0; i < ConvoyRoute.Count; i++)
                    {
                        _ConvoyRoute.Value.Add(ConvoyRoute[i]);
                    }
                    behavoirTree.SetVariableValue("RouteToTarget", _ConvoyRoute.Value);
                }
                break;

            case AIType.ConvoyDefence:
                if (ConvoyWayPoint != null)
                {
                    _ConvoyWayPoint.Value = ConvoyWayPoint;
                    behavoirTree.SetVariableValue("WayPoint", _ConvoyWayPoint.Value);
                }
                if (ConvoyToDefend != null)
                {
                    _ConvoyToDefend.Value = ConvoyToDefend;
                    behavoirTree.SetVariableValue("Convoy", _ConvoyToDefend.Value);
                }
                // This type looks up the player again and registers the transform with
                // EventManager as a navigation agent.
                Player = GameObject.FindWithTag("Player");
                behavoirTree.SetVariableValue("Player", Player.Value);
                EventManager.RegisterNavAgent(transform);
                break;

            case AIType.Boss:
                _InvaderGetPosFromGlobalVar.Value = GetPosFromGlobalVar;
                behavoirTree.SetVariableValue("GetPosFromGlobalVar", _InvaderGetPosFromGlobalVar.Value);
                if (GetPosFromGlobalVar == false)
                {
                    _InvaderAttackPosition = InvaderAttackPosition;
                    behavoirTree.SetVariableValue("AttackPosition", _InvaderAttackPosition.Value);
                }
                // MoveToTargetPosition is written whatever GetPosFromGlobalVar holds.
                behavoirTree.SetVariableValue("MoveToTargetPosition", MoveToAttackPosition);
                break;

            default:
                break;
        }
    }

    void SetName()
    {
        // Appends the AI type's name with every Tank and AI removed, so an object named Ship with
        // type Invader becomes Ship Invader. Each call appends again.
        string name = transform.name;
        string tempName = aiType.ToString();
        if (tempName.Contains("Tank"))
            tempName = tempName.Replace("Tank", string.Empty);
        if (tempName.Contains("AI"))
            tempName = tempName.Replace("AI", string.Empty);

        transform.name = name + " " + tempName;
    }
}

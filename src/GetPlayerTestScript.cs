/*
 * When the player registers, passes the registered object's Player game object to the behavior
 * tree as its FollowTarget variable.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;

public class GetPlayerTestScript : MonoBehaviour
{
    public BehaviorTree BehaviorTree;
    void OnEnable()
    {
        EventManager.OnRegisterPlayer += RegisterPlayer;
    }
    void RegisterPlayer(Transform trans)
    {
        SharedGameObject itGuy = new SharedGameObject();
        itGuy.Value = trans.GetComponent<Player>().gameObject;
        BehaviorTree.SetVariable("FollowTarget", itGuy);
    }
}

/*
 * On Awake, writes a root GameObject into the sibling BehaviorTree's Self variable, using this
 * object when no root is assigned. RegisterPlayer writes the same value again.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;

public class BehaviorHelper : MonoBehaviour
{
    protected BehaviorTree _BehaviorTree;

    public GameObject RootGameObject;

    protected virtual void Awake()
    {
        _BehaviorTree = GetComponent<BehaviorTree>();

        if (RootGameObject == null)
        {
            RootGameObject = gameObject;
        }

        // A BehaviorTree on this GameObject is required; otherwise this call throws.
        _BehaviorTree.SetVariable("Self", (SharedVariable)new SharedGameObject
        {
            Value = RootGameObject
        });
    }

    protected virtual void RegisterPlayer(Transform trans)
    {
        _BehaviorTree.SetVariable("Self", (SharedVariable)new SharedGameObject
        {
            Value = RootGameObject
        });
    }
}

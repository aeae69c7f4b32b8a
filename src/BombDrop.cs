using System.Collections;
using BehaviorDesigner.Runtime;
using UnityEngine;

/// <summary>
/// Payload of an aircraft: once the tree's Target comes within DropDistance it fires one load,
/// and IsFiring stays true until Reload has waited ReloadTime.
/// </summary>
public abstract class BombDrop : MonoBehaviour, IFireLoad
{
    public GameObject Bomb;
    public float DropDistance = 80f;
    public float ReloadTime = 1f;
    public int Loads = 1;

    protected bool isFiring;
    private BehaviorTree tree;

    public bool IsFiring
    {
        get { return isFiring; }
    }

    protected abstract void Awake();

    protected abstract IEnumerator FireAway(Transform target);

    void Start()
    {
        tree = GetComponent<BehaviorTree>();
    }

    void Update()
    {
        if (isFiring || Loads <= 0 || tree == null)
            return;

        SharedVariable shared = tree.GetVariable("Target");
        Transform target = shared != null ? shared.GetValue() as Transform : null;
        if (target != null && (target.position - transform.position).sqrMagnitude < DropDistance * DropDistance)
        {
            Loads--;
            StartCoroutine(FireAway(target));
        }
    }

    protected IEnumerator Reload()
    {
        yield return new WaitForSeconds(ReloadTime);
        isFiring = false;
    }
}

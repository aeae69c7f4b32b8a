/*
 * Extends Death so that a dying tank stops driving, stops its nav agent and halts its behavior
 * tree, has its rigidbody velocity zeroed, and is destroyed TimeBeforeDespawn seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using EVP;
using UnityEngine;
using UnityEngine.AI;

public class TankDeath : Death
{

    public float TimeBeforeDespawn = 5f;
    protected override void DoDeath()
    {
        base.DoDeath();

        StartCoroutine(Despawn());

        GetComponent<VehicleController>().enabled = false;
        GetComponentInChildren<NavMeshAgent>().enabled = false;
        GetComponentInChildren<BehaviorTree>().enabled = false;

        GetComponent<Rigidbody>().velocity = Vector3.zero;
    }

    private IEnumerator Despawn()
    {
        yield return new WaitForSeconds(TimeBeforeDespawn);
        Destroy(gameObject);
    }


}

/*
 * Spins this object's own transform by speed, in Euler degrees each frame, but only while target
 * is assigned.
 */
using UnityEngine;

public class ObjectRotator : MonoBehaviour
{
    public Transform target;
    public Vector3 speed;

    private Transform myTransform;

    private void Awake()
    {
        myTransform = transform;
    }

    private void Update()
    {
        if (target != null)
        {
            myTransform.Rotate(speed);
        }
    }
}

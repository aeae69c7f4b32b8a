/*
 * Periodically rights a vehicle that is stuck. Every second it checks that the vehicle is alive,
 * that no wheel is grounded and that it is nearly still. It then waits another second and checks
 * again, and only then lifts and rotates the vehicle upright. The check coroutine restarts itself
 * after each pass, and the Health death event stops all coroutines on this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EVP;

public class VehicleSelfRighting : MonoBehaviour
{
    const float UPDATE_FREQUENCY = 1f;

    private Rigidbody vehicleRigidbody;
    private VehicleController vehicleController;
    protected Health health;

    void Start()
    {
        vehicleRigidbody = GetComponent<Rigidbody>();
        vehicleController = GetComponent<VehicleController>();
        health = GetComponent<Health>();
        if (health != null)
        {
            // Stopping all coroutines on death ends the repeating check, so a dead vehicle is
            // never flipped.
            health.OnDeath += this.StopAllCoroutines;
        }

        StartCoroutine(SelfRightingCheck());
    }

    IEnumerator SelfRightingCheck()
    {
        yield return new WaitForSeconds(UPDATE_FREQUENCY);
        // Without a Health component the check is skipped, but the loop still reschedules itself.
        if (health != null && health.IsAlive())
        {
            bool grounded = false;

            for (int i = 0; i < vehicleController.wheelData.Length; i++)
            {
                if (vehicleController.wheelData[i].grounded)
                {
                    grounded = true;
                }
            }

            if (!grounded)
            {
                // A squared speed below 0.1 means a speed under about 0.32 units per second.
                if (vehicleRigidbody.velocity.sqrMagnitude < 0.1f)
                {
                    yield return new WaitForSeconds(UPDATE_FREQUENCY);

                    for (int i = 0; i < vehicleController.wheelData.Length; i++)
                    {
                        if (vehicleController.wheelData[i].grounded)
                        {
                            grounded = true;
                        }
                    }

                    if (!grounded)
                    {
                        if (vehicleRigidbody.velocity.sqrMagnitude < 0.1f)
                        {
                            StartCoroutine(SetVehicleUpright());
                        }
                    }
                }
            }
        }

        // Each pass starts a fresh coroutine instead of looping inside this one.
        StartCoroutine(SelfRightingCheck());
    }

    IEnumerator SetVehicleUpright()
    {
        if (health != null && !health.IsAlive())
            yield return null;
        // Raises the body by half a unit, zeroes pitch and roll, and turns the heading by 180
        // degrees.
        transform.position += Vector3.up * 0.5f;
        transform.eulerAngles = new Vector3(0f, transform.eulerAngles.y + 180f, 0f);
        vehicleRigidbody.velocity = Vector3.zero;
        // The body stays kinematic for one frame so the new pose is kept before physics resumes.
        vehicleRigidbody.isKinematic = true;
        yield return null;
        vehicleRigidbody.isKinematic = false;
    }

}

using UnityEngine;

/// <summary>
/// Flies its transform forward at a speed that Accelerate/DeAccelerate change, turning left or
/// right and pitching up as the aircraft tasks ask; HeadForward flies straight and level again.
/// </summary>
public class AirCraftController : MonoBehaviour
{
    public float Speed = 40f;
    public float MinSpeed = 20f;
    public float MaxSpeed = 60f;
    public float Acceleration = 10f;
    public float TurnSpeed = 45f;
    public float PitchSpeed = 30f;
    public float ClimbAngle = 30f;

    private float turn;
    private float targetPitch;

    public void Accelerate()
    {
        Speed = Mathf.Min(MaxSpeed, Speed + Acceleration * Time.deltaTime);
    }

    public void DeAccelerate()
    {
        Speed = Mathf.Max(MinSpeed, Speed - Acceleration * Time.deltaTime);
    }

    public void TurnLeft()
    {
        turn = -1f;
    }

    public void TurnRight()
    {
        turn = 1f;
    }

    public void HeadForward()
    {
        turn = 0f;
        targetPitch = 0f;
    }

    public void HeadUp()
    {
        // Unity pitches the nose up with a negative X angle.
        targetPitch = -ClimbAngle;
    }

    void Update()
    {
        Vector3 euler = transform.eulerAngles;
        float pitch = Mathf.MoveTowardsAngle(euler.x, targetPitch, PitchSpeed * Time.deltaTime);
        float yaw = euler.y + turn * TurnSpeed * Time.deltaTime;
        transform.rotation = Quaternion.Euler(pitch, yaw, 0f);
        transform.position += transform.forward * Speed * Time.deltaTime;
    }
}

// Small working replacement of UFPS's first-person controller (third-party asset).
using UnityEngine;

/// <summary>
/// Walks by the player's InputMoveVector (x strafes, y goes forward): the velocity eases towards
/// the input direction times a top speed that grows with MotorAcceleration, and the
/// CharacterController (or the transform) moves by it each fixed step.
/// </summary>
public class vp_FPController : MonoBehaviour
{
    const float SpeedPerAcceleration = 40f, Responsiveness = 8f;

    public float MotorAcceleration = 0.18f;

    Vector3 velocity;
    vp_FPPlayerEventHandler player;
    CharacterController character;

    void Start()
    {
        player = transform.root.GetComponentInChildren<vp_FPPlayerEventHandler>();
        character = GetComponent<CharacterController>();
    }

    void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;
        Vector2 input = player != null ? player.InputMoveVector.Get() : Vector2.zero;
        Vector3 wish = (transform.right * input.x + transform.forward * input.y) * (MotorAcceleration * SpeedPerAcceleration);
        velocity = Vector3.Lerp(velocity, wish, 1 - (float)System.Math.Exp(-Responsiveness * dt));
        if (character != null)
            character.Move(velocity * dt);
        else
            transform.position += velocity * dt;
    }
}

// Small working replacement of Edy's Vehicle Physics' VehicleController (third-party asset).
using System;
using UnityEngine;

namespace EVP
{
    [Serializable]
    public class WheelData
    {
        public bool grounded;
    }

    /// <summary>
    /// Drives its transform on the ground plane without wheel physics: throttle speeds it up towards
    /// maxSpeedForward (or maxSpeedReverse when negative), brake slows it, steer turns it (less at speed,
    /// down to steeringLimitRatio). The other settings are only held. The four
    /// wheels count as grounded while the vehicle stands upright.
    /// </summary>
    public class VehicleController : MonoBehaviour
    {
        const float Acceleration = 10f, Drag = 2f, BrakeDeceleration = 30f, TurnRate = 60f;

        public float maxSpeedForward = 27.78f;
        public float maxSpeedReverse = 12f;
        public float tireFriction = 1f;
        public float maxBrakeForce = 3000f;
        public float steeringLimitRatio = 0.5f;
        public float antiRoll = 0.2f;

        public float steerInput;
        public float throttleInput;
        public float brakeInput;

        public WheelData[] wheelData = { new WheelData(), new WheelData(), new WheelData(), new WheelData() };

        public float speed { get; private set; }

        void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime;
            float throttle = Mathf.Clamp(throttleInput, -1, 1);
            float brake = Mathf.Clamp01(brakeInput);
            float top = throttle >= 0 ? maxSpeedForward * throttle : -maxSpeedReverse * -throttle;
            float change = throttle != 0 ? Acceleration * Mathf.Abs(throttle) : Drag;
            change += BrakeDeceleration * brake;
            speed = Mathf.MoveTowards(speed, brake > 0 ? 0 : top, change * dt);

            // Steering narrows to steeringLimitRatio of full lock at top speed.
            float limit = Mathf.Lerp(1, steeringLimitRatio, Mathf.Abs(speed) / Mathf.Max(maxSpeedForward, 0.01f));
            float turn = Mathf.Clamp(steerInput, -1, 1) * limit * TurnRate * dt;
            transform.Rotate(0, speed < 0 ? -turn : turn, 0);
            transform.position += transform.forward * speed * dt;

            bool upright = transform.up.y > 0.5f;
            foreach (WheelData wheel in wheelData)
                wheel.grounded = upright;
        }
    }
}

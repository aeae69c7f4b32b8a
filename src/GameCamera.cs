/*
 * Extends the inherited follow camera with event-driven steering. Accelerometer and touch values
 * arrive through EventManager handlers into curX and curY. Each frame, Update turns them into yaw
 * and pitch changes through YawCurve and publishes the results as camera events. A locked target
 * switches DoLogic to the lock behaviour, and a registered player sets what the camera follows and
 * where the minimap centres. The sensitivity saved on the account scales the horizontal and
 * vertical speeds.
 */
using UnityEngine;

public class GameCamera : RCCCamera
{
    [Header("Custom Tilt Properties")]
    public AnimationCurve YawCurve;

    [Header("GameCamera")]
    public float MinHorizontalSpeed = 0.3f;
    public float MaxHorizontalSpeed = 1f;
    public float HorizontalSpeed = 0.3f;

    [Space]
    public float MinVerticalSpeed = 1f;
    public float MaxVerticalSpeed = 3f;
    public float VerticalSpeed = 1f;

    [Space]
    public float VerticalSpeedTouch = 1.5f;
    public float VerticalSpeedTilt = 2.0f;

    [Space]
    public float InitialVerticalTiltSpeed = 1.0f;

    public float MaxYawAngle = 20f;
    public float MinYawAngle = -20f;

    private float baseY;
    public float curX { get; set; }
    public float curY { get; set; }

    private float baseHeighOffset;

    private float maxPitch;

    [Header("Minimap")]
    public Transform MinimapCamera;

    private Transform lockTarget;

    private float offsetRange = 2f;
    private ControlType rotateControlInput = ControlType.Touch;

    protected override void OnEnable()
    {
        base.OnEnable();

        EventManager.OnYAccelerationSet += EventManager_OnYAccelerationSet;
        EventManager.OnXAccelerationChanged += EventManager_OnXAccelerationChanged;
        EventManager.OnYAccelerationChanged += EventManager_OnYAccelerationChanged;
        EventManager.OnRotateControlSetupChanged += SetControlType;
        EventManager.OnRegisterPlayer += RegisterPlayer;
        EventManager.OnTargetLocked += EventManager_OnTargetLocked;
        // Each enable resets baseY and recomputes maxPitch from the current heightOffset; an
        // offset of 3 with offsetRange 2 gives 3 + 4 = 7.
        baseY = -0.5f;
        baseHeighOffset = heightOffset;
        maxPitch = baseHeighOffset + (offsetRange * 2);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        EventManager.OnYAccelerationSet -= EventManager_OnYAccelerationSet;
        EventManager.OnXAccelerationChanged -= EventManager_OnXAccelerationChanged;
        EventManager.OnYAccelerationChanged -= EventManager_OnYAccelerationChanged;
        EventManager.OnRotateControlSetupChanged -= SetControlType;
        EventManager.OnRegisterPlayer -= RegisterPlayer;
        EventManager.OnTargetLocked -= EventManager_OnTargetLocked;
    }

    protected override void Start()
    {
        base.Start();
        EventManager.GetCameraControl(SetControlType);
        UpdateCameraSensitivity();
    }

    public virtual void UpdateCameraSensitivity(float p_value = -1f)
    {
        // -1 means the saved account sensitivity is read. The value works as a 0–1 fraction: 0.5
        // gives HorizontalSpeed 0.3 + 0.5 × 0.7 = 0.65 and VerticalSpeed 1 + 0.5 × 2 = 2 with the
        // defaults.
        float playerSens = p_value == -1 ? WelbeVel.Singleton<Account>.Instance.RotateSensitivity : p_value;       
        
        HorizontalSpeed = MinHorizontalSpeed + playerSens * (MaxHorizontalSpeed - MinHorizontalSpeed);
        VerticalSpeed = MinVerticalSpeed + playerSens * (MaxVerticalSpeed - MinVerticalSpeed);
        Debug.Log("Camera sensitivity percentage: " + playerSens * 100 + "%, HorizontalSpeed: " + HorizontalSpeed + ", VerticalSpeed: " + VerticalSpeed);
    }

    private void EventManager_OnTargetLocked(Transform item)
    {
        if (item != null)
        {
            // Comparing roots means that locking onto another part of the same object keeps the
            // stored lastYaw instead of overwriting it.
            if (lockTarget != item.root)
            {
                lockTarget = item.root;
                lastYaw = yaw;
            }
        }
        else
        {
            lockTarget = null;
            // Unlocking continues from the camera's current local heading, so the camera does not
            // jump back to the yaw it held before the lock.
            yaw = transform.localEulerAngles.y;
        }
    }

    protected override void Update()
    {
        base.Update();

        // Sampled before the touch input is cleared below; the touch panel sends it again each
        // frame while it is shown, so no input leaves the yaw still.
        float absX = curX;

        switch (rotateControlInput)
        {
            case ControlType.Touch:
                curX = 0f;
                break;
        }

        // The curve is read at the magnitude and the sign is put back, so left and right respond
        // alike; Mathf.Sign returns 1 for zero. For example, curX -0.5 with a curve value of 0.2
        // at 0.5 gives -0.2 × 10 = -2, which is -1.3 degrees a frame at HorizontalSpeed 0.65.
        float direction = Mathf.Sign(absX);
        float yawCev = YawCurve.Evaluate(absX * direction);

        float curveMultiply = 10f;

        float finalYawCev = yawCev * direction * curveMultiply;

        yaw += finalYawCev * HorizontalSpeed;

        EventManager.CameraYawChanged(transform.eulerAngles.y);

        float inputCurY = 0f;
        float pitchModifer = 0;
        float singleSide = 0;
        float clampedCurY = 0;
        float curSig = 0;
        float cev = 0;

        switch (rotateControlInput)
        {
            case ControlType.Tilt:
                // Tilt input is shifted and scaled around a rest point. For example, curY -0.8
                // gives 0.2, then 0.2 / 0.4 - 1 = -0.5, which is clamped to -0.4; the curve is
                // read at 0.4 and the negative sign is applied when the result is added to the
                // pitch.
                inputCurY = curY + InitialVerticalTiltSpeed;

                pitchModifer = 0.4f;
                singleSide = 0.4f;
                clampedCurY = Mathf.Clamp((inputCurY / pitchModifer) - InitialVerticalTiltSpeed, -singleSide, singleSide);
                
                curSig = Mathf.Sign(clampedCurY);
                cev = YawCurve.Evaluate(clampedCurY * curSig) * VerticalSpeedTilt;

                break;

            case ControlType.Touch:
                inputCurY = curY;
                curSig = Mathf.Sign(inputCurY);
                // The leading minus inverts touch relative to tilt, so a positive curY lowers the
                // pitch value. curY is not cleared here, so it keeps acting until a new value
                // arrives.
                cev = -YawCurve.Evaluate(inputCurY * curSig) * VerticalSpeedTouch;
                break;
        }

        CurrentMovementRotation.x += cev * curSig;
        // Pitch is held between MinYawAngle and MaxYawAngle, which are -20 and 20 by default.
        // Control types other than Tilt and Touch leave cev at zero, so for them only this clamp
        // applies.
        CurrentMovementRotation.x = Mathf.Clamp(CurrentMovementRotation.x, MinYawAngle, MaxYawAngle);

        EventManager.CameraPitchChanged(CurrentMovementRotation.x);

        if (MinimapCamera != null && playerCar != null)
        {
            MinimapCamera.transform.position = new Vector3(playerCar.transform.position.x, MinimapCamera.transform.position.y, playerCar.transform.position.z);
        }
    }

    protected override void DoLogic()
    {
        if (lockTarget)
        {
            DoLockLogic();
        }
        else
        {
            base.DoLogic();
        }
    }

    private void SetControlType(int control)
    {
        rotateControlInput = ((ControlType)control);
    }

    private void EventManager_OnYAccelerationSet(float input)
    {
        // This value is rounded to one decimal, while the two change handlers below round to two
        // decimals, so 0.456 becomes 0.46.
        baseY = Mathf.Round(input * 10) / 10;
    }

    private void EventManager_OnXAccelerationChanged(float input)
    {
        curX = Mathf.Round(input * 100) / 100;
    }

   private void  EventManager_OnYAccelerationChanged(float input)
    {
        curY =  Mathf.Round(input * 100) / 100;
    }

    private void RegisterPlayer(Transform playerTransform)
    {
        ShipInfo shipInfo = playerTransform.GetComponentInChildren<ShipInfo>();
        if (shipInfo != null)
        {
            // The camera follows the ship's CameraPoint when one is set, while the Rigidbody
            // always comes from the registered root transform. yaw is set from the followed
            // point's heading before ForceSnap runs.
            playerCar = shipInfo.CameraPoint != null ? shipInfo.CameraPoint : playerTransform;
        }
        else
        {
            playerCar = playerTransform;
        }
        playerRigid = playerTransform.GetComponent<Rigidbody>();
        yaw = playerCar.transform.eulerAngles.y;
        ForceSnap();
    }
}

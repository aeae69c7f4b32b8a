/*
 * Settings panel for choosing movement controls (paddles or joystick), rotation controls (tilt or
 * touch) and rotation sensitivity. OnEnable hooks up the buttons and slider and shows the values
 * stored on Account.Instance, and OnDisable unhooks the same named handlers. A click marks its own
 * button selected, clears its partner and passes the choice to EventManager as an int. A slider
 * release writes the value to Account and, when InGameCamera is set, asks that camera to update.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.UI;

public class ControlsUI : MonoBehaviour
{
    public UIButton PaddelsButton;
    public UIButton JoystickButton;
    public UIButton TiltButton;
    public UIButton TouchButton;

    public CameraSensitivity SensitivitySlider;

    [Tooltip("Only assign if the menu is within a gameplay scene.")]
    public GameCamera InGameCamera;

    protected virtual void OnEnable()
    {
        if (PaddelsButton != null)
        {
            PaddelsButton.onClick.AddListener(OnPaddelsClick);
        }

        if (JoystickButton != null)
        {
            JoystickButton.onClick.AddListener(OnJoystickClick);
        }

        if (TiltButton != null)
        {
            TiltButton.onClick.AddListener(OnTiltClick);
        }
        
        if (TouchButton != null)
        {
            TouchButton.onClick.AddListener(OnTouchClick);
        }

        if (SensitivitySlider != null)
        {
            // A stored sensitivity of zero or below counts as unset, so 0.5 is written to both
            // Account and the slider to keep them in step; a fresh value of 0, for example, shows
            // as 0.5.
            if (Account.Instance.RotateSensitivity > 0)
            {
                SensitivitySlider.value = Account.Instance.RotateSensitivity;
            }
            else
            {
                Account.Instance.RotateSensitivity = 0.5f;
                SensitivitySlider.value = 0.5f;
            }

            // Sensitivity is applied only when the slider is released, not on every value change
            // while it is being dragged.
            SensitivitySlider.OnReleased.AddListener(OnSensitivityReleased);
        }

        // Highlights are re-read from Account on every enable, so the panel shows the stored
        // scheme each time it opens.
        if (PaddelsButton != null)
        {
            PaddelsButton.Selected = Account.Instance.MovementControls == ThrottleType.Paddels;
        }

        if (JoystickButton != null)
        {
            JoystickButton.Selected = Account.Instance.MovementControls == ThrottleType.Joystick;
        }

        if (TiltButton != null)
        {
            TiltButton.Selected = Account.Instance.RotateControls == ControlType.Tilt;
        }

        if (TouchButton != null)
        {
            TouchButton.Selected = Account.Instance.RotateControls == ControlType.Touch;
        }
    }

    protected void OnDisable()
    {
        if (PaddelsButton != null)
        {
            PaddelsButton.onClick.RemoveListener(OnPaddelsClick);
        }

        if (JoystickButton != null)
        {
            JoystickButton.onClick.RemoveListener(OnJoystickClick);
        }

        if (TiltButton != null)
        {
            TiltButton.onClick.RemoveListener(OnTiltClick);
        }
        
        if (TouchButton != null)
        {
            TouchButton.onClick.RemoveListener(OnTouchClick);
        }

        if (SensitivitySlider != null)
        {
            SensitivitySlider.OnReleased.RemoveListener(OnSensitivityReleased);
        }
    }

    // Named handlers, so OnDisable removes the very listeners OnEnable added.
    private void OnPaddelsClick()
    {
        OnMovementControls(ThrottleType.Paddels);
    }

    private void OnJoystickClick()
    {
        OnMovementControls(ThrottleType.Joystick);
    }

    private void OnTiltClick()
    {
        OnRotateControls(ControlType.Tilt);
    }

    private void OnTouchClick()
    {
        OnRotateControls(ControlType.Touch);
    }

    private void OnSensitivityReleased()
    {
        OnSensitivityChanged(SensitivitySlider.value);
    }

    /// <summary>
    /// The two movement buttons work as a pair: choosing Paddels selects that button and deselects
    /// Joystick, and the reverse. Account is not written here; the choice leaves only as the enum's
    /// int value.
    /// </summary>
    protected virtual void OnMovementControls(ThrottleType throttleType)
    {
        if (PaddelsButton != null)
        {
            PaddelsButton.Selected = throttleType == ThrottleType.Paddels;
        }

        if (JoystickButton != null)
        {
            JoystickButton.Selected = throttleType == ThrottleType.Joystick;
        }

        EventManager.SetMovementControl((int)throttleType);
    }

    //rotateControls
    protected virtual void OnRotateControls(ControlType rotateControls)
    {
        if (TiltButton != null)
        {
            TiltButton.Selected = rotateControls == ControlType.Tilt;
        }

        if (TouchButton != null)
        {
            TouchButton.Selected = rotateControls == ControlType.Touch;
        }

        EventManager.SetCameraControl((int)rotateControls);
    }

    /// <summary>
    /// Public, so it can be called directly as well as from a slider release. Account is updated
    /// before the camera update is requested.
    /// </summary>
    public virtual void OnSensitivityChanged(float p_value)
    {
        Account.Instance.RotateSensitivity = p_value;

        if(InGameCamera != null)
        {
            InGameCamera.UpdateCameraSensitivity(-1);
        }
    }
}

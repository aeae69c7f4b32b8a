/*
 * Cycles the camera rotate control through the ControlType values and shows the current one on a
 * button label. Start asks EventManager for the stored choice and applies it through
 * SetControlType, and SwitchControls advances, wraps, applies and writes the new value back.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlPicker : MonoBehaviour 
{
    public Text buttonText;

    private ControlType rotateControlInput;
    private int index = 0;
	
	void Start () 
    {
        EventManager.GetCameraControl(SetControlType);
	}

    void SetControlType(int control)
    {
        rotateControlInput = (ControlType)control;
        index = control;
        switch (rotateControlInput)
        {
            case ControlType.Tilt:
                break;
            case ControlType.Touch:
                break;
            default:
                break;
        }

        buttonText.text = rotateControlInput.ToString();
    }

    public void SwitchControls()
    {
        index++;

        // This wraps only correctly if the enum values run from 0 without gaps. With values 0 and
        // 1, for example, index 2 is undefined and resets to 0.
        if (!System.Enum.IsDefined(typeof(ControlType), index))
        {
            index = 0;
        }

        SetControlType(index);
        EventManager.SetCameraControl(index);
    }
}

/*
 * Opens a fixed Facebook page through Application.OpenURL when the attached UIButton is clicked;
 * subclasses can override OnClick.
 */
using WelbeVel.UI;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class FacebookButton : MonoBehaviour 
{
    protected UIButton UIButton;
	protected virtual void Awake () 
    {
        UIButton = GetComponent<UIButton>();
        UIButton.onClick.AddListener(OnClick);
	}

    protected virtual void OnClick()
    {
        Application.OpenURL("https://www.facebook.com/WelbeVel/");
    }
}

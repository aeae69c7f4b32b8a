/*
 * Opens the achievements screen through Unity's Social API when the required UIButton on this
 * object is clicked.
 */
using WelbeVel.UI;
using UnityEngine;

[UnityEngine.RequireComponent(typeof (UIButton))]
public class ShowAchievementsUI : UnityEngine.MonoBehaviour
{
	protected UIButton UIButton;

	protected virtual void Awake()
	{
		this.UIButton = this.GetComponent<UIButton>();
		this.UIButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnClick));
	}

	protected virtual void OnClick()
	{
		Social.ShowAchievementsUI ();
	}
}

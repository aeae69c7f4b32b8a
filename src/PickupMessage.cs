/*
 * Shows a floating "+amount label" text for each pickup event. The text moves up by a tenth of the
 * screen height over three seconds, then hides and returns to its start height. A new pickup kills
 * any running move first, so only the latest message shows.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;

public class PickupMessage : MonoBehaviour 
{
	public Text Message;
	private RectTransform rect;

	private float tweenHeight;

	private float startY;

	private Tween moveTween;
	
	private void OnEnable()
	{
		EventManager.OnPickup += EventManager_OnPickup;
		rect = Message.GetComponent<RectTransform>();
		startY = rect.localPosition.y;

		// Integer division: a screen height of 1085 gives 108.
		tweenHeight = Screen.height / 10;

		Message.gameObject.SetActive(false);
	}
	
	private void OnDisable()
	{
		EventManager.OnPickup -= EventManager_OnPickup;
	}

	void EventManager_OnPickup (PickupType type, float amount)
	{
		TweenReset();

		// Types without an assigning case below keep their enum name as the label.
		string message = type.ToString();
		
		switch(type)
		{
			case PickupType.Repair:
				message = ScriptLocalization.Get("Special Powers/Repair Label");
				break;

			case PickupType.DamageIncrease:
				break;

			case PickupType.Speed:
				break;

			case PickupType.Gold:
				message = ScriptLocalization.Get("Daily Spins/Gold Reward");
				break;

			case PickupType.Cash:
				message = ScriptLocalization.Get("Daily Spins/Cash Reward");
				break;

			case PickupType.Torpedo:
				message = ScriptLocalization.Get("Special Powers/Torpedo Label");
				break;

			case PickupType.Missile:
				break;

			case PickupType.Airstrike:
				message = ScriptLocalization.Get("Special Powers/Airstrike Label");
				break;
		}

		Message.text = "+" + amount + " " + message;
		Message.gameObject.SetActive(true);

		moveTween = rect.DOLocalMoveY(startY + tweenHeight, 3).OnComplete(() => 
		{
			TweenReset();
		});
	}

	private void TweenReset()
	{
		// Kill(false) leaves the text where it stopped; the position is reset to startY right
		// after.
		if(moveTween != null)
			moveTween.Kill(false);

		Message.gameObject.SetActive(false);
		rect.localPosition = new Vector3(rect.localPosition.x, startY, 0);
	}
}

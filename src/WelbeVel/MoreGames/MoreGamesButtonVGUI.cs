/*
 * Opens the MoreGamesManager screen when the UIButton on this GameObject is clicked.
 */
using UnityEngine;
using WelbeVel.UI;

namespace WelbeVel.MoreGames
{
	[RequireComponent(typeof(UIButton))]
	public class MoreGamesButtonVGUI : MonoBehaviour
	{
		protected UIButton UIButton;

		protected virtual void Awake()
		{
			UIButton = GetComponent<UIButton>();
			UIButton.onClick.AddListener(OnClick);
		}

		protected virtual void OnDestroy()
		{
			// Clears every listener on the button, not only OnClick.
			UIButton.onClick.RemoveAllListeners();
		}

		public void OnClick()
		{
			MoreGamesManager.Instance.Show();
		}
	}
}

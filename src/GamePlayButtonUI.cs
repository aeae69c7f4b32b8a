/*
 * Drives an end-of-mission, pause or endless-mode button whose action is chosen by Type. Awake
 * hooks up the click and may rewrite Type or the label from the current mission and from whether
 * an EndlessManager exists. OnClick then acts on the rewritten Type. Clicks are passed on to
 * EventManager, MenuManager and EndlessManager calls.
 */
using WelbeVel.UI;

[UnityEngine.RequireComponent(typeof (UIButton))]
public class GamePlayButtonUI : UnityEngine.MonoBehaviour
{
	public enum ButtonType
	{
		NextMission,
		RestartMission,
		UpradeMenu,
		LoadMenu,
		CompletedDifficulty,
		NextWave,
		QuitEndless,
		ReplayEndless,
		EndEndless
	}

	public ButtonType Type;
	protected UIButton UIButton;
	public bool VariableState;

	protected virtual void Awake()
	{
		this.UIButton = this.GetComponent<UIButton>();
		this.UIButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnClick));

		// Runs once in Awake, so the label and Type reflect state at that moment only.
		// VariableState decides whether relabelling happens.
		switch (this.Type) {
		case ButtonType.NextMission:
			int currentMission = WelbeVel.Singleton<LoadInScenes>.Instance.CurrentMission;
			// At mission 39, the button becomes a CompletedDifficulty button instead of loading
			// another mission.
			if (currentMission == 39) {
				Type = ButtonType.CompletedDifficulty;
			}
			break;
		case ButtonType.RestartMission:
			var text1 = GetComponentInChildren<UnityEngine.UI.Text> ();

			if (VariableState) {
				if (EndlessManager.Instance != null) {
					text1.text = I2.Loc.ScriptLocalization.Get ("Pause Screen/End Run Button");
					// Retargets the click so it ends the endless run instead of restarting.
					this.Type = ButtonType.EndEndless;
				} else {
					text1.text = I2.Loc.ScriptLocalization.Get ("Pause Screen/Restart Mission Button");
				}
			}
			break;
		case ButtonType.UpradeMenu:
			break;
		case ButtonType.LoadMenu:
			var text = GetComponentInChildren<UnityEngine.UI.Text> ();

			// LoadMenu only changes its label; its Type, and so its click action, stays the same.
			if (VariableState) {
				if (EndlessManager.Instance != null) {
					text.text = I2.Loc.ScriptLocalization.Get ("Pause Screen/Abort Endless Button");
				} else {
					text.text = I2.Loc.ScriptLocalization.Get ("Pause Screen/Abort Mission Button");
				}
			}
			break;
		case ButtonType.CompletedDifficulty:
			break;
		case ButtonType.NextWave:
			break;
		case ButtonType.QuitEndless:
			break;
		case ButtonType.ReplayEndless:
			break;
		default:
			break;
		}
	}

	protected virtual void OnClick()
	{		
		switch (this.Type) {
		case GamePlayButtonUI.ButtonType.NextMission:
				int currentMissionIndex = WelbeVel.Singleton<LoadInScenes>.Instance.CurrentMission;
				// From mission index 28 on, only ship indices 7 to 10 may continue. Any other ship
				// opens the WrongMechMessage menu and nothing loads; for example, mission 30 with
				// ship 5 shows the message.
				if (currentMissionIndex >= 28) {
					int currentShipIndex = WelbeVel.Singleton<Account>.Instance.CurrentShipIndex;
					if (currentShipIndex == 7 || currentShipIndex == 8 || currentShipIndex == 9 || currentShipIndex == 10) {
						EventManager.LoadNextMission ();
					} else {
						WelbeVel.UI.MenuManager.Instance.OpenMenu ("WrongMechMessage", false, true);
					}
				} else {
					EventManager.LoadNextMission ();
				}
				break;
			
		case GamePlayButtonUI.ButtonType.RestartMission:
			EventManager.RestartMission();
			break;
		case GamePlayButtonUI.ButtonType.UpradeMenu:
			// The Upgrades menu is requested in the GUI scene before the menu load starts.
			MenuManager.OpenMenuInScene("Upgrades", "GUI");
			EventManager.LoadMenu();
			break;
		case GamePlayButtonUI.ButtonType.LoadMenu:
			EventManager.LoadMenu();
			break;
		case GamePlayButtonUI.ButtonType.CompletedDifficulty:
			EventManager.DifficultyCompleted();
			break;
		case GamePlayButtonUI.ButtonType.NextWave:
			MenuManager.Instance.CloseMenu("WaveComplete");

			EndlessManager.Instance.LoadNextWave();
			break;
		case GamePlayButtonUI.ButtonType.QuitEndless:
				MenuManager.Instance.OpenMenu ("EndofEndless", true, true);
			break;
		case GamePlayButtonUI.ButtonType.ReplayEndless:
			EventManager.RestartEndless();
			break;
		case GamePlayButtonUI.ButtonType.EndEndless:
			// Time scale returns to 1 before the menu closes and the current wave is reported as
			// failed.
			UnityEngine.Time.timeScale = 1;
				MenuManager.Instance.CloseCurrentMenu (false);
			EventManager.WaveFailed(EndlessManager.Instance.CurrentWave);
			break;
		}
	}
}

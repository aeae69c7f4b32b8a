/*
 * Each frame, disables the first customisation tab when the garage's current ship has no turret or
 * a built-in one, and re-enables it otherwise.
 */
using WelbeVel.UI;
using UnityEngine;

using WelbeVel.Garage;

public class CostumizationButtonsUI : UnityEngine.MonoBehaviour {

	public GarageMenu GarageMenu;
	public UISwitchMenu buttonMenu;
	protected GaragePlayer _garagePlayer;
	private void Update()
	{
		this._garagePlayer = this.GarageMenu.CurrentItem;
		if (_garagePlayer.PlayerShipData.NoTurret) {
			buttonMenu.UIButtons [0].Interactable = false;
			// Moves the selection off the disabled tab, to index 2.
			if (buttonMenu.SelectedIndex == 0) {
				buttonMenu.SelectedIndex = 2;
			}
		}else if (_garagePlayer.PlayerShipData.BuildInTurret) {
			buttonMenu.UIButtons [0].Interactable = false;
			if (buttonMenu.SelectedIndex == 0) {
				buttonMenu.SelectedIndex = 2;
			}
		}else {
			buttonMenu.UIButtons [0].Interactable = true;
		}
	}

}

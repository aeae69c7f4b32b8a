/*
 * Shows the special gun icon and glow for the GarageMenu's current item. Each OnItemChanged moves
 * a stats-changed subscription to the new GaragePlayer, so a change to either the selection or
 * that player's stats runs the same refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;

public class CurrentWeaponUI : MonoBehaviour 
{
	public Image Image;
	public Image Glow;
	public WelbeVel.Garage.GarageMenu GarageMenu;

	protected GaragePlayer _garagePlayer;

	protected void OnEnable()
	{
		if(GarageMenu != null)
		{
			GarageMenu.OnItemChanged += OnItemChanged;
		}
	}

	protected void OnDisable()
	{
		if(GarageMenu != null)
		{
			GarageMenu.OnItemChanged -= OnItemChanged;
		}
	}

	protected void OnItemChanged()
	{
		// The previous player is unhooked first, so stat changes on an item no longer shown do not
		// refresh the icon.
		if(_garagePlayer != null)
		{
			_garagePlayer.OnShipStatsChanged -= OnItemChanged;
		}

		_garagePlayer = GarageMenu.CurrentItem;

		if(_garagePlayer != null)
		{
			_garagePlayer.OnShipStatsChanged += OnItemChanged;

			// A ship with a built-in turret shows the fixed database gun and ignores its
			// SpecialGunId.
			if(_garagePlayer.PlayerShipData.BuildInTurret)
            {
				SpecialGun specialGun = Singleton<Database>.Instance.SpecialGuns.Find(a => a.ID == "SpecialC2");
				if(specialGun != null)
				{
                    Glow.gameObject.SetActive(true);
                    Image.gameObject.SetActive(true);
                    Image.sprite = specialGun.Sprite.Value;
                }
            }
			else if(_garagePlayer != null)
			{
                string specialGunID = _garagePlayer.ShipStats.SpecialGunId;
				
				SpecialGun specialGun = Singleton<Database>.Instance.SpecialGuns.Find(a => a.ID == specialGunID);
				if(specialGun != null)
				{
                    Glow.gameObject.SetActive(true);
                    Image.gameObject.SetActive(true);
                    Image.sprite = specialGun.Sprite.Value;
				}
				else
				{
                    // If no gun matches the ID, both images are hidden.
                    Glow.gameObject.SetActive(false);
                    Image.gameObject.SetActive(false);
                }
			}
		}
	}
}

/*
 * Applies a skin material from PlayerShipData to the listed renderers, choosing the turret or body
 * material. At Start it picks up the saved SkinId of the parent CharacterShip.
 */
using UnityEngine;

public class VariableMaterials : MonoBehaviour 
{
	public Renderer[] Renderers;
	public bool IsTurret;

	protected CharacterShip _player;

	void Start() 
	{
		_player = GetComponentInParent<CharacterShip>();
		if (_player != null && _player.ShipStats != null)
		{
			SetSkin(_player.Data as PlayerShipData, _player.ShipStats.SkinId);
		}
	}

	public void SetSkin(PlayerShipData data, string Id)
	{
		// Null data or an unknown skin leaves the materials unchanged.
		if (data != null)
		{
			Skin skin = data.GetSkin(Id);
			if (skin != null)
			{
				Material newMat = IsTurret ? skin.TurretMaterial : skin.SkinMaterial;
				for (int i = 0; i < Renderers.Length; i++)
				{
					if (Renderers[i] != null)
					{
						Renderers[i].sharedMaterial = newMat;
					}
				}
			}
		}
	}
}

/*
 * Shows a player ship in the garage and highlights the part tied to an upgrade slot. SpawnShip
 * must run first: it caches the ship's default material and the first track renderer's materials,
 * and it locks every gun's rotation. CreateNewSet then swaps the gun barrels, the whole ship or
 * the ship mesh between a default material and a material built on selectedShader, and it resets
 * the timer. Update uses that timer to pulse the "_blend" float on every selected material that
 * has been created. Flag physics and gun behavior trees are turned off, so the model stays still.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;

public class GaragePlayer :  CharacterShip {

	public Shader selectedShader;
	public Shader LockedShader;

	/// <summary>
	/// The gun highlight material is static, so every GaragePlayer shares one instance, and each of
	/// them pulses it in Update.
	/// </summary>
	protected static Material _seletedGunMaterial;
	protected Material _seletedShipMaterial;
    protected Material _defaultShipMaterial;
	protected Material[] _seletedTracksMaterial;
    protected Material[] _defaultTrackMaterial;

    protected Material[] _LockedShaderMaterial;

	protected ShipInfo shipInfo;

	protected float timer;

	protected List<GameObject> _SelectedGuns = new List<GameObject>();
	protected List<GameObject> _DisabledGuns = new List<GameObject>();


    bool fetchGunMaterial = true;



	/// <summary>
	/// Always reports itself as player-controlled.
	/// </summary>
	public override bool IsPlayerController{
		get{
			return true;
		}
	}

	public PlayerShipData PlayerShipData { get; protected set; }

	protected override void InitializeShip(ShipObject obj)
	{
		ShipDataObject shipdata = obj.ShipData; //this contains the player progress info on this ship

		base.InitializeShip(obj);

		// A null ShipData passes this cast and is reported below; a ShipData of any other type
		// makes the cast throw.
		PlayerShipData = (PlayerShipData)shipdata;

		if(PlayerShipData == null)
		{
			Debug.LogError("Player " + ShipID + " ship does not have PlayerShipData:");
		}

		SpawnFlag();

		SetSpecialGun(ShipStats.SpecialGunId);
	}

	protected override void SpawnFlag()
	{
		base.SpawnFlag();

		if(flagSpawner != null)
		{
			// Flag physics is turned off so the flag on the displayed ship does not move.
			flagSpawner.DisableFlagPhysics();
		}
	}


	protected Material SeletedGunMaterial
	{
		get
		{
			// Created on first use; after that, the texture is recopied from this instance's
			// default ship material on every access.
			if(_seletedGunMaterial == null)
			{
				_seletedGunMaterial = new Material(selectedShader);
			}

			_seletedGunMaterial.SetTexture("_MainTex", defaultShipMaterial.GetTexture("_MainTex"));

			return _seletedGunMaterial;
		}
	}


	protected Material ShipSeletedMaterial
	{
		get
		{
			if(_seletedShipMaterial == null)
			{
				_seletedShipMaterial = new Material(selectedShader);
			}

			_seletedShipMaterial.SetTexture("_MainTex", defaultShipMaterial.GetTexture("_MainTex"));

			return _seletedShipMaterial;
		}
	}

    protected Material[] TracksSelectedMaterial
	{
		get
		{
            // One material is made per default track material, on first access, and the textures
            // are recopied on every later access. This needs SpawnShip to have found tracks first.
            if (_seletedTracksMaterial == null)
			{
                _seletedTracksMaterial = new Material[_defaultTrackMaterial.Length];

                for(int i = 0; i < _seletedTracksMaterial.Length; i++)
                {
                    _seletedTracksMaterial[i] = new Material(selectedShader);

                    _seletedTracksMaterial[i].SetTexture("_MainTex", _defaultTrackMaterial[i].GetTexture("_MainTex"));
                }
			}
			else
			{
                for(int i = 0; i < _seletedTracksMaterial.Length; i++)
				{
                    _seletedTracksMaterial[i].SetTexture("_MainTex", _defaultTrackMaterial[i].GetTexture("_MainTex"));
				}
			}


            return _seletedTracksMaterial;
		}
	}


    protected Material[] LockedShaderMaterial
    {
        get
        {
            // A one-element array; its texture is set only when it is created.
            if (_LockedShaderMaterial == null)
            {
                _LockedShaderMaterial = new Material[1];

                for (int i = 0; i < _LockedShaderMaterial.Length; i++)
                {
                    _LockedShaderMaterial[i] = new Material(LockedShader);

                    _LockedShaderMaterial[i].SetTexture("_MainTex", defaultShipMaterial.GetTexture("_MainTex"));
                }
            }

            return _LockedShaderMaterial;

        }
    }

    protected Material defaultShipMaterial
    {
        get
        {
            return _defaultShipMaterial;
        }
    }


	public override void SpawnShip (string ID)
	{
        fetchGunMaterial = true;

		base.SpawnShip (ID);

		shipInfo = GetComponentInChildren<ShipInfo>();

        if (shipInfo != null && shipInfo.Tracks.Length > 0)
		{
            // Only the materials of the first track renderer are kept as the default track set.
            _defaultTrackMaterial = shipInfo.Tracks[0].sharedMaterials;
		}

        _defaultShipMaterial = shipInfo.MeshRenderer.sharedMaterial;

        foreach(Fireable f in Fireables)
        {
            foreach (Gun g in f.Guns)
            {
                // Rotation is locked on every gun of every fireable, so the displayed guns keep
                // their pose.
                g.LockRotation = true;
            }
        }
	}
		
	protected virtual GameObject GetGunForSlot(SlotType slot, bool controllable, int level)
	{
		GameObject gunPrefab = null;
   
        GunSlot gunSlot = ShipObject.GunSlots.Find(x => x.SlotType == slot);

        // For level 3 with 4 upgrade names, round(3/5*4 - 1) = 1; level 0 gives -1, which the
        // clamp raises to 0.
        int levelIndex = Mathf.RoundToInt(((level / 5f) * gunSlot.UpgradeGunNames.Count) - 1);

        levelIndex = Mathf.Clamp(levelIndex, 0, gunSlot.UpgradeGunNames.Count - 1);

        // The prefab comes from Database, looked up by the ship data object's name.
        gunPrefab = Database.Instance.GetGun(ShipObject.ShipData.name).Prefab;

        return gunPrefab;
	}

	protected override GameObject GetGunForSlot(SlotType slot, bool controllable)
	{
		// A controllable slot reads the PrimairyGun upgrade level; any other slot reads the
		// SpecialGun level.
		UpgradeSlotType upgrade = controllable == true ? UpgradeSlotType.PrimairyGun : UpgradeSlotType.SpecialGun;
        UpgradeSlotInfo info = ShipStats.Upgrades.Find(x => x.SlotType == upgrade);

		return GetGunForSlot(slot, controllable, info.Level);
	}

    protected void CreateNewGunSet(Fireable fireables, UpgradeSlotType slot, int level, bool selected)
    {
        for(int i = 0; i < fireables.Guns.Count; i++)
        {
            Gun originGun = fireables.Guns[i];

            // Each gun is replaced in place: the new instance takes the old gun's parent, position
            // and rotation, the old one is destroyed, and the list entry is overwritten.
            GameObject newGunPrefab = Instantiate(GetGunForSlot(fireables.SlotType, fireables.Controllable, level)) as GameObject;

            Gun newGun = newGunPrefab.GetComponent<Gun>();

            newGunPrefab.transform.parent = fireables.transform;

            newGunPrefab.transform.position = originGun.transform.position;

            newGunPrefab.transform.rotation = originGun.transform.rotation;

            Destroy(originGun.gameObject);      

            fireables.Guns[i] = newGun;

            fireables.Guns[i].LockRotation = true;
        }
    }


	protected void SetGunShader(Gun gun, Material mat)
	{
		MeshRenderer[] mR = gun.GetComponentsInChildren<MeshRenderer>();
        foreach(MeshRenderer m in mR)
        {
            // Every material slot is kept but filled with the same material, so a renderer with 3
            // sub-materials ends up with 3 copies of mat.
            Material[] mats = new Material[m.sharedMaterials.Length];
            for(int i = 0; i < mats.Length; i++)
            {
                mats[i] = mat;
            }
            m.sharedMaterials = mats;
        }
	}

	public void CreateNewSet(UpgradeSlotType slot, int level, bool selected)
	{

        switch(slot)
        {
            case UpgradeSlotType.PrimairyGun:
                // Speed uses the ship highlight material but applies it through SetTracksShader.
                // Any other slot type changes no material but still resets the timer.
                SetGunShader( selected ? SeletedGunMaterial : defaultShipMaterial);
            break;
            case UpgradeSlotType.Armor:
                SetShipShader( selected ? ShipSeletedMaterial : defaultShipMaterial);
            break;
            case UpgradeSlotType.Speed:
                SetTracksShader(selected ? ShipSeletedMaterial : defaultShipMaterial);
            break;
        }

        // At timer 0, cos(0) = 1, so the pulse restarts at its peak blend of 0.5.
        timer = 0;
	}

    public void ResetAllMaterials()
    {
    }

    protected void SetShipShader(Material mat)
    {
        // Every Renderer under the ship, including guns and tracks, gets the single material.
        Renderer[] r = GetComponentsInChildren<Renderer>();
        foreach(Renderer rndr in r)
        {
            rndr.sharedMaterial = mat;
        }
    }


    protected void SetGunShader(Material mat)
    {

        if(mat != null)
        {
            foreach(Fireable fireable in Fireables)
            {
                foreach(Gun gun in fireable.Guns)
                {
                    if(gun.Barrels != null)
                    {
                        foreach (GameObject barrel in gun.Barrels)
                        {
                            // Null barrel entries are skipped. Each barrel's own renderer and its
                            // child renderers all take the material.
                            if(barrel == null)
                                continue;

                            MeshRenderer mR = barrel.GetComponent<MeshRenderer>();

                            if(mR!=null)
                            {
                                mR.sharedMaterial = mat;
                            }

                            MeshRenderer[] allRenderers = barrel.GetComponentsInChildren<MeshRenderer>();

                            if(allRenderers != null)
                            {
                                foreach (var element in allRenderers)
                                {
                                    element.sharedMaterial = mat;
                                }

                            }
                        }
                    }
                }
            }

        }
    }
    protected void SetTracksShader(Material mat)
    {
        // Despite its name, this sets the material on the ship's main MeshRenderer from ShipInfo.
        if(shipInfo.MeshRenderer.sharedMaterial != mat)
        {
            shipInfo.MeshRenderer.sharedMaterial = mat;
        }
    }

	public override void ShipStatsChanged()
	{
        
		base.ShipStatsChanged();
	}

	public override void SetSpecialGun(string ID)
	{
		base.SetSpecialGun(ID);

		foreach(Fireable fireable in Fireables)
		{
			foreach(Gun gun in fireable.Guns)
			{
				// Behavior trees on the guns are disabled so they do not run while the ship is
				// displayed.
				BehaviorDesigner.Runtime.BehaviorTree tree = gun.GetComponentInChildren<BehaviorDesigner.Runtime.BehaviorTree>();

				if(tree != null)
				{
					tree.enabled = false;
				}
			}
		}
	}

	protected override void Update()
	{
		base.Update();

		timer += Time.deltaTime;

		if(_seletedGunMaterial != null)
		{
			// The blend is (cos(2t) + 1) / 2 * 0.5, which runs from 0 to 0.5 with a period of pi
			// seconds: 0.5 at t = 0 and 0 at t of about 1.571.
			_seletedGunMaterial.SetFloat("_blend", (Mathf.Cos(timer * 2)+1)/2 * 0.5f);
		}

		if(_seletedShipMaterial != null)
		{
			_seletedShipMaterial.SetFloat("_blend", (Mathf.Cos(timer * 2)+1)/2 * 0.5f);
		}

        if(_seletedTracksMaterial != null)
        {
            foreach(Material mat in _seletedTracksMaterial)
            {
                mat.SetFloat("_blend", (Mathf.Cos(timer * 2)+1)/2 * 0.5f);
            }
        }
	}

}

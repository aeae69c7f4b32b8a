/*
 * Shows a flag texture on this object's skinned mesh, chosen from the parent CharacterShip's
 * FlagId and looked up through the Database singleton. Default is used when there is no ship or
 * stats, when the id is "Default", or when the lookup returns null. OnEnable subscribes SetFlag to
 * the ship's stats-changed event, so the flag follows later changes.
 */
using DG.Tweening;
using UnityEngine;

public class Flag : MonoBehaviour
{
    public Texture Default;
    protected CharacterShip _characterShip;
    protected SkinnedMeshRenderer rend;
    protected Material mat;

    protected void Awake()
    {
        rend = GetComponent<SkinnedMeshRenderer>();
        // Reading rend.material gives this renderer its own material instance, so texture changes
        // here don't reach other objects sharing the asset.
        mat = rend.material;
    }

    protected void OnEnable()
    {
        if (_characterShip == null)
        {
            _characterShip = GetComponentInParent<CharacterShip>();
        }
        if (_characterShip != null)
        {
            _characterShip.OnShipStatsChanged += SetFlag;
        }
        SetFlag();
    }

    protected void OnDisable()
    {
        if (_characterShip != null)
        {
            _characterShip.OnShipStatsChanged -= SetFlag;
        }
    }

    public void SetFlag()
    {
        if (_characterShip != null && _characterShip.ShipStats != null)
        {
            SetFlag(_characterShip.ShipStats.FlagId);
        }
        else
        {
            mat.mainTexture = Default;
        }
    }

    public void SetFlag(string id)
    {
        if (id == "Default")
        {
            mat.mainTexture = Default;
            return;
        }

        var flag = WelbeVel.Singleton<Database>.Instance.GetFlag(id);
        mat.mainTexture = flag != null ? flag.Texture : Default;
    }
}

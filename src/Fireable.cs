/*
 * A group of guns sharing one projectile type. Start looks up the projectile definition in the
 * Database singleton, keeps its shell prefab, may make it glow and counts the barrels. Attack
 * splits damage plus any temporary bonus evenly across barrels. Guns that pass CanAttack then
 * spawn one projectile per fire position, or deal direct damage to the target's Health when the
 * definition has no shell. SetGunValues supplies the damage, the afn value passed to
 * Gun.CanAttack, and the range.
 */
using UnityEngine;
using WelbeVel.Audio;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class Fireable : MonoBehaviour
{
    public List<Gun> Guns = new List<Gun>();
    public SlotType SlotType;
    public ProjectileType ProjectileType;
    public bool Controllable;

    protected Database.Projectile gun;
    protected GameObject shell;
    protected float afn;
    protected float damage;
    protected float range;
    protected float damageIncrease;
    private float lastAttackTime = Mathf.NegativeInfinity;
    protected bool useDamageRadius;

    public AudioClip[] FireClips;
    protected AudioSource audioSource;
    protected int barrelAmount;

    public LayerMask FireLayer;

    public bool GlowingProjectile = false;
    public Color ProjectileCollor;

    protected virtual void Awake() { InitAudio(); }

    protected virtual void Start()
    {
        OnMyGunUpdated();
    }

    private void InitAudio()
    {
        audioSource = GetComponent<AudioSource>();
        // A 3D source with linear rolloff out to 250 units and no Doppler, routed to the FX mixer
        // group.
        if (audioSource == null) { audioSource = gameObject.AddComponent<AudioSource>(); } // Create a new audio source if there is none.
        audioSource.playOnAwake = false;
        audioSource.outputAudioMixerGroup = WelbeVel.Singleton<AudioManager>.Instance.GetAudioMixerGroup(SoundType.FX);
        audioSource.spatialBlend = 1f;
        audioSource.dopplerLevel = 0;
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        audioSource.maxDistance = 250f;
    }

    public void OnMyGunUpdated()
    {
        // None leaves shell and barrelAmount unset; OnFireCommand also returns early for None.
        if (ProjectileType == ProjectileType.None) { return; }

        // For the player, glowing ammo can switch ProjectileType before the lookup below.
        if (transform.root.tag == "Player")
        {
            CheckForGlowingAmmo();
        }

        gun = WelbeVel.Singleton<Database>.Instance.GetProjectile(ProjectileType);

        if (gun == null) { return; }

        shell = gun.Shell;
        if (GlowingProjectile)
        {
            // This edits the prefab renderer's shared material, so the emission colour reaches
            // every shell using that material.
            Material mat = shell.GetComponentInChildren<Renderer>().sharedMaterials[0];
            mat.EnableKeyword("EMISSION");
            mat.SetColor("_EmissionColor", ProjectileCollor);
            DynamicGI.SetEmissive(shell.GetComponentInChildren<Renderer>(), ProjectileCollor);
        }


        // barrelAmount is the total number of fire positions across all guns, e.g. 2 guns with 3
        // each gives 6, and it divides the damage.
        barrelAmount = 0;

        for (int i = 0; i < Guns.Count; i++)
        {
            for (int j = 0; j < Guns[i].FirePositions.Length; j++)
            {
                barrelAmount++;
            }
        }
    }

    void CheckForGlowingAmmo()
    {
        // The first ShipObject in the scene supplies the ship data; without one, or without player
        // data, nothing changes.
        ShipObject shipObject = FindObjectOfType<ShipObject>();
        if (shipObject == null) { return; }

        PlayerShipData shipdata = shipObject.ShipData as PlayerShipData;
        if (shipdata == null) { return; }

        if (shipdata.UseGlowingAmmo)
        {
            GlowingProjectile = true;
            ProjectileType = ProjectileType.GlowingFlankCannon;

            SkinnedMeshRenderer[] meshrenderers = FindObjectsOfType<SkinnedMeshRenderer>();
            for (int i = 0; i < meshrenderers.Length; i++)
            {
                // The glow colour comes from the first skinned renderer whose name contains
                // "mech".
                if (meshrenderers[i].name.Contains("mech"))
                {
                    Material mat = meshrenderers[i].sharedMaterials[0];
                    mat.EnableKeyword("EMISSION");
                    ProjectileCollor = mat.GetColor("_EmissionColor");
                    break;
                }

            }
        }
        else { return; }
    }

    /// <summary>
    /// The parameters are the damage, the afn value given to Gun.CanAttack, the range and whether
    /// projectiles use radius damage.
    /// </summary>
    public void SetGunValues(float d, float f, float r, bool useRadiusDamage)
    {
        damage = d;
        afn = f;
        range = r;
        useDamageRadius = useRadiusDamage;
    }

    protected void IncreaseDamage(float amount, float time)
    {
        damageIncrease = amount;
        // A second call before expiry replaces the bonus but leaves the first timer queued, so the
        // earliest pending reset clears it.
        Invoke("ResetDamage", time);
    }

    void ResetDamage()
    {
        damageIncrease = 0;
    }

    protected virtual void OnFireCommand(Vector3 targetPosition, Transform target = null, bool noSpread = false)
    {
        if (ProjectileType == ProjectileType.None) { return; }

        Attack(targetPosition, target, noSpread);
    }

    public virtual void Attack(Vector3 targetPosition, Transform target = null, bool noSpread = false)
    {
        bool canFire = false;

        // Example: damage 30 plus a bonus of 6 over 6 barrels gives 6 damage per barrel.
        float thisBarrelDamage = (damage+ damageIncrease) / barrelAmount;
        
        for (int i = 0; i < Guns.Count; i++)
        {
            // A gun failing CanAttack is skipped entirely, including its Fire call.
            if (!CanAttack(Guns[i])) { continue; }

            // spawn gun projectiles
            if (gun.Shell != null)
            {
                for (int j = 0; j < Guns[i].FirePositions.Length; j++)
                {
                    Projectile proj = SpawnProjectile().GetComponent<Projectile>();
                    // Spawned shells appear at an offset position first and are moved here to the
                    // barrel's fire position.
                    proj.transform.position = Guns[i].FirePositions[j].position;

                    // Without noSpread, each shot aims 1 unit above the target point.
                    Vector3 spread = noSpread ? Vector3.zero : Vector3.up * 1f;
                    proj.SetProjectile(Guns[i].FirePositions[j], targetPosition + spread, thisBarrelDamage, useDamageRadius, OnHitEnemy);
                    // canFire is set only on the projectile path, so direct hits play their own
                    // quieter sound per gun instead.
                    canFire = true;
                }
            }
            else // or do immediate attack
            {
                if (target != null)
                {
                    Health health = target.GetComponent<Health>();
                    if (health != null)
                    {
                        health.Damage(thisBarrelDamage);
                    }
                }

                PlaySound(0.65f, Random.Range(0.9f, 1.1f));
            }
           
            Guns[i].Fire();
        }

        if (canFire)
        {
            OnGunFired();
            // One sound covers the whole projectile volley, with a pitch between 0.5 and 1.4.
            PlaySound(1f, Random.Range(0.5f, 1.4f));
        }
    }

    protected void OnHitEnemy(Vector3 pos)
    {
        

    }

    protected virtual bool CanAttack(Gun gun)
    {
        return gun.CanAttack(afn);
    }

    protected void PlaySound(float volume, float pitch)
    {
        if (FireClips != null && FireClips.Length > 0)
        {
            audioSource.volume = volume;
            audioSource.pitch = pitch;
            // Integer Random.Range leaves out the max, so the index always falls inside FireClips.
            audioSource.PlayOneShot(FireClips[Random.Range(0, FireClips.Length)]);
        }
    }

    protected virtual void OnGunFired() { }
    protected virtual GameObject SpawnProjectile()
    {
        // The default spawn is 10 units above this object; Attack then moves the projectile to a
        // fire position.
        GameObject go = (GameObject)Object.Instantiate(shell, transform.position + Vector3.up * 10, Quaternion.identity);
        SetLayer(go);
        return go;
    }

    /// <summary>
    /// Does nothing here; subclasses override it to set the projectile's layer.
    /// </summary>
    protected virtual void SetLayer(GameObject go)
    {

    }

}

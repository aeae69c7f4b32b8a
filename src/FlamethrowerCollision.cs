/*
 * Handles flamethrower particle hits. Each collision places one of four pooled impact effects at
 * the first contact point, plays its particles and a random clip, and remembers the Health found
 * above the hit object. Update then applies per-second damage to that Health for as long as
 * collisions keep arriving within one particle emission interval.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlamethrowerCollision : MonoBehaviour
{
    public GameObject ImpactEffectPrefab;
    public AudioClip[] ImpactAudioClips;

    private float damage;

    private FlameImpactEffect[] impactEffects;
    private int currentImpactEffect;

    private ParticleSystem collisionParticles;

    private float emmissionRate;

    private float damageStartTime;

    private List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>(16);
    private Health collisionHealth;
    private Vector3 collisionHitLoc;

    void Awake()
    {
        damage = EventManager.RequestSpecialDamage(SpecialType.Flamethrower);
        
        collisionParticles = GetComponent<ParticleSystem>();

        impactEffects = new FlameImpactEffect[4];

        for (int i = 0; i < impactEffects.Length; ++i)
        {
            impactEffects[i] = new FlameImpactEffect();
            impactEffects[i].ImpactEffectInstance = EventManager.RequestSpawnProjectile(ImpactEffectPrefab);
            // After being parented and then unparented, the instance sits at the scene root and
            // keeps its world position, so effects placed in the world do not follow the
            // flamethrower.
            impactEffects[i].ImpactEffectInstance.transform.SetParent(transform);
            impactEffects[i].ImpactEffectInstance.transform.SetParent(null);

            impactEffects[i].ImpactSound = impactEffects[i].ImpactEffectInstance.GetComponent<AudioSource>();
            impactEffects[i].ImpactParticles = impactEffects[i].ImpactEffectInstance.GetComponentsInChildren<ParticleSystem>();
        }

        currentImpactEffect = 0;

        // This is the number of seconds between emitted particles: a constant rate of 20 per
        // second gives 0.05. Update uses it as the damage window.
        emmissionRate = 1f / collisionParticles.emission.rate.constant;

        var safeCollisionEventSize = collisionParticles.GetSafeCollisionEventSize();

        if (collisionEvents.Count < safeCollisionEventSize)
        {
            collisionEvents = new List<ParticleCollisionEvent>(safeCollisionEventSize);
        }
    }

    void OnParticleCollision(GameObject go)
    {
        collisionParticles.GetCollisionEvents(go, collisionEvents);

        collisionHitLoc = collisionEvents[0].intersection;

        // Effects are reused round-robin in the order 0, 1, 2, 3, 0, so up to four impacts can
        // play at once before the oldest one is moved.
        impactEffects[currentImpactEffect].ImpactEffectInstance.transform.position = collisionHitLoc;
        impactEffects[currentImpactEffect].ImpactEffectInstance.transform.LookAt(transform);

        for (int p = 0; p < impactEffects[currentImpactEffect].ImpactParticles.Length; ++p)
        {
            impactEffects[currentImpactEffect].ImpactParticles[p].Play();
        }

        // The int overload of Random.Range excludes its upper bound, so the index stays inside the
        // array.
        impactEffects[currentImpactEffect].ImpactSound.clip = ImpactAudioClips[Random.Range(0, ImpactAudioClips.Length)];
        impactEffects[currentImpactEffect].ImpactSound.pitch = Random.Range(0.9f, 1.1f);
        impactEffects[currentImpactEffect].ImpactSound.Play();


        currentImpactEffect = (currentImpactEffect + 1 >= impactEffects.Length) ? 0 : currentImpactEffect + 1;

        // A hit on something without Health clears the target, which stops damage in Update until
        // a damageable object is hit again.
        collisionHealth = go.GetComponentInParent<Health>();

        if (collisionHealth != null)
        {
            damageStartTime = Time.time;
        }
    }

    void Update()
    {
        if (collisionHealth == null || Time.time - damageStartTime > emmissionRate)
        {
            return;
        }

        // damage is a per-second amount: at 60 frames a second, a value of 30 removes about 0.5
        // per frame.
        collisionHealth.Damage(damage * Time.deltaTime);
    }

    private class FlameImpactEffect
    {
        public GameObject ImpactEffectInstance;
        public ParticleSystem[] ImpactParticles;
        public AudioSource ImpactSound;
    }
}

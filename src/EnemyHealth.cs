/*
 * Handles an enemy ship's death. It marks the ship dead, runs the callback and reports the kill.
 * When DropPickup is set, it requests a pickup at the death position. It then stops movement,
 * tears down physics after 0.3 s, and plays damage, explosion and an 8-second dissolve.
 */
using UnityEngine;
using WelbeVel.Effects;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class EnemyHealth : DestroyFxHealth
{
    Collider[] shipColliders;

    public bool DropPickup = true;

    protected override void Death()
    {
        hasDied = true;

        OnDeathCallBack();

        EventManager.EnemyKilled(transform);

        if (DropPickup)
        EventManager.DropPickup(transform.position);

        GetComponent<CharacterShip>().enabled = false;

        TrackMovement track = GetComponent<TrackMovement>();
        if (track != null) { track.enabled = false; }

        DOVirtual.DelayedCall(0.3f, DisableAllPhysics);

        DamageTheModel();

        PlayExplosionParticle();
        PlayDeathShaderFx(8f);

        if (destroyed != null) { destroyed.Invoke(); }

    }
}

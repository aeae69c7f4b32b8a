/*
 * Handles the death of an allied ship. It marks the ship dead, runs the death callback and raises
 * the ally-killed event, then stops its steering and track movement. It tears down physics after
 * 0.3 s and plays the inherited damage, explosion and 8-second dissolve effects.
 */
using UnityEngine;
using WelbeVel.Effects;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class AllyHealth : DestroyFxHealth
{
    Collider[] shipColliders;

    protected override void Death()
    {
        hasDied = true;

        OnDeathCallBack();

        EventManager.AllyKilled(transform);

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

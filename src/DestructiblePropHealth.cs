/*
 * Prop health that swaps an alive model for a destroyed one on death, plays every child particle
 * system and reports an enemy kill. destroyFX is filled only in ResetHealth, so ResetHealth has to
 * run before Death. ResetHealth also restores the alive model and hides the destroyed one.
 */
using UnityEngine;
using WelbeVel.Effects;
using UnityEngine.SceneManagement;

public class DestructiblePropHealth : Health 
{
    public GameObject PropAlive;
    public GameObject PropDestroyed;
    ParticleSystem[] destroyFX;

    protected override void Death()
    {
        base.Death();
        if (PropAlive != null)
        {
            PropAlive.SetActive(false);
        }

        if (PropDestroyed != null)
        {
            PropDestroyed.SetActive(true);
        }

        for (int i = 0; i < destroyFX.Length; i++)
        {
            destroyFX[i].Play();
        }

        EventManager.EnemyKilled(transform);
    }

    protected override void Start()
    {
        base.Start();
    }

    public override void ResetHealth()
    {
        base.ResetHealth();
        if (PropAlive != null)
        {
            PropAlive.SetActive(true);
        }

        if (PropDestroyed != null)
        {
            PropDestroyed.SetActive(false);
        }
        destroyFX = GetComponentsInChildren<ParticleSystem>();
    }

}

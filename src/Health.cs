/*
 * Tracks a hit-point pool for a damageable object. Health starts at StartHealth and is lowered
 * toward 0 by TakeDamage or the IDamageable Damage entry. Reaching 0 plays DestroySound through
 * the AudioManager and raises OnDeath. OnHit fires on every damaging call while alive, the fatal
 * one included. Subclasses hook OnHealthChanged, which runs on non-fatal damage, recovery and
 * direct setting.
 */
using System;
using BehaviorDesigner.Runtime.Tactical;
using UnityEngine;
using WelbeVel;
using WelbeVel.Audio;
using IDamageable = BehaviorDesigner.Runtime.Tactical.IDamageable;

public class Health : MonoBehaviour, IDamageable
{
    public AudioClip DestroySound;
    public event Action OnDeath;
    public event Action OnHit;
    public float StartHealth = 100.0f;

    public Transform lastAttacker;

    [SerializeField]
    protected float currentHealth;

    public float CurrentHealth { get { return currentHealth; } }

    [Header("UI")]
    public float TargetHealthOffset = 5f;

    protected bool hasDied = false;

    protected virtual void Start()
    {
        ResetHealth();
    }

    public virtual void ResetHealth()
    {
        currentHealth = StartHealth;
        // ResetHealth raises no events, so listeners only learn of the refill through later
        // changes.
        hasDied = false;
    }

    public virtual void RecoverHealth(float amount)
    {
        // Clamped to 0..StartHealth. Clearing hasDied lets a dead object take damage and die
        // again, even when amount leaves it at 0.
        currentHealth = Mathf.Clamp(currentHealth + amount, 0, StartHealth);
        hasDied = false;
        OnHealthChanged();
    }

    public virtual void SetStartHealth(float amount)
    {
        StartHealth = amount;
        ResetHealth();
    }

    public virtual void SetHealth(float peek)
    {
        // Unlike RecoverHealth, this keeps hasDied, and setting 0 does not raise OnDeath.
        currentHealth = Mathf.Clamp(peek, 0, StartHealth);
        OnHealthChanged();
    }

    public virtual void TakeDamage(float amount)
    {
        // Once dead, further damage is ignored and OnHit stays silent until ResetHealth or
        // RecoverHealth.
        if (hasDied)
        {
            return;
        }
        // Example: 30 health taking 50 ends at 0 and dies; taking 10 ends at 20 and calls
        // OnHealthChanged.
        currentHealth = Mathf.Max(currentHealth - amount, 0);
        if (currentHealth == 0)
        {
            Death();
        }
        else
        {
            OnHealthChanged();
        }
        if (OnHit != null)
        {
            OnHit();
        }
    }

    public virtual bool IsAlive()
    {
        return currentHealth > 0;
    }

    protected virtual void OnHealthChanged()
    {

    }

    protected virtual void Death()
    {
        if (DestroySound != null)
        {
            // UnityEngine.Random is written in full because System is also imported.
            Singleton<AudioManager>.Instance.PlayOneShot(DestroySound, 1.0f, SoundType.FX, UnityEngine.Random.Range(0.5f, 1.4f));
        }
        hasDied = true;
        OnDeathCallBack();
    }

    public void Damage(float amount)
    {
        TakeDamage(amount);
    }

    protected void OnDeathCallBack()
    {
        if (OnDeath != null)
        {
            OnDeath();
        }
    }
}

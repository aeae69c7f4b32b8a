/*
 * Player health that answers the Repair special with a full heal, a shader effect and a sound. It
 * reports health as a fraction and lets the endless-mode revive check cancel death.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Audio;
using System.Collections.Generic;
using DG.Tweening;

public class PlayerHealth : DestroyFxHealth
{
	public AudioClip RepairSound;
	public bool PlayDeadShaderEffect = true;

	protected List<Tween> _repairTweans = new List<Tween>();

	protected override void OnEnable()
	{
		base.OnEnable();
		EventManager.OnSpecialUsed += EventManager_OnSpecialUsed;
	}

	void OnDisable()
	{
		EventManager.OnSpecialUsed -= EventManager_OnSpecialUsed;
	}

	private void EventManager_OnSpecialUsed(SpecialType special, int amount)
	{
		switch (special)
		{
			case SpecialType.Repair:
				PlayRecoverHealthFx();
				// Passes StartHealth as the amount to RecoverHealth.
				RecoverHealth(StartHealth);
				Singleton<AudioManager>.Instance.PlayOneShot(RepairSound, 0.7f, SoundType.FX);
				break;
		}
	}

	/// <summary>
	/// Earlier repair tweens are killed first, so a second repair restarts the effect. The values
	/// go on shared materials, so every renderer using them changes, and _time runs from 3 down to
	/// -100 over 9 seconds.
	/// </summary>
	protected void PlayRecoverHealthFx()
	{
		MeshRenderer[] mRenderers = GetComponentsInChildren<MeshRenderer>();

		// Clear all repair tweens
		foreach (Tween t in _repairTweans)
		{
			t.Kill();
		}
		_repairTweans.Clear();

		foreach (MeshRenderer mr in mRenderers)
		{
			if (mr != null && mr.material != null)
			{
				mr.sharedMaterial.SetColor("_Color", new Color(1f, 1f, 1f, 0.4f));
				mr.sharedMaterial.SetFloat("_time", 3f);

				_repairTweans.Add(mr.sharedMaterial.DOFloat(-100, "_time", 9f));
			}
		}
	}

	protected override void OnHealthChanged()
	{
		// Sends current health over start health, so 40 of 160 is sent as 0.25.
		EventManager.PlayerHealthChanged(this.currentHealth / this.StartHealth);
	}

	protected override void Death()
	{
		// When a revive is granted, none of the death handling below runs.
		if (EndlessManager.Instance != null && EndlessManager.Instance.CheckRevive())
		{
			return;
		}

		base.Death();
		EventManager.PlayerKilled();
		PlayDeath();
		if (destroyed != null)
		{
			destroyed.Invoke();
		}
	}

	public void PlayDeath()
	{
		if (PlayDeadShaderEffect)
		{
			DamageTheModel();
			PlayDeathShaderFx(20f, 0.5f);
		}
		DisableAllPhysics();
		PlayExplosionParticle();
	}
}

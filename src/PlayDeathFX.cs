/*
 * Keeps a set of fire particle systems hidden until the Health on the root object raises OnDeath,
 * then shows and plays them all. ResetFX hides and stops them again, and OnDestroy removes the
 * handler.
 */
using UnityEngine;

public class PlayDeathFX : MonoBehaviour 
{

	public ParticleSystem[] fire;


	void Start()
	{
		// Health is looked up on the hierarchy's root, not on this object, so the effects follow
		// the whole unit's death.
		Health health = transform.root.GetComponent<Health>();

		if(health != null)
		{
			health.OnDeath += PlayDeathFX_onDeath;
		}
		
		for(int i = 0; i < fire.Length; i++)
		{
			fire[i].gameObject.SetActive(false);
		}
	}

	void OnDestroy()
	{
		Health health = transform.root.GetComponent<Health>();

		if(health != null)
		{
			health.OnDeath -= PlayDeathFX_onDeath;
		}
	}

	public void ResetFX()
	{
		for(int i = 0; i < fire.Length; i++)
		{
			fire[i].gameObject.SetActive(false);
			fire[i].Stop();
		}
	}

	void PlayDeathFX_onDeath ()
	{
		for(int i = 0; i < fire.Length; i++)
		{
			fire[i].gameObject.SetActive(true);
			fire[i].Play();
		}
	}
}

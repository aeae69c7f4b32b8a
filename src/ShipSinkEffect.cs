/*
 * Plays a pooled sinking effect when the root's Health raises OnDeath. Start moves the effect
 * under the ParticlePool object and hides it. The death handler places it at this object and plays
 * its particle systems, and a coroutine stops them after effectDuration seconds.
 */
using UnityEngine;
using System.Collections;

public class ShipSinkEffect : MonoBehaviour {

    public Transform sinkEffectTransform;
    public float effectDuration = 20;

    ParticleSystem[] sinkEffect;
    private void OnDestroy()
    {
        Health health = transform.root.GetComponent<Health>();

        if (health != null)
        {
            health.OnDeath -= PlayDeathFX_onDeath;
        }
    }

    private void OnDisable()
    {
        StopCoroutine(SinkDuration());

        if (sinkEffect != null)
        {
            for (int i = 0; i < sinkEffect.Length; i++)
            {
                sinkEffect[i].Stop();
            }
        }
    }

    private void PlayDeathFX_onDeath()
    {
        sinkEffectTransform.gameObject.SetActive(true);

        PlaySinkEffect();
    }

    // Use this for initialization
    void Start()
    {
        transform.root.GetComponent<Health>().OnDeath += new System.Action(PlayDeathFX_onDeath);
        sinkEffect = sinkEffectTransform.GetComponentsInChildren<ParticleSystem>();
        // Once reparented, the effect no longer follows the ship. Start needs a Health on the root
        // and an object tagged ParticlePool to exist.
        sinkEffectTransform.SetParent(GameObject.FindGameObjectWithTag("ParticlePool").transform);
        sinkEffectTransform.gameObject.SetActive(false);
    }

    public void PlaySinkEffect()
    {
        sinkEffectTransform.position = transform.position;
        sinkEffectTransform.rotation = transform.rotation;

        for (int i = 0; i < sinkEffect.Length; i++)
        {
            sinkEffect[i].Play();
        }

        StartCoroutine(SinkDuration());
    }

    IEnumerator SinkDuration()
    {
        yield return new WaitForSeconds(effectDuration);

        for (int i = 0; i < sinkEffect.Length; i++)
        {
            sinkEffect[i].Stop();
        }
    }
}

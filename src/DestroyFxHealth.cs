/*
 * A health base class that provides death effects for subclasses to call from their own Death. It
 * offers a ground-aligned explosion, random tilts that make guns look wrecked, and physics
 * teardown. It also offers a dissolve driven on a per-instance copy of DestroyMaterial, which
 * destroys the game object when the tween completes. OnDestroy releases that material copy and the
 * spawned explosion object.
 */
using UnityEngine;
using WelbeVel.Effects;
using DG.Tweening;

public class DestroyFxHealth : Health
{
    public Material DestroyMaterial;
    protected Material _NewDestroyMaterial;

    public GameObject ExplosionParticlePrefab;
    public LayerMask ExplosionLayerMask;
    protected ParticleSystem explosionParticle;

    public AudioSource AudioSource;
    public UnityEngine.Events.UnityEvent destroyed;
    public bool RigidbodyOnDead=false;

    protected Tween _tween;

    protected virtual void OnEnable()
    {
        // Each child mesh renderer gets _Color set to white with zero alpha whenever the component
        // is enabled.
        MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer meshRenderer in meshRenderers)
        {
            if (meshRenderer != null && meshRenderer.material != null)
            {
                meshRenderer.sharedMaterial.SetColor("_Color", new Color(1, 1, 1, 0));
            }
        }
    }

    /// <summary>
    /// Runs a dissolve of the shader's _Dissolve value toward endValue over duration seconds. It
    /// also stops movement and plays the destroy sound.
    /// </summary>
    protected virtual void PlayDeathShaderFx(float duration, float endValue=1)
    {
        GetComponent<CharacterShip>().enabled = false;

        TrackMovement track = GetComponent<TrackMovement>();
        if (track != null) { track.enabled = false; }

        if (AudioSource != null)
        {
            AudioSource.PlayOneShot(DestroySound);
        }

        if (DestroyMaterial != null)
        {
            // A copy is made so that changing _Dissolve does not alter the DestroyMaterial asset.
            _NewDestroyMaterial = new Material(DestroyMaterial);
            SetDestroyedMaterial();
            _NewDestroyMaterial.SetTextureOffset("_MainTex",
                new Vector2(Random.Range(0, 1), Random.Range(0, 1)));

            // The 0.6 s delay comes before the tween, so PlayDeathShaderFx(8f) destroys the object
            // about 8.6 s after the call.
            _NewDestroyMaterial.DOFloat(endValue, "_Dissolve", duration).SetDelay(0.6f)
                .OnComplete(() => { Destroy(gameObject); });
        }
        else
        {
            // Without a DestroyMaterial the object is removed at once, with no dissolve.
            Destroy(gameObject);
        }
    }

    protected virtual void PlayExplosionParticle()
    {
        // The explosion is created without a parent; if the raycast misses, it stays at the world
        // origin.
        GameObject go = Instantiate(ExplosionParticlePrefab);
        go.transform.localPosition = Vector3.zero;

        explosionParticle = go.GetComponent<ParticleSystem>();

        if (explosionParticle != null)
        {
            RaycastHit hit;
            // The ray starts 5 units above the object and runs 20 down, so only ground within 15
            // units below is found.
            if (Physics.Raycast(transform.position + new Vector3(0, 5, 0), Vector3.down, out hit, 20, ExplosionLayerMask))
            {
                // The explosion sits 0.1 units off the hit surface along its normal and is turned
                // to align with that surface.
                go.transform.position = hit.point + (hit.normal * 0.1f);
                go.transform.rotation = Quaternion.LookRotation(hit.normal) * Quaternion.Euler(90, 0, 0);
            }

            explosionParticle.gameObject.SetActive(true);
            explosionParticle.Play();
        }
    }

    /// <summary>
    /// Subclasses schedule this 0.3 s after death. Rigidbodies become kinematic unless
    /// RigidbodyOnDead is set, and the NavMesh agent is disabled. Every child collider moves to the
    /// Enemy_NoPlayerCollision layer, and Fireables on this object stop.
    /// </summary>
    protected virtual void DisableAllPhysics()
    {
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb != null) { rb.isKinematic = !RigidbodyOnDead; }

        UnityEngine.AI.NavMeshAgent agent = GetComponentInChildren<UnityEngine.AI.NavMeshAgent>();
        if (agent != null) { agent.enabled = false; }

        Collider[] cols = GetComponentsInChildren<Collider>();
        int layer = LayerMask.NameToLayer("Enemy_NoPlayerCollision");
        if (cols != null) { foreach (Collider c in cols) { c.gameObject.layer = layer; } }

        Fireable[] fireables = GetComponents<Fireable>();
        foreach (Fireable fireable in fireables)
        {
            fireable.enabled = false;
        }


    }

    protected virtual void DamageTheModel()
    {
        Fireable[] fireables = GetComponents<Fireable>();
        if (fireables != null)
        {
            foreach (Fireable fireable in fireables)
            {
                fireable.enabled = false;
                foreach (Gun gun in fireable.Guns)
                {
                    if (gun != null)
                    {
                        gun.enabled = false;
                        // Integer Random.Range leaves out the max, so the roll runs from -13 to 12
                        // degrees.
                        gun.transform.localEulerAngles += new Vector3(0, 0, Random.Range(-13, 13));
                        // Sinks each gun by 0.1 to 0.4 units and shifts it up to 0.1 units
                        // sideways.
                        gun.transform.localPosition += new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, -0.4f), Random.Range(-0.1f, 0.1f));
                        foreach (GameObject barrel in gun.Barrels)
                        {
                            // Each barrel tilts 9 to 19 degrees on x, plus up to ±10 degrees on
                            // the other axes.
                            barrel.transform.localEulerAngles += new Vector3(Random.Range(9, 20), Random.Range(-10, 10), Random.Range(-10, 10));
                        }
                    }
                }
            }
        }
    }

    protected virtual void SetDestroyedMaterial()
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            // Renderers tagged FakeShadow are hidden instead of dissolving, so no shadow is left
            // under a vanishing model.
            if (renderer.tag != "FakeShadow")
            {
                renderer.sharedMaterial = _NewDestroyMaterial;
            }
            else
            {
                renderer.gameObject.SetActive(false);
            }
        }
    }

    protected virtual void OnDestroy()
    {
        if (_NewDestroyMaterial != null)
        {
            // DestroyImmediate is used whenever the player runs inside the editor, play mode
            // included.
            if (Application.isEditor)
            {
                DestroyImmediate(_NewDestroyMaterial);
            }
            else
            {
                Destroy(_NewDestroyMaterial);
            }
        }

        if (explosionParticle != null)
        {
            Destroy(explosionParticle.gameObject);
        }
    }

}

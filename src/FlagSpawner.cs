/*
 * Instantiates a flag prefab as a child at this transform's pose and then dresses it. Renderers
 * named Flag_Pole take the material of the first MeshRenderer under this object's parent, and the
 * spawned Flag gets DefaultFlag as its fallback texture. DisableFlagPhysics only reaches
 * Rigidbodies that exist under this object when it is called, so the flag's bodies are included
 * only after SpawnFlag.
 */
using UnityEngine;

public class FlagSpawner : MonoBehaviour
{
    public GameObject FlagPrefab;
    public Texture2D DefaultFlag;
    public Cloth flag { get; protected set; }

    public void SpawnFlag()
    {
        var flagInstance = Instantiate(FlagPrefab, transform);
        if(flagInstance != null)
        {
            flagInstance.transform.position = transform.position;
            flagInstance.transform.rotation = transform.rotation;
            // The search covers all of this object's children, including the new instance, and
            // keeps the first Cloth found.
            flag = GetComponentInChildren<Cloth>();

            MeshRenderer meshRenderer = transform.parent.GetComponentInChildren<MeshRenderer>();
            if(meshRenderer != null)
            {
                var skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
                foreach (var renderer in skinnedMeshRenderers)
                {
                    if(renderer.name == "Flag_Pole")
                    {
                        renderer.material = meshRenderer.material;
                    }
                }
            }

            Flag ship = flagInstance.GetComponentInChildren<Flag>();
            if (ship != null)
            {
                ship.Default = DefaultFlag;
            }
        }
    }

    public void DisableFlagPhysics()
    {
        Rigidbody[] rigidBodies = GetComponentsInChildren<Rigidbody>();
        foreach (var rigidbody in rigidBodies)
        {
            rigidbody.isKinematic = true;
        }
    }
}

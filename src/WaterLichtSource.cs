/*
 * Writes the light transform's forward direction to the water material's _WorldLightDir every
 * frame, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WaterLichtSource : MonoBehaviour
{
	public Transform LichtSource;
	public Material WaterMaterial;

	private void Update()
	{
		if (LichtSource != null && WaterMaterial != null)
		{
			WaterMaterial.SetVector("_WorldLightDir", LichtSource.rotation * Vector3.forward);
		}
	}
}

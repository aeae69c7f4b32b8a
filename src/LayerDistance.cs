/*
 * Gives this camera a cull distance of Range for one or two named layers; every other layer keeps
 * 0, which Unity treats as the camera's far plane.
 */
using UnityEngine;

public class LayerDistance : MonoBehaviour 
{
	public string Layer;
	public string Layer2;
	public float Range = 30;
	
	// Use this for initialization
	void Start () 
	{
		Camera camera = GetComponent<Camera>();
		float[] distances = new float[ 32 ];
		// Layer must name an existing layer for this index to be valid.
		distances[LayerMask.NameToLayer(Layer)] = Range;
		if (!string.IsNullOrEmpty(Layer2))
		{
			distances[LayerMask.NameToLayer(Layer2)] = Range;
		}
		camera.layerCullDistances = distances;
	}
}

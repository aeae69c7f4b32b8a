/*
 * Holds a ship model's camera, rotation and track settings, and on Start reports the model's size
 * to the root Ship.
 */
using UnityEngine;

public class ShipInfo : MonoBehaviour
{
    public Transform CameraPoint;

    public bool HasSpecialRotationPoint;
    public Transform ObjectRotationPoint;

    public Renderer MeshRenderer;
    public TrackEffectsData TrackEffects;

    public Renderer[] Tracks;
    public Renderer[] AdditionalTracks;

    public float TrackScrollSpeed = 5f;
    public float TrackRotationSpeed = 350f;

    private void Start()
    {
        var s = transform.root.GetComponent<Ship>();

        if(s != null)
            s.SetShipSize(Mathf.Max(MeshRenderer.bounds.extents.x, MeshRenderer.bounds.extents.y, MeshRenderer.bounds.extents.z));
    }

    [System.Serializable]
    public class TrackEffectsData
    {
        public float TrackWidth;
        public float TrackOffsetX;
        public float TrackOffsetZ;
    }
}

using UnityEngine;
using UnityEngine.EventSystems;

public class CameraTouchPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler 
{
	public float drag = 50;
	public bool Invert;
	public float multiplier = 10;
	public Vector2 force;
	protected Quaternion rotation;

    public ShopCamera ShopCamera;
    

	void Awake()
	{
		rotation = Quaternion.identity;
	}

    void OnEnable()
    {
        if (ShopCamera != null)
        {
            // Registers this panel with the shop camera on every enable.
            ShopCamera.TouchPanel = this;
        }
    }

	public void OnDrag(PointerEventData eventData)
	{
		// Drag adds to a force, scaled by frame time and multiplier, that GetRotation then spends.
		force += eventData.delta * Time.deltaTime * multiplier;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
	}

	public void OnPointerUp(PointerEventData eventData)
	{
	}
	
	/// <summary>
	/// Call this once per frame. Each call decays force by drag*deltaTime, e.g. at drag 50 and 60
	/// fps it loses about 83% per frame (all of it at 50 fps or below), and adds its x to the yaw.
	/// Only the y axis rotates.
	/// </summary>
	public Quaternion GetRotation()
	{
		force -= force * Mathf.Min(1f, drag * Time.deltaTime); 
		float y = Invert ? -force.x : force.x;
		rotation = Quaternion.Euler (0, y + rotation.eulerAngles.y, 0);
		return rotation;
	}
}

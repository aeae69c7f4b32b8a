/*
 * Turns drags on this panel into a decaying two-axis force that is sent to EventManager every
 * frame. It also raises OnTouch and OnRelease on pointer down and up.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using WelbeVel.UI;

public class TouchPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {

	private Vector2 force;
	private Vector2 forceBuffer;

	private Vector2 origin;
	private Vector2 dragbuffer;

	public float Drag = 0.98f;

	public float Multiplier = 1;

	public UnityEvent OnTouch;
	public UnityEvent OnRelease;

	private Transform target = null;
	void OnEnable(){
		EventManager.OnTargetLocked += EventManager_OnTargetLocked;
	}
	void OnDisable(){
		EventManager.OnTargetLocked -= EventManager_OnTargetLocked;
	}
	void EventManager_OnTargetLocked (Transform item)
	{
		if (item) {
			target = item;
		} else {
			target = null;
		}
	}

	public void OnDrag (PointerEventData eventData){
		// Drag deltas add up across events, so faster or longer swipes build a larger force.
		force += eventData.delta * Time.deltaTime * Multiplier;
	}

	public void OnPointerDown (PointerEventData eventData){
		origin = eventData.position;
		if (OnTouch != null) {
			OnTouch.Invoke ();
		}
	}
	public void OnPointerUp (PointerEventData eventData){
		if (OnRelease != null) {
			OnRelease.Invoke ();
		}
	}

	void Update(){
		// The force decays geometrically each frame: with Drag at 0.98, about 30% remains after 60
		// frames.
		force *= Drag;
		
		EventManager.UpdateXAcceleration(force.x);
		EventManager.UpdateYAcceleration (force.y);
	}
}

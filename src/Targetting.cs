/*
 * Picks the aimed-at target and keeps the lock and health tracker on it. FixedUpdate casts a ray
 * through Center's screen position up to lockonRange on TargetLayer, takes the hit's root as
 * curTarget, tints the crosshair and locks onto living non-ally targets. Update places the tracker
 * over curTarget and calls ResetTarget once the target dies, leaves range or drifts too far from
 * its last tracked screen point. While enabled, requests for the crosshair position or the current
 * target are answered through their callbacks.
 */
using UnityEngine;

using UnityEngine.UI;

public class Targetting : MonoBehaviour
{
	public LayerMask TargetLayer;
	public LayerMask BlockingLayer;
	public RectTransform AimCrosshair;
	private Vector3 PreviousAimCrosshairPos;
	public RectTransform Center;
	public RectTransform TargetHealth;
	public Image HealthBar;
    public Text Name;

	private Transform curTarget;
    Health curHealth;
	private Camera mainCam;
    float distance;
    Image aim;
    float targetSize;
    bool locked = false;
    Transform lookatTarget;
    float targetHealthOffset = 5;
    float lockonRange = 150;
    float stickyTargetAmount = 500;

	private void OnEnable()
	{
		EventManager.OnRequestTargettingLocation += EventManager_OnRequestTargettingLocation;
		EventManager.OnRequestTarget += EventManager_OnRequestTarget;
		TargetHealth.gameObject.SetActive(false);
		PreviousAimCrosshairPos = AimCrosshair.transform.position;
	}

	private void OnDisable()
	{
		EventManager.OnRequestTargettingLocation -= EventManager_OnRequestTargettingLocation;
		EventManager.OnRequestTarget -= EventManager_OnRequestTarget;
	}


	void Start ()
	{
		mainCam = Camera.main;
        aim = AimCrosshair.GetComponent<Image>();

        int dif = WelbeVel.Singleton<LoadInScenes>.Instance.Difficulty;

        // Higher difficulty means less stickiness and a shorter reach: difficulty 0 gives 500 and
        // 200, 1 gives 300 and 150, and 2 gives 100 and 100.
        stickyTargetAmount = 500 - 200 * dif;
        lockonRange = 200 - 50 * dif;
    }

	void EventManager_OnRequestTargettingLocation(System.Action<Vector2> callback)
	{
		callback((Vector2)AimCrosshair.transform.position);
	}

	void EventManager_OnRequestTarget(System.Action<Transform> callback)
	{
		callback(curTarget);
	}
	
	void FixedUpdate()
	{
        RaycastHit hit;

        Ray ray = mainCam.ScreenPointToRay(Center.transform.position);

        // 1 << layer is the hit object's mask bit, e.g. layer 9 gives 512; the hit counts only
        // when that bit is not in BlockingLayer.
        if (Physics.Raycast(ray, out hit, this.lockonRange, TargetLayer) && (BlockingLayer.value & (1 << hit.transform.gameObject.layer)) == 0)
        {
            curTarget = hit.collider.transform.root;

            CharacterShip ship = curTarget.GetComponent<CharacterShip>();

            if (ship != null)
            {
                targetSize = ship.ShipSize;

                if (ship.Data != null)
                {
                    Name.gameObject.SetActive(true);
                    Name.text = ship.Data.UIFriendlyName;
                }
                else
                {
                    Name.gameObject.SetActive(false);
                }
            }

            // A zero size falls back to 25 so the sticky threshold in Update isn't zero.
            if (targetSize == 0)
                targetSize = 25f;

            curHealth = curTarget.GetComponent<Health>();
			TargetHealth.gameObject.SetActive(true);
            
			if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Ally"))
			{
				aim.color = Color.green;
				HealthBar.color = Color.green;
			}
            else
            {
				Health h = curHealth;

                if(h == null)
                {
                    // Health may sit on a parent rather than on the root, so the parent chain is
                    // searched as a fallback, and kept for Update's tracker.
                    h = curHealth = hit.collider.gameObject.GetComponentInParent<Health>();
                }
                    
                if(h != null)
                {
	                if (h.IsAlive())
	                {
	                    aim.color = Color.red;
	                    HealthBar.color = Color.red;

	                    // Locks only once; locked stays set until ResetTarget clears it, so later
	                    // hits don't re-lock.
	                    if (!locked)
	                    {
	                        LockAim(h.transform);
	                    }
	                }
	                else
	                {
	                    aim.color = Color.white;
	                }
                }
                else
                {
                    aim.color = Color.red;
                    HealthBar.color = Color.red;
                }
			}
            
			// Raised on every step with a hit, not only when the target changes.
			EventManager.TargetChanged(curTarget);
            distance = hit.distance;

            Debug.DrawLine(ray.origin, hit.point, Color.green);
        }
        else
        {
            Debug.DrawRay(ray.origin, ray.direction * 10000, Color.red);
            // A miss keeps the current target; Update decides when to drop it.
            if (curTarget == null)
            {
                aim.color = Color.white;
            }
        }
		
	}

    private void LockAim(Transform target)
    {
        lookatTarget = target;
        this.locked = true;

        EventManager.TargetLocked(lookatTarget);
    }

	void ResetTarget()
	{
		curTarget = null;
		curHealth = null;

		TargetHealth.gameObject.SetActive(false);
		// Recenters the crosshair and syncs the drift reference, then announces a null target and
		// a null lock so listeners clear.
		AimCrosshair.position = Center.position;
		PreviousAimCrosshairPos = AimCrosshair.position;

		EventManager.TargetChanged(curTarget);

		locked = false;
		lookatTarget = null;
		EventManager.TargetLocked(null);
	}

	void Update ()
	{
		if (curTarget != null && curHealth != null)
		{
            // Scales screen offsets by hit distance: 150 units gives 1, 75 gives 2 and 300 gives
            // 0.5.
            float relativeDistance = 1.0f / distance * 150;

			// The squared drift is divided by relativeDistance and compared with
			// stickyTargetAmount times targetSize. For example, size 25 and sticky 500 allow
			// 12500; at relativeDistance 2 the squared offset must exceed 25000, about 158 pixels.
			// The range test compares squared distances, 40000 for a range of 200.
			if (!curHealth.IsAlive() || (PreviousAimCrosshairPos - Center.position).sqrMagnitude/relativeDistance > stickyTargetAmount * this.targetSize || (curTarget.position - this.mainCam.transform.position).sqrMagnitude > this.lockonRange * this.lockonRange)
			{
				ResetTarget();
				return;
			}
			
			//find out where to place the tracker
			if(mainCam != null)
			{
				//turn the location into screenspaceish coordinates
				Vector3 worldToScreen = mainCam.WorldToScreenPoint(curTarget.position);
				//set the tracker
				TargetHealth.position = new Vector3(worldToScreen.x, worldToScreen.y + curHealth.TargetHealthOffset + relativeDistance * 10, 0);
                HealthBar.fillAmount = curHealth.CurrentHealth / curHealth.StartHealth;

				// Stores the target's screen point, raised more for closer targets, as the
				// reference for the next drift test.
				PreviousAimCrosshairPos = new Vector3(worldToScreen.x, worldToScreen.y + relativeDistance * 5, 0);
			}
		}
		else if(curTarget != null || curHealth != null || TargetHealth.gameObject.activeInHierarchy)
		{
			// Clears leftovers when only one of target and health survives, such as a root with no
			// Health, or when the tracker is still showing.
			ResetTarget();
		}
	}
}

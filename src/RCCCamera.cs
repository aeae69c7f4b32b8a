/*
 * Third-person follow camera for a player body. In each LateUpdate it sits at the body's height
 * plus an offset and turns toward an outside yaw, with damping that depends on speed. It then
 * backs off behind the body, moving closer when a raycast hits the configured layers. ForceSnap
 * places it instantly behind the body's heading. A lock-on variant aims the yaw at a target
 * received through the target-lock event.
 */
using UnityEngine;

public class RCCCamera : MonoBehaviour {

	[Header("Camera Properties")]
	public LayerMask LayerMask;

	public Transform playerCar;
	public Rigidbody playerRigid;

	public float distance = 6f;								// Distance between camera and player.
	public float height = 2f;								// Height of camera.
	public float heightOffset = .75f;						// Height offset of camera.
	public float heightDamping = 2f;						// Moving damping of camera. As lower as smoother.
	public float rotationDamping = 3f;						// Rotating damping of camera. As lower as smoother.
	public bool useSmoothRotation = true;					// Use smooth rotatation of camera.

	public float minimumFOV = 50f;
	public float maximumFOV = 70f;

	public float HitDistanceDamp = 1f;

	public float maximumTilt = 15f;
	public Vector3 RotationOffset;
	public Vector3 CurrentMovementRotation;

    /// <summary>
    /// Yaw in degrees that the camera turns toward each frame; nothing in this class writes it.
    /// </summary>
    public float yaw;

    Camera cam;

	float tiltAngle = 0f;

	protected float currentHitDistance;					// Used for collision detection of camera. Current distance between camera and player.
    Transform target;
    protected float lastYaw;

    // EventManageer OnEnable
    protected virtual void OnEnable()
    {
        EventManager.OnTargetLocked += EventManager_OnTargetLock;
    }

    // EventManager OnDisable
    protected virtual void OnDisable()
    {
        EventManager.OnTargetLocked -= EventManager_OnTargetLock;
    }

    // Use this for initialization
    protected virtual void Start () {
		// With no Rigidbody assigned yet, snaps into place and fetches the Rigidbody from the
		// body.
		if(!playerRigid){
			Init ();
		}

		currentHitDistance = distance;
	}
	
	void Init(){
		if(!playerCar)
			return;

		ForceSnap();
	}

    void EventManager_OnTargetLock(Transform item)
    {

        // Stores the root of the locked object's hierarchy; null clears the lock.
        if (item)
            target = item.root;
        else
            target = null;

    }
	
	// Update is called once per frame
	protected virtual void Update () {
		if(!playerCar)
			return;

		// Eases toward the body's sideways speed, negated and clamped to ±35, by a factor of 2 ×
		// deltaTime each frame.
		tiltAngle = Mathf.Lerp(tiltAngle, Mathf.Clamp(-playerCar.InverseTransformDirection(playerRigid.velocity).x, -35f, 35f), Time.deltaTime * 2f);

		if(!cam)
			cam = GetComponent<Camera>();
		if(!cam)
			cam = GetComponentInChildren<Camera>();
	}

    public void ForceSnap()
    {
		if(!playerCar)
			return;

		if(!playerRigid && playerRigid != playerCar.GetComponent<Rigidbody>()){
			playerRigid = playerCar.GetComponent<Rigidbody>();
		}

        // Example: a body at the origin facing yaw 0, with distance 6, height 2 and offset 0.75,
        // puts the camera at (0, 2, -6) looking at (0, 0.75, 0).
        var euler = Quaternion.Euler(0, playerCar.eulerAngles.y, 0);
        transform.position = playerCar.position;
        transform.position -= euler * Vector3.forward * distance;
		float wantedHeight = (playerCar.position.y + height);
		transform.position = new Vector3(transform.position.x, wantedHeight, transform.position.z);
        transform.LookAt(new Vector3(playerCar.position.x, playerCar.position.y + heightOffset, playerCar.position.z));
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0);
    }
    /// <summary>
    /// Runs after all Update calls, so the camera follows the body's position for this frame.
    /// </summary>
    void LateUpdate()
    {
		DoLogic ();
    }
	
	protected virtual void DoLogic () {
		if(!playerCar || !playerRigid)
			return;

        float wantedYaw = yaw;

        float wantedHeight = (playerCar.position.y + height);
        float currentYaw = transform.eulerAngles.y;
        float currentHeight = transform.position.y;
		// Damping grows with speed: t = speed × 3 / 40, clamped by Lerp. A speed of 6.67 gives
		// 1.5, and 13.33 or more gives the full 3.
		if(useSmoothRotation)
			rotationDamping = Mathf.Lerp(0f , 3f, (playerRigid.velocity.magnitude * 3f) /40f);
        currentYaw = Mathf.LerpAngle(currentYaw, wantedYaw, rotationDamping * Time.deltaTime);
        currentHeight = wantedHeight;
		Quaternion newRotation = Quaternion.Euler(0, currentYaw, 0);
		
		transform.position = playerCar.position;
		// The rotation includes both offsets, but the back-off below uses only the yaw, so the
		// back-off stays horizontal.
		transform.rotation =  newRotation * Quaternion.Euler (RotationOffset) * Quaternion.Euler(CurrentMovementRotation);
        transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);

        // This reduces to the backward direction of the yaw rotation.
        Vector3 direction = Vector3.Normalize(transform.position - (transform.position + newRotation * Vector3.forward * distance));
        RaycastHit hit;
        // A hit at 4 with distance 6 pulls the camera in to 3. With no hit, it eases back toward
        // full distance at a rate of HitDistanceDamp per second.
        if (Physics.Raycast(transform.position, direction, out hit, distance, LayerMask))
            currentHitDistance = hit.distance - 1f;
        else
            currentHitDistance = Mathf.Lerp(currentHitDistance, distance, HitDistanceDamp * Time.deltaTime);

		transform.position -= newRotation * Vector3.forward * currentHitDistance;

	}

	
	protected virtual void DoLockLogic() {
		if(!playerCar || !target || !playerRigid)
			return;

		Vector3 delta = target.position - transform.position;
		Quaternion newRot = Quaternion.LookRotation(delta);
		
		// The bearing to the target is shifted by how far yaw has moved from lastYaw.
		float wantedYaw = newRot.eulerAngles.y - (lastYaw - yaw);
		
		float wantedHeight = (playerCar.position.y + height);
        float currentYaw = transform.eulerAngles.y;
        float currentHeight = transform.position.y;
		if(useSmoothRotation)
			rotationDamping = Mathf.Lerp(0f , 3f, (playerRigid.velocity.magnitude * 3f) /40f);
        currentYaw = Mathf.LerpAngle(currentYaw, wantedYaw, rotationDamping * Time.deltaTime);
        currentHeight = wantedHeight;
		Quaternion newRotation = Quaternion.Euler(0, currentYaw, 0);
		
		transform.position = playerCar.position;
		transform.rotation =  newRotation * Quaternion.Euler (RotationOffset) * Quaternion.Euler(CurrentMovementRotation);
        transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);
		
		Vector3 direction = Vector3.Normalize(transform.position - (transform.position + newRotation * Vector3.forward * distance));
		RaycastHit hit;
		if (Physics.Raycast(transform.position, direction, out hit, distance, LayerMask))
			currentHitDistance = hit.distance - 1f;
		else
			currentHitDistance = Mathf.Lerp(currentHitDistance, distance, HitDistanceDamp * Time.deltaTime);
		
		transform.position -= newRotation * Vector3.forward * currentHitDistance;			
	}
}

/*
 * Drives an EVP VehicleController toward a NavMeshAgent's desired velocity. Each frame the
 * direction of that velocity, taken against the tank's right and forward axes, sets the steer,
 * brake and throttle inputs. Front and back collision triggers flip the throttle and steering
 * signs so the tank can back out when it is stuck. A front contact starts reversing, and when that
 * contact ends a DOTween delay restores forward driving. A back contact restores forward driving
 * at once, and any pending delay is killed.
 */
using UnityEngine;
using EVP;
using DG.Tweening;
using UnityEngine.AI;

public class EnemyTankAI : Enemy{

    [Header("Input debug")]
    public bool showDebug;

    public bool ReverseThrottle;

    public bool ReverseSteering;

    [Header("Collision")]
    public LayerMask Layer;


    public BoxCollisionEvents FrontCollision;

    public BoxCollisionEvents BackCollision;

    /// <summary>
    /// True while the tank is reversing after a front contact; only StartDrivingBack and
    /// ResetDrivingBack set it.
    /// </summary>
    public bool Drivebackwards { get; protected set; }

    [Space]
    public NavMeshAgent Navigator;
    public VehicleController VehicleController;

    /// <summary>
    /// Pending delayed call that ends reversing; it is kept so that a new contact or a back contact
    /// can kill it.
    /// </summary>
    protected Tween _drivingBackDelay;
	[Header("Sharp Turn Brake")]
    public bool CanBrakeSharpTurns = true;

	public float SharpTurnBrake = 15;

    [Header("Drive backwards if stuck")]
    public bool DriveBackwardsIfStuck = true;

    public float DriveBackwardsTime = 1;

    /// <summary>
    /// Fills in any unassigned references from the same GameObject before OnEnable subscribes to
    /// the collision events.
    /// </summary>
    void Awake()
    {
        if(VehicleController == null)
        {
            VehicleController = GetComponent<VehicleController>();
        }

        if(Navigator == null)
        {
            Navigator = GetComponent<NavMeshAgent>();
        }
    }

	protected override void OnEnable()
	{
		base.OnEnable ();

		FrontCollision.OnCollision.AddListener (OnCollisionFront);

		BackCollision.OnCollision.AddListener (OnCollisionBack);
	}

	protected override void OnDisable()
	{
		base.OnDisable ();

		FrontCollision.OnCollision.RemoveListener (OnCollisionFront);

		BackCollision.OnCollision.RemoveListener (OnCollisionBack);

		// Disabling leaves the vehicle with zero throttle and full brake.
		ResetTank ();
	}

    void OnDestroy()
    {
        // Stop is only called while the agent is placed on a NavMesh.
        if(Navigator.isOnNavMesh)
        {
            Navigator.Stop();
        }
    }

    protected override void Update()
    {
		base.Update ();

		Navigation ();

        Navigator.transform.localPosition = Vector3.zero; 
    }

	protected override void Navigation()
	{
        if (showDebug)
        {
            Vector3 origin = new Vector3(transform.position.x, transform.position.y + 2, transform.position.z);

            Debug.DrawRay(origin, Vector3.Normalize(Navigator.desiredVelocity) * 2);
        }

        // Below 0.2, the agent is treated as having arrived: the brake goes to full and the
        // throttle to zero.
        float distance = Math3D.DistanceXZ(Navigator.desiredVelocity);

        // rotation * -Vector3.left is the tank's right axis, so the steer value runs from -1
        // (target to the left) through 0 (target straight ahead or behind) to 1 (target to the
        // right).
        steerInput = Vector3.Dot(Vector3.Normalize(Navigator.desiredVelocity), transform.rotation * -Vector3.left);

        steerInput *= ReverseSteering ? -1 : 1;

        VehicleController.steerInput = steerInput;

        brakeInput = distance < 0.2f ? 1 : 0;

        VehicleController.brakeInput = brakeInput;
        
        // A negative dot means the desired direction points behind the tank.
        float dot = Vector3.Dot(Vector3.Normalize(Navigator.desiredVelocity), transform.rotation * Vector3.forward);

        float desriredThrottleInput = distance < 0.2f ? 0 : 1;

        if (dot < 0 && CanBrakeSharpTurns)
        {
			// Above SharpTurnBrake speed (default 15) the throttle is cut; below it, Lerp(1, 0.5,
			// |dot|) gives 0.75 for dot -0.5 and 0.5 for a target directly behind.
			if (VehicleController.speed > SharpTurnBrake)
				desriredThrottleInput = 0;
			else
				desriredThrottleInput = Mathf.Lerp(1, 0.5f, Mathf.Abs(dot));
        }

        throttleInput = desriredThrottleInput;

        // While reversing, the throttle sign flips, and steering is flipped above to match, so the
        // tank backs away along the same path.
        throttleInput *= ReverseThrottle ? -1 : 1;

        VehicleController.throttleInput = throttleInput;

    }


    protected void OnCollisionFront(Collider collision, bool OnCollision)
    {
        if (!DriveBackwardsIfStuck)
            return;


        // OR-ing the collider's layer bit into the mask leaves the mask unchanged only when that
        // bit is already set, so the layers listed in Layer are ignored. For example, a mask of 4
        // and layer 2 gives 4 | 4 == 4, and the contact is skipped.
        if (Layer.value == (Layer.value | 1<<collision.gameObject.layer))
            return;

        if (collision.isTrigger)
            return;

        // A true flag means a contact has started; a false flag means it has ended, which
        // schedules ResetDrivingBack after DriveBackwardsTime seconds, regardless of time scale.
        if(OnCollision)
        {
            StartDrivingBack();
        }
        else
        {
            _drivingBackDelay = DOVirtual.DelayedCall(DriveBackwardsTime, ResetDrivingBack, true);
        }
    }

    protected void OnCollisionBack(Collider collision, bool OnCollision)
    {
        if (!DriveBackwardsIfStuck)
            return;

        if (Layer.value == (Layer.value | 1<<collision.gameObject.layer))
            return;

        // A back contact ends reversing at once; an ending back contact does nothing.
        if (OnCollision)
        {
            ResetDrivingBack();
        }
    }

    protected void StartDrivingBack()
    {
        ReverseThrottle = true;
        ReverseSteering = true;
        Drivebackwards = true;

        // A new contact cancels the delayed reset left by the previous one.
        if( _drivingBackDelay != null)
            _drivingBackDelay.Kill();
    }

    protected void ResetDrivingBack()
    {
        ReverseThrottle = false;
        ReverseSteering = false;
        Drivebackwards = false;

        // Killing the delay here means a back contact before the delay runs out leaves nothing
        // scheduled.
        if( _drivingBackDelay != null)
            _drivingBackDelay.Kill();
    }

    public void SetNavAgentPriority(int prio)
    {
        Navigator.avoidancePriority = prio;
    }

	public void ResetTank()
	{
		VehicleController.throttleInput = 0;

        VehicleController.brakeInput = 1;
	}
}

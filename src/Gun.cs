/*
 * Aims and fires one turret. Update eases the gun's world yaw toward desiredY and each barrel's
 * local pitch toward desiredX. The two Rotate overloads, LockOnTarget and the camera-pitch and
 * target-lock events set those goals. The yaw Rotate also keeps aim inside the arc from
 * SetRotationLimit and sets canAttackAngle, which CanAttack combines with a fire-rate timer. Only
 * guns under the player's root keep the camera and lock events. Fire shows muzzle flashes for a
 * second and kicks recoil objects with tweens.
 */
using UnityEngine;
using DG.Tweening;
using WelbeVel.BoundsBox;
using WelbeVel;

public class Gun : MonoBehaviour
{
    public Transform[] GunSpawnPoint;
    public Transform[] SpecialGunSpawnPoint;

    public GameObject[] Barrels;

    public Transform[] FirePositions;
    public ParticleSystem[] MuzzleFlashes;
    public bool DoDebug;
    public bool LockRotation = false;
    /// <summary>
    /// Absolute local yaw bounds in 0..360 built by SetRotationLimit; the start exceeds the end
    /// when the arc wraps past 0.
    /// </summary>
    Vector2 RotationLimit;

    /// <summary>
    /// desiredY is a world yaw goal and desiredX a local barrel pitch goal; startY is the local yaw
    /// at which limits were last set or a lock was released.
    /// </summary>
    float startY, desiredY, desiredX;
    /// <summary>
    /// DoPitch maps its 0..1 input onto this range; while it is left at zero, camera pitch events
    /// change nothing.
    /// </summary>
    public Vector2 PitchLimit = Vector2.zero;
    /// <summary>
    /// Clamp, in degrees, for the elevation the quaternion Rotate computes.
    /// </summary>
    public float MaxYaw = 11f, MinYaw = -40f;
    Transform _parent;
    /// <summary>
    /// Falls back to the hierarchy root when nothing is assigned; Start compares it with the
    /// player, and the yaw Rotate measures angles relative to it.
    /// </summary>
    public Transform Parent
    {
        get
        {
            if (_parent == null)
            {
                _parent = transform.root;
            }
            return _parent;
        }
        set
        {
            _parent = value;
        }
    }

    // Counts as a player gun until Start finds otherwise.
    bool isPlayer = true, _canPitch, _canLock;

    public bool CanPitch { get { return _canPitch; }set { _canPitch = value; } }
    public bool CanLock { get { return _canLock; } set { _canLock = value; } }
    /// <summary>
    /// Turns on the arc check in the yaw Rotate; without it any yaw is accepted and the angle never
    /// blocks attacks.
    /// </summary>
    public bool HasRotationLimit = false;

    [Header("Recoil")]
    public GameObject[] RecoilObjects;
    /// <summary>
    /// Local z the recoil objects are tweened to on each shot, before easing back to 0.
    /// </summary>
    public float KickAmount;
    Tween recoilTween;

    /// <summary>
    /// While set, DoPitch ignores pitch input and LookAtTarget turns toward it.
    /// </summary>
    Transform lockedTarget;
    float oldDistance;

    public float RotateSpeedY = 300f, RotateSpeedX = 20f;
    /// <summary>
    /// True when the allowed arc wraps past 0/360; it picks the branch the yaw Rotate takes.
    /// </summary>
    bool inverted = true;

    /// <summary>
    /// Cleared while a target is locked; both Rotate overloads then call LookAtTarget instead of
    /// setting goals.
    /// </summary>
    public bool canRotate = true;

    void OnEnable()
    {
        // A gun that Start found not to be the player's stays off these events when enabled again.
        if (isPlayer)
        {
            EventManager.OnCameraPitchChanged += EventManager_OnCameraPitchChanged;
            EventManager.OnTargetChanged += EventManager_OnTargetChanged;
            if (CanLock)
            {
                EventManager.OnTargetLocked += EventManager_OnTargetLocked;
            }
        }
        // Runs on every enable, so a CanPitch value set from outside is overwritten here; guns
        // without barrels never pitch.
        if (Barrels.Length == 0)
        {
            CanPitch = false;
        }
        else
        {
            CanPitch = true;
        }
    }
    void OnDisable()
    {
        // Only player guns (and guns not started yet) unsubscribe here; non-player guns already
        // dropped these events in Start.
        if (isPlayer)
        {
            EventManager.OnCameraPitchChanged -= EventManager_OnCameraPitchChanged;
            EventManager.OnTargetChanged -= EventManager_OnTargetChanged;
            if (CanLock)
            {
                EventManager.OnTargetLocked -= EventManager_OnTargetLocked;
            }
        }
    }

    void Start()
    {
        // Starts from the current facing, so Update doesn't swing the gun on its first frame.
        desiredY = transform.eulerAngles.y;

        Transform player = EventManager.RequestPlayer();
        // With no player found, the gun keeps counting as the player's and keeps its
        // subscriptions.
        if (player != null && Parent != player)
        {
            isPlayer = false;
            // OnEnable ran before Start and subscribed while isPlayer was still true, so those
            // handlers come off here; removing the lock handler has no effect if CanLock never
            // added it.
            EventManager.OnCameraPitchChanged -= EventManager_OnCameraPitchChanged;
            EventManager.OnTargetChanged -= EventManager_OnTargetChanged;
            EventManager.OnTargetLocked -= EventManager_OnTargetLocked;
        }
        else
        {
            isPlayer = true;
        }
    }

    void EventManager_OnTargetChanged(Transform target)
    {

    }

    void EventManager_OnTargetLocked(Transform target)
    {
        // Locking stops free rotation. Releasing (null) re-seeds all goals from the current pose
        // and re-allows the angle, so the gun neither snaps back nor stays blocked.
        canRotate = target == null ? true : false;
        lockedTarget = target;

        if (target == null)
        {
            desiredY = transform.eulerAngles.y;
            desiredX = transform.localEulerAngles.x;
            startY = transform.localEulerAngles.y;
            canAttackAngle = true;
        }
    }

    void EventManager_OnCameraPitchChanged(float pitch)
    {
        if (CanPitch && PitchLimit != Vector2.zero)
        {
            // Maps camera pitch to DoPitch's input: pitch 0 gives 0.5 (level), 7.5 gives 0, and
            // -7.5 gives 1. Larger values are clamped by Mathf.Lerp.
            DoPitch(-(pitch) / 15f + 0.5f);
        }
    }

    // .5f = pitch straight
    // 0f = pitch up
    // 1 = pitch down
    public void DoPitch(float pitch)
    {
        // Unity's object truthiness means a destroyed lock target also counts as none.
        if (!lockedTarget && Barrels != null)
        {
            // Example: PitchLimit (-10, 20) with input 0.5 gives 5 degrees.
            float desiredPitch = Mathf.Lerp(PitchLimit.x, PitchLimit.y, pitch);
            foreach (var barrel in Barrels)
            {
                if (barrel == null)
                    continue;
                barrel.transform.localEulerAngles = new Vector3(desiredPitch,
                    barrel.transform.localEulerAngles.y,
                    barrel.transform.localEulerAngles.z);
            }
        }
    }

    void Update()
    {
        if (LockRotation)
        {
            // A locked gun keeps its pose; neither goal is applied.
            return;
        }
        var angle = 0f;
        var xAngle = 0f;
        foreach (var barrel in Barrels)
        {
            if (barrel == null)
                continue;
            // When the aim falls outside the arc, barrels ease back to level (0) instead of toward
            // desiredX.
            if (canAttackAngle)
            {
                if (CanPitch)
                {
                    // MoveTowardsAngle takes the short way round 0/360, at most RotateSpeedX
                    // degrees per second.
                    xAngle = Mathf.MoveTowardsAngle(barrel.transform.localEulerAngles.x, desiredX, RotateSpeedX * Time.deltaTime);
                }
            }
            else
            {
                if (CanPitch)
                {
                    xAngle = Mathf.MoveTowardsAngle(barrel.transform.localEulerAngles.x, 0, RotateSpeedX * Time.deltaTime);
                }
            }
            if (CanPitch)
            {
                barrel.transform.localEulerAngles = new Vector3(xAngle,
                    barrel.transform.localEulerAngles.y,
                    barrel.transform.localEulerAngles.z);
            }
        }
        if (canAttackAngle)
        {
            angle = Mathf.MoveTowardsAngle(transform.eulerAngles.y, desiredY, RotateSpeedY * Time.deltaTime);
        }
        else
        {
            // Out-of-arc yaw turns at a fixed 150 degrees per second instead of RotateSpeedY.
            angle = Mathf.MoveTowardsAngle(transform.eulerAngles.y, desiredY, 150f * Time.deltaTime);
        }
        // Only yaw is driven; pitch and roll come from transform.parent, so the gun stays level
        // with its mount and needs a parent.
        transform.eulerAngles = new Vector3(transform.parent.eulerAngles.x, angle, transform.parent.eulerAngles.z);
    }

    /// <summary>
    /// Checks to see if the gun is available to fire. Then sets the lastAttackTime to the current time
    /// </summary>
    /// <param name="fireRate">Fire rate of the gun</param>
    /// <returns></returns>
    public bool CanAttack(float fireRate)
    {
        // Both conditions must hold. Example: with the last shot at 3.0 and fireRate 0.5, a check
        // at 3.4 is refused and one at 3.6 is allowed.
        bool answer = canAttackAngle && lastAttackTime + fireRate < Time.time;
        
        if (DoDebug)
        {
            Debug.Log("Can attack angle is: " + canAttackAngle);
            Debug.Log("fire time is: " + (lastAttackTime + fireRate < Time.time));
        }
        if (answer)
        {
            // Only an approved check uses up the cooldown, so polling while refused doesn't delay
            // the next shot.
            lastAttackTime = Time.time;
        }
        return answer;
    }

    /// <summary>
    /// Negative infinity lets the first check always pass the timer.
    /// </summary>
    float lastAttackTime = Mathf.NegativeInfinity;
    bool canAttackAngle = true;

    /// <summary>
    /// Sets allowable range for the turret to turn to
    /// </summary>
    /// <param name="limit"></param>
    public void SetRotationLimit(Vector2 limit)
    {
        // Limits are offsets from the local yaw at the moment of this call.
        startY = transform.localEulerAngles.y;
        // Example: a limit of (-40, 40) at startY 0 gives (320, 40), which is inverted because the
        // arc crosses 0/360. At startY 90 the same limit gives (50, 130), and at startY 20 it gives
        // (340, 60): both ends are kept within 0..360.
        float xLimit = (startY > -0.01f && startY < 0.01f) ? 360 + limit.x : Mathf.Repeat(startY + limit.x, 360);
        RotationLimit = new Vector2(xLimit, Mathf.Repeat(startY + limit.y, 360));

        // Example: (320, 40) is inverted; (50, 130) is not.
        inverted = RotationLimit.x > RotationLimit.y;

        if (DoDebug)
        {
            Debug.Log("Set Rotation limit on: " + gameObject.name);
            Debug.Log("Approximately 0 is: " + Mathf.Approximately(0, startY));
            Debug.Log("Start Y is: " + startY);
            Debug.Log("X limit is: " + xLimit);
            Debug.Log("Rotation limit is: " + RotationLimit);
        }
    }

    /// <summary>
    /// Checks to see if the gun will stay within it's limit
    /// </summary>
    /// <param name="angle"></param>
    public void Rotate(float angle)
    {
        if (LockRotation)
        {
            return;
        }
        if (canRotate)
        {
            if (HasRotationLimit)
            {
                // Turns world yaw into yaw relative to Parent in (0, 360]. Example: angle 30 with
                // parent yaw 50 gives -20, then 340.
                float ang = angle - Parent.eulerAngles.y;
                if (ang <= 0)
                {
                    ang += 360;
                }
                // With an arc of (320, 40), angles above 320 clamp into 320..360 and all others
                // into 0..40. Example: 200 becomes 40, and canAttackAngle is false.
                if (inverted)
                {
                    if (ang > RotationLimit.x)
                    {
                        desiredY = Mathf.Clamp(ang, RotationLimit.x, 360);
                        // The comparisons are strict, so an aim clamped onto an edge counts as out
                        // of limit and CanAttack fails; 360, straight ahead, lies within the arc.
                        canAttackAngle = desiredY > RotationLimit.x && desiredY <= 360;
                    }
                    else
                    {
                        desiredY = Mathf.Clamp(ang, 0, RotationLimit.y);
                        canAttackAngle = desiredY > 0 && desiredY < RotationLimit.y;
                    }
                }
                else
                {
                    // Example: with arc (50, 130), ang 140 becomes 130 and blocks attack, while
                    // ang 90 stays 90 and allows it.
                    desiredY = Mathf.Clamp(ang, RotationLimit.x, RotationLimit.y);
                    canAttackAngle = desiredY > RotationLimit.x && desiredY < RotationLimit.y;
                }
                // Back to world yaw, which Update turns the gun to.
                desiredY += Parent.eulerAngles.y;
            }
            else
            {
                // Without limits, the world yaw is used as given and the angle never blocks
                // attacks.
                desiredY = angle;
                canAttackAngle = true;
            }
        }
        else
        {
            // While a target is locked, the requested yaw is ignored and the gun turns toward the
            // lock.
            LookAtTarget();
        }
    }

    void LookAtTarget()
    {
        if (lockedTarget && CanLock)
        {
            var lookPos = lockedTarget.position - transform.position;
            var rotation = Quaternion.LookRotation(lookPos);
            // At 60 fps, t is 150 × 0.0167 ≈ 2.5, which Slerp clamps to 1, so the turn completes
            // in one call, pitch included.
            transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * 150f);
            // desiredY follows, so Update holds the new yaw instead of turning back.
            desiredY = transform.eulerAngles.y;
        }
    }

    /// <summary>
    /// Checks if the specified quaternion is close to forwards, and will set the desired y and x rotations to match it.
    /// </summary>
    /// <param name="rotation"></param>
    /// <returns></returns>
    public bool Rotate(Quaternion rotation, bool localRotation = false)
    {
        if (canRotate)
        {
            var eularAngle = rotation.eulerAngles;

            // The x set here is replaced below by the clamped elevation.
            desiredY = eularAngle.y;
            desiredX = eularAngle.x;
            //Calculate the equivalent of local x rotation, clamped within MinYaw and MaxYaw. https://answers.unity.com/questions/1340572/smooth-turret-rotation-to-lookatpoint.html
            var elevationAngle = Mathf.Asin(Vector3.Dot(transform.forward, rotation * Vector3.up)) * Mathf.Rad2Deg;
            // Example: with MinYaw -40 and MaxYaw 11, an elevation of 25 becomes 11.
            desiredX = Mathf.Clamp(elevationAngle, MinYaw, MaxYaw);

            // This overload never applies the arc, so it always re-allows attack by angle.
            canAttackAngle = true;
        }
        else
        {
            LookAtTarget();
        }

        // True when the requested direction is within about 18 degrees of the gun's current
        // forward (cos 18° ≈ 0.95).
        return Vector3.Dot(rotation * Vector3.forward, transform.forward) > 0.95f ? true : false;
    }

    public bool CanHitTarget(Transform target, LayerMask layerMask)
    {
        var targetBoundsBox = target.GetComponent<BoundsBox>();
        // Only the first fire position is tested; when the target has a BoundsBox, the nearest
        // point on it is the aim.
        Vector3 start = FirePositions[0].position;
        Vector3 end = targetBoundsBox != null ? targetBoundsBox.ClosestPoint(FirePositions[0].position) : target.position;
        // The extra 5 units let the ray reach a surface lying just past the aim point.
        float distance = Vector3.Distance(end, start) + 5f;
        Vector3 dir = Vector3.Normalize(end - start);

        RaycastHit hit;
        if (Physics.Raycast(start, dir, out hit, distance, layerMask))
        {
            // The first hit on layerMask must be the target's transform. The debug line is green
            // for a hit, blue for a blocker, and red when nothing is hit.
            if (hit.transform == target)
            {
                Debug.DrawLine(start, hit.point, Color.green);
                return true;
            }
            Debug.DrawLine(start, hit.point, Color.blue);
        }
        else
        {
            Debug.DrawRay(start, dir * distance, Color.red);
        }

        return false;
    }

    public bool LockOnTarget(Transform target)
    {
        if (target == null)
        {
            return false;
        }
        var targetBoundsBox = target.GetComponent<BoundsBox>();
        Vector3 end = targetBoundsBox != null ? targetBoundsBox.ClosestPoint(FirePositions[0].position) : target.position;
        // The direction runs from the gun's pivot, even though the aim point was chosen relative
        // to the first fire position.
        Vector3 dir = Vector3.Normalize(end - transform.position);

        var rot = Quaternion.LookRotation(dir);
        // Reports whether the gun already faces the target; the goals are set either way whenever
        // canRotate allows.
        return Rotate(rot);
    }

    public void Fire()
    {
        // A new shot cancels the pending hide, so during rapid fire the flashes stay on until a
        // second after the last shot.
        CancelInvoke("DisableFX");

        for (int i = 0; i < MuzzleFlashes.Length; i++)
        {
            MuzzleFlashes[i].gameObject.SetActive(true);   //Allow us to actually play the muzzle flash
            MuzzleFlashes[i].Play();   //Play the muzzle flash
        }
        Invoke("DisableFX", 1f);    //Disable the particle effect after 1 second.


        foreach (var g in RecoilObjects)
        {
            if (g != null)
            {
                if (recoilTween != null)
                {
                    recoilTween.Kill();
                }
                // Each object's z is reset to 0 before the kick, so repeated shots start from
                // rest.
                g.transform.localPosition = new Vector3(g.transform.localPosition.x, g.transform.localPosition.y, 0);
                // Kicks to KickAmount in 0.2 s; RecoilComplete then eases back to 0 over one
                // second.
                recoilTween = g.transform.DOLocalMoveZ(KickAmount, 0.2f).OnComplete(RecoilComplete);
            }
        }
    }

    /// <summary>
    /// Runs when a kick tween finishes, and returns every recoil object, not only the one whose
    /// tween completed.
    /// </summary>
    void RecoilComplete()
    {
        foreach (var g in RecoilObjects)
        {
            recoilTween = g.transform.DOLocalMoveZ(0, 1);
        }
    }

    void DisableFX()
    {
        for (int i = 0; i < MuzzleFlashes.Length; i++)
        {
            MuzzleFlashes[i].gameObject.SetActive(false);  //Disable the muzzle flash
        }
    }
}

/*
 * Drives the mech's Animator from player state: speed, steering, forward or backward movement and
 * in-place rotation, and turns the legs toward the strafe angle. OnEnable hooks Health death, the
 * steering and camera-forward EventManager events and the sibling PlayerShip's spawn event, and
 * OnShipSpawned records whether the ship has a special rotation point. Each Update reads the move
 * vector from the player event handler, smooths it into the Animator and an optional MechAudio,
 * and yaws the Player's SpawnParent unless that special point is in use. Component references are
 * looked up lazily and cached.
 */
using UnityEngine;

public class MechAnimtion : MonoBehaviour
{
    protected vp_FPPlayerEventHandler _FPPlayer;
    public vp_FPPlayerEventHandler FPPlayer
    {
        get
        {
            // Looked up again on every access until found; the search starts at the root so the
            // handler can sit anywhere in the hierarchy.
            if (_FPPlayer == null)
            {
                _FPPlayer = transform.root.GetComponentInChildren<vp_FPPlayerEventHandler>();
            }

            return _FPPlayer;
        }
    }
    protected Health _health;
    public Health Health
    {
        get
        {
            if (_health == null)
            {
                _health = transform.GetComponent<Health>();
            }
            return _health;
        }
    }
    protected Animator _animator;
    public Animator Animator
    {
        get
        {
            if (_animator == null)
            {
                _animator = transform.GetComponentInChildren<Animator>();
            }

            return _animator;
        }
    }
    protected CharacterShip _character;
    public CharacterShip Player
    {
        get
        {
            if (_character == null)
            {
                _character = transform.GetComponentInChildren<CharacterShip>();
            }

            return _character;
        }
    }
    protected GameCamera _gameCamera;
    public GameCamera GameCamera
    {
        get
        {
            // No lookup happens without a main camera, and the result stays null until one exists.
            if (_gameCamera == null && Camera.main != null)
            {
                _gameCamera = Camera.main.GetComponentInParent<GameCamera>();
            }

            return _gameCamera;
        }
    }


    protected CharacterController _characterController;
    public CharacterController CharacterController
    {
        get
        {
            if (_characterController == null)
            {
                _characterController = GetComponent<CharacterController>();
            }

            return _characterController;
        }
    }

    private float steerInput = 0;
    [HideInInspector]
    public bool specialRotationPoint = false;
    [HideInInspector]
    public Transform rotationPoint;
    private Vector3 camForward;
    private float ApplyedSteerInput;

    /// <summary>
    /// Divisor applied to controller speed before it reaches the AnimSpeed parameter in Update.
    /// </summary>
    public float AnimSpeedModifier = 1;

    protected virtual void OnEnable()
    {
        Health.OnDeath += OnDeath;
        EventManager.OnSteeringInputChanged += EventManager_OnSteeringInputChanged;
        EventManager.OnCameraForward += EventManager_OnCameraForward;
        // OnDisable relies on this assignment to unsubscribe.
        _playerShip = GetComponent<PlayerShip>();
        _playerShip.OnShipSpawned += OnShipSpawned;
        // A ship spawned before this component was enabled is applied now instead of waiting for
        // the event.
        if (_playerShip.ShipInfo != null)
        {
            OnShipSpawned();
        }

        if (Animator != null)
        {
            // Cleared so a re-enabled mech leaves the death pose.
            Animator.SetBool("Dead", false);
        }
    }

    protected virtual void OnDisable()
    {
        _playerShip.OnShipSpawned -= OnShipSpawned;
        Health.OnDeath -= OnDeath;
        EventManager.OnSteeringInputChanged -= EventManager_OnSteeringInputChanged;
        EventManager.OnCameraForward -= EventManager_OnCameraForward;
    }


    protected virtual void OnDeath()
    {
        if (Animator != null)
        {
            Animator.SetBool("Dead", true);
        }
    }

    void EventManager_OnCameraForward(Vector3 item)
    {
        camForward = item;
    }

    void EventManager_OnSteeringInputChanged(float item)
    {
        steerInput = item;
    }

    private void OnShipSpawned()
    {
        // When the new ship has no special point only the flag changes; rotationPoint keeps its
        // previous value.
        specialRotationPoint = _playerShip.ShipInfo.HasSpecialRotationPoint;

        if (specialRotationPoint)
            rotationPoint = _playerShip.ShipInfo.ObjectRotationPoint;
    }

    protected virtual void Update()
    {
        if (Animator != null)
        {
            // Never below 1: velocity 6 with modifier 2 gives 3, while velocity 1 still gives 1.
            Animator.SetFloat("AnimSpeed", Mathf.Max(CharacterController.velocity.magnitude / AnimSpeedModifier, 1f));
            Animator.SetFloat("RotationSide", steerInput);
            // Any nonzero steering, to either side, counts as horizontal movement.
            if (steerInput > 0 || steerInput < 0)
            {
                Animator.SetBool("HorizontalMovement", true);
            }
            else {
                Animator.SetBool("HorizontalMovement", false);
            }

            Vector2 rawInput = FPPlayer.InputMoveVector.Get();
            float direction = 0f;

            // Angle from straight ahead in degrees: (0,1) gives 0, (1,0) gives 90, (0,-1) gives
            // 180, (-1,-1) gives -135.
            float dir = Mathf.Atan2(rawInput.x, rawInput.y) * Mathf.Rad2Deg;
            // Below 0.2 squared length (about 0.45) the input counts as idle, and Rotate turns on
            // only while the camera's curX is nonzero.
            if (rawInput.SqrMagnitude() < 0.2f)
            {
                direction = 0;
                if (GameCamera != null)
                {
                    Animator.SetBool("Rotate", (Mathf.Abs(GameCamera.curX) > 0.001f));
                }

            }
            else if (dir < -90f || dir > 90f)
            {
                // Input more than 90 degrees away from forward plays backward movement.
                direction = -1f;
                if (GameCamera != null)
                {
                    Animator.SetBool("Rotate", false);
                }

            }
            else
            {
                direction = 1f;
                if (GameCamera != null)
                {
                    Animator.SetBool("Rotate", false);
                }

            }

            // Eases toward -1, 0 or 1 at a rate of 3 per second, so Movement and the footstep
            // speed change smoothly instead of snapping.
            _smoothAnimDir = Mathf.Lerp(_smoothAnimDir, direction, Time.deltaTime * 3f);
            if (_mechAudio != null)
                _mechAudio.MovementSpeed = _smoothAnimDir;

            Animator.SetFloat("Movement", _smoothAnimDir);

            // repeating dir.
            if (dir < -90f)
            {
                // Folds backward angles into the forward half so the legs never turn past 90
                // degrees: -135 becomes 45 here, and 135 becomes -45 below.
                dir = Mathf.Repeat(dir + 180f, 180f);
            }
            else if (dir > 90f)
            {
                dir = dir - 180f;
            }
            // Ships with a special rotation point are turned by MechPlayerInput through that
            // point, so leg yaw is skipped; at idle dir is 0 and the legs ease back to straight.
            if (!specialRotationPoint)
            {
                _smoothLegs = Mathf.Lerp(_smoothLegs, dir, Time.deltaTime * 2f);
                Player.SpawnParent.localEulerAngles = new Vector3(0, _smoothLegs, 0);
            }
        }
    }
    protected float _smoothAnimDir;
    protected float _smoothLegs;
    protected PlayerShip _playerShip;
    /// <summary>
    /// Assigned by MechAudio when it plays a step, and fed the smoothed movement value each frame.
    /// </summary>
    public MechAudio _mechAudio;
}

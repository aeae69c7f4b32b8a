/*
 * Fakes tread motion by scrolling the texture offsets of track renderers. Start reads the
 * renderers and scroll speeds from a ShipInfo component and finds the controllers. When ShipInfo
 * or two tracks are missing, Update does nothing. For a player-controlled ship, Update moves the
 * offsets from throttle, brake and steering values pushed by EventManager events. For other ships
 * it moves them from the navigation agent's velocity along its heading. Both offsets are applied
 * to the main and bump textures of the main tracks and, when present, the additional tracks.
 */
using UnityEngine;

public class TrackMovementMech : MonoBehaviour
{
    private Renderer LeftTrack;
    private Renderer RightTrack;
    private Renderer LeftTrackAdditional;
    private Renderer RightTrackAdditional;
    /// <summary>
    /// Overwritten in Start from ShipInfo when at least two tracks exist.
    /// </summary>
    public float ScrollSpeed = 1f;
    public float RotationSpeed = 700f;
    public float CompensationSpeed = 0.5f;
    private float OnSpotTurnSpeed = 0.15f;
    [SerializeField] ScrollDirection scrollDirection;
    enum ScrollDirection {  X,  Y };

    /// <summary>
    /// In the shown Update both offsets always change by the same amount, so both tracks scroll
    /// together.
    /// </summary>
    private float leftOffset = 0f;
    private float rightOffset = 0f;

    private float throttleInput = 0f;
    private float brakeInput = 0f;
    private float steerInput = 0f;

    /// <summary>
    /// Stays false unless a ShipInfo with at least two tracks is found, and Update returns early
    /// while it is false.
    /// </summary>
    private bool initialized = false;
    private bool aditionalTracks = false;

    UnityEngine.AI.NavMeshAgent _navMeshAgentController = null;
    CharacterShip _characterShipController = null;

    void OnEnable()
    {
        // Input arrives through events instead of being polled, and the subscriptions follow the
        // component's enabled state.
        EventManager.OnThrottleInputChanged += EventManager_OnThrottleInputChanged;
        EventManager.OnBrakeInputChanged += EventManager_OnBrakeInputChanged;
        EventManager.OnSteeringInputChanged += EventManager_OnSteeringInputChanged;
    }

    void OnDisable()
    {
        EventManager.OnThrottleInputChanged -= EventManager_OnThrottleInputChanged;
        EventManager.OnBrakeInputChanged -= EventManager_OnBrakeInputChanged;
        EventManager.OnSteeringInputChanged -= EventManager_OnSteeringInputChanged;
    }

    public void Start()
    {
        ShipInfo info = GetComponent<ShipInfo>();
        if(info == null)
        {
            initialized = false;
            return;
        }

        // Track 0 is taken as the left track and track 1 as the right.
        if (info.Tracks.Length >= 2)
        {
            LeftTrack = info.Tracks[0];
            RightTrack = info.Tracks[1];

            // The assignment inside the condition records whether at least two additional tracks
            // exist and uses that result for the branch.
            if ((aditionalTracks = info.AdditionalTracks.Length >= 2))
            {
                LeftTrackAdditional = info.AdditionalTracks[0];
                RightTrackAdditional = info.AdditionalTracks[1];
            }

            ScrollSpeed = (float)info.TrackScrollSpeed;
            RotationSpeed = (float)info.TrackRotationSpeed;
            initialized = true;
        }
        else
        {
            return;
        }

        // Controllers are looked up only on the initialized path; Update dereferences both without
        // null checks.
        _navMeshAgentController = GetComponentInParent<UnityEngine.AI.NavMeshAgent>();
        _characterShipController = GetComponentInParent<CharacterShip>();
    }

    void Update()
    {
        if (!initialized) return;

        if (_characterShipController.IsPlayerController)
        {
            float offset;

            // Throttle takes priority over brake, and brake over steering. Throttle and steering
            // scroll the offset down, and brake scrolls it up. At ScrollSpeed 1 and 60 frames per
            // second, each throttle frame subtracts about 0.0167.
            if (throttleInput > 0f)
            {
                offset = ScrollSpeed * Time.deltaTime;
                leftOffset -= offset;
                rightOffset -= offset;
            }
            else if (brakeInput > 0f)
            {
                offset = ScrollSpeed * Time.deltaTime;
                leftOffset += offset;
                rightOffset += offset;
            }
            else if (steerInput != 0f)
            {
                offset = ScrollSpeed * Time.deltaTime;
                leftOffset -= offset;
                rightOffset -= offset;
            }
        }

        // NPC
        else
        {
            // The dot product of velocity with the agent's forward axis is positive when moving
            // forward, negative when reversing, and equals the speed along the heading.
            float currentDirection = Vector3.Dot(_navMeshAgentController.velocity, _navMeshAgentController.transform.rotation * Vector3.forward);
            float _scrollAmount = 0f;
            // Below 0.3 the track stands still, so slow drift or turning in place does not scroll.
            // Moving forward gives -1, the same direction as player throttle.
            if (Mathf.Abs(currentDirection) < 0.3f)
            {
                _scrollAmount = 0f;
            }
            else
            {
                _scrollAmount = (currentDirection < 0) ? 1f : -1f;
            }

            float offset = _scrollAmount * ScrollSpeed * Time.deltaTime;
            leftOffset += offset;
            rightOffset += offset;
        }

        // Main Textures
        LeftTrack.material.SetTextureOffset("_MainTex", new Vector2((int)scrollDirection == 0 ? leftOffset : 0, scrollDirection == ScrollDirection.Y ? leftOffset : 0));
        RightTrack.material.SetTextureOffset("_MainTex", new Vector2((int)scrollDirection == 0 ? rightOffset : 0, scrollDirection == ScrollDirection.Y ? rightOffset : 0));

        // Normal / Bump Textures
        LeftTrack.material.SetTextureOffset("_BumpMap", new Vector2((int)scrollDirection == 0 ? leftOffset : 0, scrollDirection == ScrollDirection.Y ? leftOffset : 0));
        RightTrack.material.SetTextureOffset("_BumpMap", new Vector2((int)scrollDirection == 0 ? rightOffset : 0, scrollDirection == ScrollDirection.Y ? rightOffset : 0));

        if (aditionalTracks)
        {
            // Main Textures
            LeftTrackAdditional.material.SetTextureOffset("_MainTex", new Vector2((int)scrollDirection == 0 ? leftOffset : 0, scrollDirection == ScrollDirection.Y ? leftOffset : 0));
            RightTrackAdditional.material.SetTextureOffset("_MainTex", new Vector2((int)scrollDirection == 0 ? rightOffset : 0, scrollDirection == ScrollDirection.Y ? rightOffset : 0));

            // Normal / Bump Textures
            LeftTrackAdditional.material.SetTextureOffset("_BumpMap", new Vector2((int)scrollDirection == 0 ? leftOffset : 0, scrollDirection == ScrollDirection.Y ? leftOffset : 0));
            RightTrackAdditional.material.SetTextureOffset("_BumpMap", new Vector2((int)scrollDirection == 0 ? rightOffset : 0, scrollDirection == ScrollDirection.Y ? rightOffset : 0));
        }
    }

    /// <summary>
    /// Spins each transform about its local X axis by speed times direction times RotationSpeed
    /// degrees. A null list is ignored.
    /// </summary>
    private void RotateWheels(Transform[] list, float direction, float speed)
    {
        if (list == null) return;

        for (int i = 0; i < list.Length; i++)
        {
            list[i].Rotate(new Vector3(speed * direction * RotationSpeed, 0, 0), Space.Self);
        }
    }

    private void EventManager_OnSteeringInputChanged(float _steerInput)
    {
        steerInput = _steerInput;
    }

    private void EventManager_OnBrakeInputChanged(float _brakeInput)
    {
        brakeInput = _brakeInput;
    }

    private void EventManager_OnThrottleInputChanged(float _throttleInput)
    {
        throttleInput = _throttleInput;
    }
}

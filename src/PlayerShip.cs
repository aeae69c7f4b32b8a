/*
 * Makes a ship player-controlled. While enabled it listens to EventManager for throttle, brake and
 * steering changes, and it registers its transform with EventManager once base initialisation is
 * done.
 */
using UnityEngine;

public class PlayerShip : CharacterShip
{
    [Header("Bank")]
    public GameObject Ship;
    public AnimationCurve BankCurve;
    private float currentSideBank;
    public float MaxSideBank = 10;
    private float currentForwardBank;
    public float MaxForwardBank = 3;
    public float ForwardBankSpeed = 1;
    public float SideBankSpeed = 10;
    private float forwardBankDir = 1;
    private float currentBuoyancy;

    public override bool IsPlayerController
    {
        get { return true; }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        EventManager.OnBrakeInputChanged += EventManager_OnBrakeInputChanged;
        EventManager.OnSteeringInputChanged += EventManager_OnSteeringInputChanged;
        EventManager.OnThrottleInputChanged += EventManager_OnThrottleInputChanged;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        EventManager.OnBrakeInputChanged -= EventManager_OnBrakeInputChanged;
        EventManager.OnSteeringInputChanged -= EventManager_OnSteeringInputChanged;
        EventManager.OnThrottleInputChanged -= EventManager_OnThrottleInputChanged;
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void InitializeShip( ShipObject obj )
    {
        base.InitializeShip( obj );
        EventManager.RegisterPlayer( this.transform );
    }

    /// <summary>
    /// Each event adds to the input instead of replacing it, so events arriving before the next
    /// navigation step sum up: 0.7 and 0.7 give 1 after clamping. Throttle and brake stay in 0..1
    /// and steering stays in -1..1.
    /// </summary>
    void EventManager_OnThrottleInputChanged( float input )
    {
        throttleInput = Mathf.Clamp01( throttleInput + input );
    }

    void EventManager_OnBrakeInputChanged( float input )
    {
        brakeInput = Mathf.Clamp01( brakeInput + input );
    }

    void EventManager_OnSteeringInputChanged( float input )
    {
        steerInput = Mathf.Clamp( steerInput + input, -1, 1 );
    }
}

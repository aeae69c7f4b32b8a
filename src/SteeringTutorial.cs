/*
 * Runs a steering tutorial that advances pages as the player moves and turns. Update sums distance
 * from the player's Rigidbody z velocity and CharacterController speed. Past 30, it calls
 * Rotation, which subscribes OnTilt to both acceleration events and jumps to the page for the
 * account's control type. Once tilt input has been non-zero for more than 3 seconds in total,
 * ShowRadar reveals Target and the radar. After that, the mission-complete event advances the last
 * page.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class SteeringTutorial : UIPageSequence
{
    [SerializeField] //Player reference
    private Player player;
    private CharacterController characterController;
    private TouchPanel tp;
    private float DistanceChecker, tempDist; //floats to calculate distance traveled
    public GameObject Target; //target object
    private bool IsMovingScreen; //bool to check for screen movement
    private float ScreenTimer; //float for screen movement
    private bool rotationDone;

    private void Start()
    {

        // Start needs an object tagged Player with a Player component, and an assigned Target,
        // since it deactivates Target.
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        characterController = player.GetComponent<CharacterController>();
        rotationDone = false;
        if (GUIInputController.Instance != null)
        {
            GUIInputController.Instance.TurnOffByName("Radar");
            GUIInputController.Instance.TurnOffByName("MissionObjectives");
            GUIInputController.Instance.TurnOffByName("Status");
            GUIInputController.Instance.TurnOffByName("Targetting");
            GUIInputController.Instance.TurnOffByName("NewControls/Fire");
            GUIInputController.Instance.TurnOffByName("NewControls/Power-Ups");
            GUIInputController.Instance.TurnOffByName("NewControls/Pauze");
            GUIInputController.Instance.TurnOffByName("NewControls/FireBTN");

            var touchScreen = GUIInputController.Instance.transform.Find("NewControls/TouchScreen");
            if(touchScreen != null)
            {
                tp = touchScreen.GetComponent<TouchPanel>();
            }
        }
        Target.SetActive(false);
    }

    void Update()
    {
        //calculate distance traveled
        if (player != null)
        {
            // The z term is signed, so moving backward subtracts, and Math.Abs is taken on the
            // total. With a z velocity of 5 and no controller speed, 30 is passed after just over
            // 6 seconds.
            tempDist += player.Rigidbody.velocity.z * Time.deltaTime;
            if(characterController != null)
            {
                tempDist += characterController.velocity.magnitude * Time.deltaTime;
            }
            DistanceChecker = Math.Abs(tempDist);
            // rotationDone is set only in ShowRadar, so Rotation runs every frame until then.
            if (!rotationDone && DistanceChecker > 30.0f)
            {
                Rotation();
            }
        }

        //if the player moves the camera, move to the next part
        if (IsMovingScreen)
        {
            // ScreenTimer is never reset, so the 3 seconds may add up over separate bursts of
            // tilt.
            ScreenTimer += Time.deltaTime;
            if (ScreenTimer > 3.0f)
            {
                ShowRadar();
                IsMovingScreen = false;
            }
        }
    }

    void Rotation()
    {
        // Taken off first so the handlers stay subscribed once however often this runs.
        EventManager.OnYAccelerationChanged -= OnTilt;
        EventManager.OnXAccelerationChanged -= OnTilt;
        EventManager.OnYAccelerationChanged += OnTilt;

        EventManager.OnXAccelerationChanged += OnTilt;

        switch (WelbeVel.Singleton<Account>.Instance.RotateControls)
        {
            case ControlType.Touch:
                // Touch and Tilt jump to pages 1 and 2; other control types leave the page
                // unchanged.
                SkipTo(1);
                break;
            case ControlType.Tilt:
                SkipTo(2);
                break;
            default:
                break;
        }
    }

    void OnTilt(float v)
    {
        // Any non-zero value on either axis starts or keeps the timer running; zero stops it.
        IsMovingScreen = Mathf.Abs(v) > 0;
    }

    void ShowRadar()
    {


        Target.SetActive(true);
        EventManager.OnYAccelerationChanged -= OnTilt;
        EventManager.OnXAccelerationChanged -= OnTilt;
        switch (WelbeVel.Singleton<Account>.Instance.RotateControls)
        {
            case ControlType.Touch:
                SkipTo(3);
                // Only these two cases set rotationDone, so for any other control type Rotation
                // keeps running each frame.
                rotationDone = true;
                break;
            case ControlType.Tilt:
                Next();
                rotationDone = true;
                break;
            default:
                break;
        }
        if (GUIInputController.Instance != null)
        {
            GUIInputController.Instance.TurnOnByName("Radar");

        }
        // This is the only place the handler is subscribed, so the mission-complete page advance
        // comes only after the radar step.
        MissionEvents.OnMissionComplete += OnComplete;

    }

    void OnComplete()
    {
        Next();
        MissionEvents.OnMissionComplete -= OnComplete;
    }

    private void OnDisable()
    {
        MissionEvents.OnMissionComplete -= OnComplete;
        EventManager.OnYAccelerationChanged -= OnTilt;

        EventManager.OnXAccelerationChanged -= OnTilt;
    }


}

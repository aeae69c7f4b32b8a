/*
 * Sinks a destroyed ship. DoDeath starts it and SinkShip picks a random side and pitch. Each
 * Update then rolls this object toward 180 degrees on that side while lowering it. When
 * CheckShipDepth finds it more than 120% of the root Ship's size below where sinking began, it
 * calls Complete. The root Ship, looked up one frame after start, only supplies the size; the
 * transform that moves is this object's own.
 */
using System.Collections;
using UnityEngine;

public class ShipDeath : Death
{
    [HideInInspector]
    public bool isSubmerged;

    public float SinkSpeed = 1;
    private float rotationSpeed = 5;
    private float currentSideBank;
    private float currentForwardBank = 10;
    private float desiredSideBank = -170;
    private Transform Ship;
    private bool startSink;
    private float sinkWhenReachedRotation;
    private float shipYside;
    private float shipYfrontandBack;
    private int SinkOnSide;
    private int SinkForwardsOrBackwards;
    private float sinkSide;
    private float startY;
    private bool rotate = true;

    private bool complete;

    private Ship shipRoot;
    private float shipSize;

    private IEnumerator Start()
    {
        yield return null; // let the ship enable

        if (shipRoot == null)
            shipRoot = transform.root.GetComponent<Ship>();
    }

    void Update()
    {
        if (startSink)
        {
            SinkSides();
            CheckShipDepth();
        }
    }

    protected override void DoDeath()
    {
        StartSinking();
    }

    public void StartSinking()
    {
        complete = false;

        // The startSink check keeps a second death from picking a new random pattern while a sink
        // is already running.
        if (!startSink)
        {
            this.Ship = transform;
            SinkShip();
        }
    }

    private void SinkShip()
    {
        // Integer Random.Range excludes its maximum, so the side is 1 or 2 and the pitch choice is
        // 0, 1 or 2. Choice 0 rolls sideways only, while 1 and 2 also tip one way or the other.
        // The roll thresholds come from 80..109 or 100..129 degrees.
        SinkOnSide = Random.Range(1, 3); //1 and 2
        SinkForwardsOrBackwards = Random.Range(0, 3);

        switch (SinkOnSide) // Sink on left or right side
        {
            case 1:
                desiredSideBank = -180;
                if (SinkForwardsOrBackwards != 0)
                {
                    // sink on side and slightly to the front and back
                    sinkWhenReachedRotation = Random.Range(80, 110);
                    rotationSpeed = Random.Range(5, 11);
                    if (SinkForwardsOrBackwards == 1)
                        sinkSide = -0.2f;
                    else
                        sinkSide = 0.2f;
                }
                else
                {
                    // sink on side
                    sinkWhenReachedRotation = Random.Range(100, 130);
                    rotationSpeed = Random.Range(5, 8);
                }
                startSink = true;
                break;
            case 2:
                desiredSideBank = 180;
                if (SinkForwardsOrBackwards != 0)
                {
                    // sink on side and slightly to the front and back
                    sinkWhenReachedRotation = Random.Range(80, 110);
                    rotationSpeed = Random.Range(5, 11);
                    if (SinkForwardsOrBackwards == 1)
                        sinkSide = -0.2f;
                    else
                        sinkSide = 0.2f;
                }
                else
                {
                    // sink on side
                    sinkWhenReachedRotation = Random.Range(100, 130);
                    rotationSpeed = Random.Range(5, 8);
                }
                startSink = true;
                break;
        }

        startY = Ship.position.y;
    }

    private void SinkSides()
    {
        if (Ship == null || shipRoot == null) return;

        float sideroll = 0;

        float currentRotation = Ship.localEulerAngles.z; // this is the same for both
        // Maps the roll to -180..180, so 350 becomes -10. Side 1 is then compared with a negative
        // threshold and side 2 with a positive one.
        currentRotation = (currentRotation > 180) ? currentRotation - 360 : currentRotation;

        if (rotate)
        {
            if (SinkOnSide == 1 && desiredSideBank != currentSideBank)
            {
                currentSideBank = Mathf.MoveTowards(currentSideBank, desiredSideBank, Time.deltaTime * rotationSpeed);
            }

            if (SinkOnSide == 2 && desiredSideBank != currentSideBank)
            {
                currentSideBank = Mathf.MoveTowards(currentSideBank, desiredSideBank, Time.deltaTime * rotationSpeed);
            }
        }

        // Pitch is computed only while the ship is still rolling; sideroll stays 0 afterwards, so
        // the pitch stops changing.
        if (rotate && SinkForwardsOrBackwards != 0)
        {
            sideroll = sinkSide * rotationSpeed / 10 * Time.deltaTime;
            shipYfrontandBack = Time.deltaTime * SinkSpeed / 5;
        }

        // Once tilted past the random threshold, rolling stops and descent scales with ship size,
        // e.g. size 40 sinks twice the base rate; the size is the one CheckShipDepth measures with.
        if ((SinkOnSide == 1 && currentRotation < -sinkWhenReachedRotation && currentRotation < 0)
            || (SinkOnSide == 2 && currentRotation > sinkWhenReachedRotation))
        {
            rotate = false;
            shipYside = Time.deltaTime * SinkSpeed * (shipSize / 20);

            if (SinkForwardsOrBackwards == 1)
                sinkSide = -0.3f;
            else if (SinkForwardsOrBackwards == 2)
                sinkSide = 0.3f;
        }
        else
        {
            // Before the threshold the ship drops slowly, at SinkSpeed/20 per second.
            shipYside = Time.deltaTime * SinkSpeed / 20;
        }

        Ship.position = new Vector3(Ship.position.x,
                                    Ship.position.y - (shipYside) - shipYfrontandBack, Ship.position.z);

        Ship.localEulerAngles = new Vector3(transform.localEulerAngles.x - sideroll * currentForwardBank, transform.localEulerAngles.y, currentSideBank);
    }

    private void CheckShipDepth()
    {
        if (Ship == null || shipRoot == null) return;

        shipSize = shipRoot.ShipSize;
        // A ship with no size set is treated as size 100, so it completes 120 units below startY.
        if (shipSize == 0) shipSize = 100;

        if (isSubmerged == false)
        {
            // depth at which we consider the ship to be dead. Currently 120% of ship size.
            if (Ship.position.y < startY + (-shipSize + -shipSize / 5))
            {
                // Setting the flag makes Complete run only once per sinking.
                isSubmerged = true;

                Complete();
            }
        }
    }
}

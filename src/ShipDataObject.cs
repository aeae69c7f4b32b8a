/*
 * Abstract base asset that gives each ship data type a display name and a flag sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class ShipDataObject : ScriptableObject
{


    [Header("UI")]
    public string UIFriendlyName;
    public Sprite UIFlag;

    public enum TestEnum
    {
        yo = 0,
        derp = 1,
    }
}

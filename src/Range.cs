/*
 * Stores Min and Max bounds for a gun stat plus a CommanderBoost value.
 */
using UnityEngine;

[System.Serializable]
public class Range
{
    public float CommanderBoost;
    public float Max;
    public float Min;
}

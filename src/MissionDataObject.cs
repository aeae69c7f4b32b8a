/*
 * Describes one mission: display text, localisation IDs, money and gold rewards for three
 * difficulties, and settings that scale enemies for each difficulty. GetReward and HasDifficulty
 * share one index mapping: 0 is easy, 1 is medium, and every other value is hard. One returns the
 * reward pair for a difficulty and the other says whether that pair is usable.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;

[CreateAssetMenu(fileName = "Mission", menuName = "Warships/Missions", order = 1)]
[System.Serializable]
public class MissionDataObject : ScriptableObject
{
    [Header("Mission Info")]
    public string Title;
    public string SubTitle;
    [TextArea]
    public string Description;

    [Header("Rewards")]
    public int EasyMoneyReward;
    public int EasyGoldReward;
    public int MediumMoneyReward;
    public int MediumGoldReward;
    public int HardMoneyReward;
    public int HardGoldReward;

    [Header("Localisation")]
    public string TitleLocalisationID;
    public string DescriptionLocalisationID;

    [Header("Difficulty")]
    public List<Difficulty> DifficultyModifiers = new List<Difficulty>(3);

    [System.Serializable]
    public class Difficulty
    {
        public DifficultyType Type;

        [Tooltip("This is per tier of difficulty and will used to multiply the damage/health of enemies")]
        public float BaseDifficultyModifier;

        [Tooltip("The index of the ship that will receive a x1.0 enemy stats modifier")]
        public int TargetShip;

        [Tooltip("The amount added to the modifier per index difference lower than 0 with the target ship")]
        public float IncreasePerLowerShip;

        [Tooltip("The amount added to the modifier per index difference higher than 0 with the target ship")]
        public float IncreasePerHigherShip;
    }

    /// <summary>
    /// Any index other than 0 or 1, including negative values, returns the hard rewards.
    /// </summary>
    public void GetReward(int difficulty, out int soft, out int hard)
    {
        switch (difficulty)
        {
            case 0:
                soft = EasyMoneyReward;
                hard = EasyGoldReward;
                break;
            case 1:
                soft = MediumMoneyReward;
                hard = MediumGoldReward;
                break;
            default:
                soft = HardMoneyReward;
                hard = HardGoldReward;
                break;
        }
    }

    /// <summary>
    /// A negative money or gold reward marks a difficulty as unavailable. A reward of zero still
    /// counts as available.
    /// </summary>
    public bool HasDifficulty(int difficulty)
    {
        if (difficulty == 0)
            return EasyMoneyReward >= 0 && EasyGoldReward >= 0;
        else if (difficulty == 1)
            return MediumMoneyReward >= 0 && MediumGoldReward >= 0;
        return HardMoneyReward >= 0 && HardGoldReward >= 0;
    }
}

/*
 * Serializable data for one day's reward. RewardType selects how DailyRewardUI pays out Amount or
 * ShipName.
 */
using UnityEngine;
using WelbeVel.GamerServices.DailyReward.Model;
using WelbeVel.Utility;

namespace WelbeVel.GamerServices.DailyReward.Model
{
    [System.Serializable]
    public class RewardModel
    {
        public string Name;
        public int Amount;
        public string ShipName;
        public RewardType RewardType;
    }
}

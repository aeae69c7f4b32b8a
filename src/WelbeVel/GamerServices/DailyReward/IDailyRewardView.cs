/*
 * Shows RewardModel entries for a daily-reward model and raises ClaimReward with an int index.
 */
using System;
using WelbeVel.GamerServices.DailyReward.Model;

namespace WelbeVel.GamerServices.DailyReward
{
    public interface IDailyRewardView
    {
        event Action<int> ClaimReward;

        IDailyRewardModel Model { get; set; }

        void SetRewards(RewardModel[] rewards);
        void ShowAvailable();
        void UpdateView();
    }
}

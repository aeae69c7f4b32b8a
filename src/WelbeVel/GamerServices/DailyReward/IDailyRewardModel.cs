/*
 * Holds daily-reward progress: the current and maximum day, two timestamps and the reset flags. It
 * can also mark an index as claimed and check whether an index was claimed.
 */
using System;

namespace WelbeVel.GamerServices.DailyReward
{
    public interface IDailyRewardModel
    {
        int CurrentDay { get; set; }
        int MaxDays { get; set; }
        DateTime SecureTime { get; set; }
        DateTime LastRewardedTime { get; set; }
        bool ResetAfterAbscence { get; set; }
        bool ResetAfterMaxDays { get; set; }

        void Init();
        void Reset();
        void ClaimReward(int index);
        bool RewardClaimed(int index);
    }
}

/*
 * Ties a daily-reward model, view and service together. Init takes the day count and two reset
 * flags, and results arrive through two events.
 */
using System;

namespace WelbeVel.GamerServices.DailyReward
{
    public interface IDailyRewardController
    {
        event Action<bool> OnRewardedResult;
        event Action<int> OnRewarded;

        IDailyRewardModel Model { get; set; }
        IDailyRewardView View { get; set; }
        IDailyRewardService Service { get; set; }

        void Init(int maxDays, bool resetAfterAbscence, bool resetAfterMaxDays);
    }
}

/*
 * Loads and saves the current day and the last rewarded time through the ILoadSave it is given.
 */
using System;
using WelbeVel.Utility;

namespace WelbeVel.GamerServices.DailyReward
{
    public interface IDailyRewardService
    {
        ILoadSave LoadSave { get; set; }

        int LoadCurrentDay();
        DateTime LoadLastRewardedDay();
        void SaveCurrentDay(int day);
        void SaveLastRewardedDay(DateTime time);
    }
}

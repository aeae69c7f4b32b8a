/*
 * Three display states of a daily reward: unlocked, current or locked.
 */
namespace WelbeVel.GamerServices.DailyReward
{
    public enum RewardState
    {
        Unlocked,
        Current,
        Locked
    }
}

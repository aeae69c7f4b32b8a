/*
 * Kinds of daily reward payout: Money, Gold or Ship1.
 */
namespace WelbeVel.GamerServices.DailyReward
{
    public enum RewardType
    {
        Money,
        Gold,
        Ship1
    }
}

/*
 * Product button that fills its discount label from an ISpecialOffer product and, each frame, its
 * timer label from a running daily offer for the same product.
 */
namespace WelbeVel.IAP.SpecialOffers.UI
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using WelbeVel.IAP.UI;

    /// <summary>
    /// Product button that also shows the product's discount and, while a daily offer runs for
    /// the product, the time left on it.
    /// </summary>
    public class IAPButtonSpecialOffer : IAPButtonDefault
    {
        [Header("Special Offer")]
        public Text TimerText;
        public Text DiscountText;

        protected override void SetButtonInfo()
        {
            base.SetButtonInfo();

            var specialOffer = IAPProduct as ISpecialOffer;
            // Without a discount label or an ISpecialOffer product, the discount text stays as it
            // was.
            if (DiscountText != null && specialOffer != null)
                DiscountText.text = specialOffer.Discount;
        }

        protected virtual void Update()
        {
            if (IAPProduct == null)
                return;

            foreach (var offer in Singleton<IAPManager>.Instance.GetSpecialOffers())
            {
                var dailyOffer = offer as DailyOffer;
                // The first running daily offer for this product sets the timer; if there is none,
                // the timer text is left unchanged.
                if (dailyOffer != null && dailyOffer.IsSpecialOffer && dailyOffer.GetProduct() == IAPProduct)
                {
                    SetTimeText(FormatTime(dailyOffer.GetCountDownTime()));
                    return;
                }
            }
        }

        protected static string FormatTime(TimeSpan time)
        {
            // Hours are total hours, so longer times keep counting past a day: 1 day 2 h 5 min 9 s
            // gives 26:05:09.
            return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
        }

        protected virtual void SetTimeText(string time)
        {
            if (TimerText != null)
                TimerText.text = time;
        }
    }
}

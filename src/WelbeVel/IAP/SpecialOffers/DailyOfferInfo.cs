/*
 * DailyOfferInfo holds one designer-set daily entry and DailyOfferData its saved progress, kept at
 * the same index. ProductOrderInfo pairs a usable product with its position in ProductIds.
 */
namespace WelbeVel.IAP.SpecialOffers
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using TimeHelper;
    using Utility;
    using IAP.UI;
    using IAP.Products;

    [Serializable]
    public class DailyOfferInfo
    {
        public DayOfWeek Week;
        public bool CustomTime;

        /// <summary>
        /// Days from data creation until the entry opens; the default of -1 opens it at once.
        /// </summary>
        public int StartDay = -1;

        [DisplayTime(true, true, true, false)]
        public TimeInfo CountDownTime;

        [DisplayTime(true, true, true, false)]
        public TimeInfo NextOfferDelay;

        /// <summary>
        /// Days the entry lasts; a negative value means it never ends.
        /// </summary>
        public int EndDay = -1;
        public bool CountDaysAfterActivate;

        [Space]
        public ProductOrder ProductOrder;

        [IAPProductsName]
        public List<string> ProductIds;
    }

    [Serializable]
    public class DailyOfferData
    {
        public int CurrentIndex;
        public long CountDownTime;
        public long NextOfferDelay;
        public bool Complete;

        public long StartDay;
        public long EndDay;

        /// <summary>
        /// Position in ProductIds of the chosen product, or -1 for none.
        /// </summary>
        public int CurrentProduct = -1;
    }

    public class ProductOrderInfo
    {
        public int Index;
        public string ProductId;
        public IAPProduct IAPProduct;
    }
}

/*
 * Runs a rotating daily purchase offer as a state machine. It searches the configured entries for
 * one that fits today's weekday and dates, waits out that entry's delay, picks a product and
 * counts down, then searches again, or waits until the weekday changes. Offers holds the
 * designer's entries and offersData the saved progress for each, matched by index. Load restores
 * offersData from player prefs or builds it fresh, then resumes a running countdown or starts a
 * search. Listeners hear through CallNewOfferEvent: true when a countdown starts and false while
 * waiting.
 */
namespace WelbeVel.IAP.SpecialOffers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using TimeHelper;
    using Serialize;
    using Analytics;
    using IAP.Products;
    using IAP.UI;

    public class DailyOffer : SpecialOfferBase
    {
        /// <summary>
        /// Product that GetProduct returns when no entry is running or the running entry has no
        /// chosen product.
        /// </summary>
        [IAPProductsName]
        public string DefaultProduct;

        public List<DailyOfferInfo> Offers = new List<DailyOfferInfo>();

        /// <summary>
        /// Saved progress, one item per Offers entry at the same index; Load replaces it wholesale.
        /// </summary>
        protected List<DailyOfferData> offersData = new List<DailyOfferData>();

        /// <summary>
        /// Index into Offers of the running offer, or -1 when none runs; it is saved and restored
        /// along with offersData.
        /// </summary>
        protected int currentProductIndex = -1;
        /// <summary>
        /// Entry that WaitForDelay watches until its NextOfferDelay passes.
        /// </summary>
        protected int nextProductIndex;

        /// <summary>
        /// Weekday recorded on entering WaitADay; a new search starts once the current weekday
        /// differs.
        /// </summary>
        protected DayOfWeek dailyAvailableWeek;

        /// <summary>
        /// Not serialized, so it is not stored with the asset; Initialize and GetProduct call Load
        /// while it is false.
        /// </summary>
        [NonSerialized]
        protected bool dataLoaded;

        /// <summary>
        /// Only the CountDown state counts as a special offer; the setter ignores assignments.
        /// </summary>
        public override bool IsSpecialOffer
        {
            get { return state.currentState == State.CountDown; }
            protected set { }
        }

        /// <summary>
        /// Created in Initialize; the Begin_ and Update_ methods below are named after its states.
        /// </summary>
        protected StateMachine<State> state;

        protected enum State
        {
            None,
            FindNextSuitableDaily,
            WaitForDelay,
            ResetDailyTime,
            CountDown,
            WaitADay
        }

        /// <summary>
        /// The state machine must exist before Load, because Load ends in InitializeSpecialOffer,
        /// which sets states; one made by an earlier call is kept.
        /// </summary>
        public override void Initialize()
        {
            state = state ?? new StateMachine<State>(this);

            if (!dataLoaded)
            {
                Load();
            }
        }

        public override void Update()
        {
            if (state != null)
            {
                state.Update();
            }
        }

        /// <summary>
        /// Chooses the starting state after Load. With no entries the index becomes -1 and no state
        /// is set. A saved index outside Offers starts a fresh search. A valid index resumes
        /// CountDown only while its end tick is still ahead; otherwise the expiry is reported to
        /// analytics and a search starts.
        /// </summary>
        protected virtual void InitializeSpecialOffer()
        {
            var currentDate = DateTime.Now;

            // null check
            if (Offers == null || Offers.Count == 0)
            {
                currentProductIndex = -1;
                return;
            }

            if (currentProductIndex < 0 || currentProductIndex >= Offers.Count)
            {
                state.SetState(State.FindNextSuitableDaily);
            }
            else
            {
                var offer = Offers[currentProductIndex];
                var offerData = offersData[currentProductIndex];

                if (offerData.CountDownTime - currentDate.Ticks <= 0)
                {
                    // currentProductIndex still points at the expired entry here, so GetProduct
                    // names that entry's product in the event.
                    AnalyticsManager.CreateEvent("Purchases", "Special Offer " + GetProduct().ID + " has expired");
                    state.SetState(State.FindNextSuitableDaily);
                }
                else
                {
                    state.SetState(State.CountDown);
                }
            }
        }

        /// <summary>
        /// Stamps the entry's end tick and next-start tick from now. With CustomTime, a 2-hour
        /// countdown and a 1-hour delay set at 10:00 end the offer at 12:00 and allow the entry
        /// again from 13:00, because the delay counts from the countdown's end. Without it, both
        /// ticks become 23:59:59 today.
        /// </summary>
        protected virtual void SetOfferTime(int index)
        {
            var offer = Offers[index];
            var dailyData = offersData[index];

            var currentDate = DateTime.Now;
            if (offer.CustomTime)
            {
                dailyData.CountDownTime = currentDate.Add(offer.CountDownTime.GetTimeSpan()).Ticks;
                dailyData.NextOfferDelay = currentDate.Add(offer.NextOfferDelay.GetTimeSpan() + offer.CountDownTime.GetTimeSpan()).Ticks;
            }
            else
            {
                var inTonight = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
                dailyData.CountDownTime = inTonight.Ticks;
                dailyData.NextOfferDelay = inTonight.Ticks;
            }
        }

        /// <summary>
        /// Picks which ProductIds entry is shown, skipping unknown and purchased products;
        /// CurrentProduct stores the position in ProductIds, not in the filtered list.
        /// </summary>
        protected virtual void SetNewIAPProduct(int index)
        {
            var offer = Offers[index];
            var dailyData = offersData[index];

            // skip if list is empty
            if (offer.ProductIds.Count == 0)
            {
                return;
            }

            var allProducts = new List<ProductOrderInfo>();
            // keep the index here because are we gonna skip other values from IAPs that have been purchased
            for (int iii = 0; iii < offer.ProductIds.Count; iii++)
            {
                var productId = offer.ProductIds[iii];
                var iap = IAPInfo.GetIAPProduct(productId);

                if (iap == null || iap.IsPurchased)
                {
                    continue;
                }

                var orderInfo = new ProductOrderInfo();
                orderInfo.Index     = iii;
                orderInfo.ProductId = productId;
                orderInfo.IAPProduct = iap;
                allProducts.Add(orderInfo);
            }

            // InOrder steps CurrentIndex through the filtered list. Example: ProductIds a, b, c
            // with b purchased leaves positions 0 and 2. CurrentIndex 0 advances to 1, which gives
            // position 2; that becomes CurrentProduct unless it already was, in which case
            // CurrentIndex moves two further, modulo the count.
            switch (offer.ProductOrder)
            {
                case ProductOrder.InOrder:
                    dailyData.CurrentIndex = allProducts.Count == 0 ? 0 : ((dailyData.CurrentIndex + 1) % allProducts.Count);
                    var productIndex = allProducts.Count == 0 ? -1 : allProducts[dailyData.CurrentIndex].Index;
                    if (dailyData.CurrentProduct == productIndex)
                    {
                        dailyData.CurrentIndex = (dailyData.CurrentIndex + 2) % allProducts.Count;
                        dailyData.CurrentProduct = allProducts.Count == 0 ? -1 : allProducts[dailyData.CurrentIndex].Index;
                    }
                    else
                    {
                        dailyData.CurrentProduct = productIndex;
                    }
                    break;

                // The int overload of Random.Range excludes its upper bound, so the pick stays in
                // range. With no products left, CurrentProduct is -1 and GetProduct falls back to
                // DefaultProduct.
                case ProductOrder.Random:
                    dailyData.CurrentProduct = allProducts.Count == 0 ? -1 : allProducts[Mathf.RoundToInt(UnityEngine.Random.Range(0, allProducts.Count))].Index;
                    break;
            }
        }

        /// <summary>
        /// True while the entry may still run; a negative configured EndDay means it never ends.
        /// </summary>
        protected bool CheckEndDay(int index)
        {
            if (Offers[index].EndDay < 0)
            {
                return true;
            }

            // An EndDay of 0 still waits for SetDayCount at the entry's first activation.
            return offersData[index].EndDay == 0 || offersData[index].EndDay > DateTime.Now.Ticks;
        }
        #region Offer search state
        /// <summary>
        /// Skips entries that are for another weekday, have no available product, are marked
        /// Complete, have not started yet or have ended. Among the rest it keeps the one whose
        /// NextOfferDelay is nearest, counting a delay already passed as 0. Only a strictly smaller
        /// wait replaces the pick, so ties go to the lowest index: if entries 1 and 3 are both past
        /// their delay, entry 1 wins. A ready pick gets its day count fixed and goes to
        /// ResetDailyTime, a later pick goes to WaitForDelay, and no match goes to WaitADay.
        /// </summary>
        protected virtual void Begin_FindNextSuitableDaily()
        {
            var time            = DateTime.Now;
            var hasProduct      = false;
            var availableTime   = long.MaxValue;
            var productIndex    = 0;

            // A search in the day's last minute goes straight to WaitADay; a non-custom offer
            // started now would end at 23:59:59, within the minute.
            if (time.Hour == 23 && time.Minute == 59)
            {
                state.SetState(State.WaitADay);
                return;
            }

            for (var iii = 0; iii < Offers.Count; ++iii)
            {
                // Saved data shorter than Offers (entries added after saving) ends the search at the
                // last saved entry.
                if (iii >= offersData.Count)
                {
                    break;
                }

                var offer = Offers[iii];
                var dailyData = offersData[iii];

                if (time.DayOfWeek != offer.Week ||
                    IsProductDisabled(offer.ProductIds) ||
                    dailyData.Complete ||
                    dailyData.StartDay > time.Ticks || !CheckEndDay(iii))
                {
                    continue;
                }

                var ttt = Math.Max(0, dailyData.NextOfferDelay - time.Ticks);
                if (ttt < availableTime)
                {
                    hasProduct = true;
                    availableTime = ttt;
                    productIndex = iii;
                }
            }

            if (hasProduct)
            {
                var offer = Offers[productIndex];
                var dailyData = offersData[productIndex];

                var timeCount = dailyData.NextOfferDelay - time.Ticks;
                if (timeCount <= 0)
                {
                    currentProductIndex = productIndex;
                    SetDayCount(currentProductIndex);
                    state.SetState(State.ResetDailyTime);
                }
                else
                {
                    // No offer runs while waiting, so GetProduct returns DefaultProduct meanwhile.
                    currentProductIndex = -1;
                    nextProductIndex = productIndex;
                    state.SetState(State.WaitForDelay);
                }
            }
            else
            {
                currentProductIndex = -1;
                state.SetState(State.WaitADay);
            }
        }
        #endregion
        #region Waiting delay for next offer
        protected virtual void Begin_WaitForDelay()
        {
            CallNewOfferEvent(this, false);
        }

        /// <summary>
        /// Once the chosen entry's delay passes, it becomes current and gets new times; the weekday
        /// and product checks are not run again here.
        /// </summary>
        protected virtual void Update_WaitForDelay()
        {
            var dailyData = offersData[nextProductIndex];

            if (dailyData.NextOfferDelay - DateTime.Now.Ticks <= 0)
            {
                currentProductIndex = nextProductIndex;
                state.SetState(State.ResetDailyTime);
            }
        }
        #endregion
        #region Reset daily deal's time
        /// <summary>
        /// Times are set before the product is picked, and both are saved before CountDown, so a
        /// restart during the countdown resumes it through InitializeSpecialOffer.
        /// </summary>
        protected virtual void Begin_ResetDailyTime()
        {
            SetOfferTime(currentProductIndex);
            SetNewIAPProduct(currentProductIndex);

            Save();

            state.SetState(State.CountDown);
        }
        #endregion
        #region Special Offer countdown
        protected virtual void Begin_CountDown()
        {
            CallNewOfferEvent(this, true);
        }

        protected virtual void Update_CountDown()
        {
            var dailyData = offersData[currentProductIndex];

            if (dailyData.CountDownTime - DateTime.Now.Ticks <= 0)
            {
                AnalyticsManager.CreateEvent("Purchases", "Special Offer " + GetProduct().ID + " has expired");
                state.SetState(State.FindNextSuitableDaily);
            }
        }
        #endregion
        #region Wait a day for more offers
        /// <summary>
        /// Records today's weekday and tells listeners that no offer is running.
        /// </summary>
        protected virtual void Begin_WaitADay()
        {
            dailyAvailableWeek = DateTime.Now.DayOfWeek;
            CallNewOfferEvent(this, false);
        }

        protected virtual void Update_WaitADay()
        {
            if (DateTime.Now.DayOfWeek != dailyAvailableWeek)
            {
                state.SetState(State.FindNextSuitableDaily);
            }
        }
        #endregion
        /// <summary>
        /// End of the running countdown, or DateTime's default of zero ticks when no offer runs.
        /// </summary>
        public virtual DateTime GetEndTime()
        {
            if (currentProductIndex >= 0)
            {
                return new DateTime(offersData[currentProductIndex].CountDownTime);
            }

            return new DateTime();
        }

        /// <summary>
        /// Time left on the running countdown, clamped to zero once it has passed; zero when no
        /// offer runs.
        /// </summary>
        public virtual TimeSpan GetCountDownTime()
        {
            if (currentProductIndex >= 0)
            {
                var endTime = new DateTime(offersData[currentProductIndex].CountDownTime);
                var difference = endTime.Subtract(DateTime.Now);
                if (difference.Ticks < 0)
                {
                    return new TimeSpan();
                }

                return difference;
            }

            return new TimeSpan();
        }

        /// <summary>
        /// Returns null without IAPInfo. Otherwise it loads on demand, then returns the running
        /// entry's chosen product, or DefaultProduct when none is running or chosen.
        /// </summary>
        public override IAPProduct GetProduct()
        {
            if (IAPInfo == null)
            {
                return null;
            }

            // May be called before Initialize, so it initializes on demand.
            if (!dataLoaded)
            {
                Initialize();
            }

            if (currentProductIndex >= 0 && currentProductIndex < Offers.Count)
            {
                var offer = Offers[currentProductIndex];
                var dailyData = offersData[currentProductIndex];

                if (dailyData.CurrentProduct != -1)
                {
                    // CurrentProduct is a position in ProductIds, as SetNewIAPProduct stores it.
                    return IAPInfo.GetIAPProduct(offer.ProductIds[dailyData.CurrentProduct]);
                }
            }

            return IAPInfo.GetIAPProduct(DefaultProduct);
        }

        /// <summary>
        /// Keys combine the runtime type name with id, so subclasses and offers with different ids
        /// keep separate records; offersData is stored as an XML string.
        /// </summary>
        public virtual void Save()
        {
            var thisType = GetType().Name;

            SecurePlayerPrefs.SetInt(thisType + "_Index_" + id, currentProductIndex);
            SecurePlayerPrefs.SetString(thisType + "_OffersDataList_" + id, SerializeToString.XmlSerializeToString(offersData));

            ZPlayerPrefs.Save();
        }

        public virtual void DeleteSaveData()
        {
            var thisType = GetType().Name;

            ZPlayerPrefs.DeleteKey(thisType + "_Index_" + id);
            ZPlayerPrefs.DeleteKey(thisType + "_OffersDataList_" + id);
        }

        /// <summary>
        /// When deserialization gives null, CreateDailyOffersData builds and saves a fresh list.
        /// dataLoaded is set before InitializeSpecialOffer, so a GetProduct call made there does
        /// not start a second Load.
        /// </summary>
        public virtual void Load()
        {
            var thisType = GetType().Name;

            currentProductIndex = SecurePlayerPrefs.GetInt(thisType + "_Index_" + id, -1);
            offersData = SerializeToString.XmlDeserializeFromString<List<DailyOfferData>>(SecurePlayerPrefs.GetString(thisType + "_OffersDataList_" + id, string.Empty)) ?? CreateDailyOffersData();

            dataLoaded = true;

            InitializeSpecialOffer();
        }

        /// <summary>
        /// Builds one data item per entry with times relative to now. The entry opens StartDay days
        /// from now, so the default of -1 opens it at once. EndDay is stamped here only when
        /// CountDaysAfterActivate is off; otherwise it stays 0 for SetDayCount.
        /// </summary>
        protected virtual List<DailyOfferData> CreateDailyOffersData()
        {
            var instance = new List<DailyOfferData>();
            for (var iii = 0; iii < Offers.Count; iii++)
            {
                var data = new DailyOfferData();

                var offer = Offers[iii];

                if (!offer.CountDaysAfterActivate)
                {
                    data.EndDay = DateTime.Now.AddDays(offer.EndDay).Ticks;
                }
                data.StartDay = DateTime.Now.AddDays(offer.StartDay).Ticks;

                instance.Add(data);
            }

            // The new list is saved at once, so a restart before any offer starts still finds it.
            offersData = instance;
            Save();

            return instance;
        }

        /// <summary>
        /// Fixes an end counted from activation, once: it acts only when CountDaysAfterActivate is
        /// on and EndDay is still 0. Example: EndDay 7, activated on a Monday morning, ends the
        /// entry the next Monday at the same time.
        /// </summary>
        protected void SetDayCount(int index)
        {
            var offer = Offers[index];

            if (offersData[index].EndDay != 0 || !offer.CountDaysAfterActivate)
            {
                return;
            }

            offersData[index].EndDay = DateTime.Now.AddDays(offer.EndDay).Ticks;
        }
    }
}

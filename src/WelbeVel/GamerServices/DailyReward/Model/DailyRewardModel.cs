/*
 * Holds the daily reward state: the day counter, the day limit, the reset flags, the two
 * timestamps, and one claimed flag per day. The flags are stored as XML in SecurePlayerPrefs under
 * "claimedRewards". OnRewardClaimed is static, so every subscriber is called whichever instance
 * raises it. Init subscribes this instance's reload and then runs LoadData. ClaimReward marks a
 * day, saves, and raises the event so the reload and any view refresh run.
 */
using System;
using UnityEngine;
using WelbeVel.Serialize;
using WelbeVel.Utility;

namespace WelbeVel.GamerServices.DailyReward.Model
{
    [Serializable]
    public class DailyRewardModel : IDailyRewardModel
    {
        private int currentDay;
        private int maxDays;
        private bool resetAfterAbsence;
        private bool resetAfterMaxDays;
        private DateTime secureTime;
        private DateTime lastRewardedTime;

        /// <summary>
        /// Indexed by zero-based day. It is sized from maxDays when it is created here.
        /// </summary>
        private bool[] claimedRewards;

        public static Action OnRewardClaimed;

        public void Init()
        {
            // Subscribes before LoadData, so the event LoadData raises also reaches this instance.
            OnRewardClaimed += UpdateRewards;

            LoadData();
        }

        private void OnDisable()
        {
            OnRewardClaimed -= UpdateRewards;
        }

        protected void UpdateRewards()
        {
            // A fresh array is used only when deserialization returns null. maxDays must already
            // be set, or the fallback array is empty. The mediator sets MaxDays before Init for
            // this reason.
            this.claimedRewards = SerializeToString.XmlDeserializeFromString<bool[]>(SecurePlayerPrefs.GetString("claimedRewards", string.Empty)) ?? new bool[maxDays];
        }

        public void LoadData()
        {
            UpdateRewards();
            // Raising the static event runs UpdateRewards again for each subscribed model, along
            // with any view refresh hooked to it.
            if (OnRewardClaimed != null)
                OnRewardClaimed();
        }

        #region Public properties

        public int CurrentDay
        {
            get
            {
                return this.currentDay;
            }
            set
            {
                this.currentDay = value;
            }
        }

        public int MaxDays
        {
            get
            {
                return this.maxDays;
            }
            set
            {
                this.maxDays = value;
            }
        }

        public DateTime SecureTime
        {
            get
            {
                return this.secureTime;
            }
            set
            {
                this.secureTime = value;
            }
        }

        public DateTime LastRewardedTime
        {
            get
            {
                return this.lastRewardedTime;
            }
            set
            {
                this.lastRewardedTime = value;
            }
        }

        public bool ResetAfterAbscence
        {
            get
            {
                return this.resetAfterAbsence;
            }
            set
            {
                this.resetAfterAbsence = value;
            }
        }

        public bool ResetAfterMaxDays
        {
            get
            {
                return this.resetAfterMaxDays;
            }
            set
            {
                this.resetAfterMaxDays = value;
            }
        }

        #endregion Public properties

        #region Public methods

        public void Reset()
        {
            // The new array takes its size from maxDays before maxDays is zeroed below. Example:
            // with MaxDays 7, seven false flags are saved.
            this.claimedRewards = new bool[maxDays];
            SaveClaimedRewards();
            this.currentDay = 0;
            this.lastRewardedTime = DateTime.MinValue;
            this.maxDays = 0;
            this.resetAfterAbsence = false;
            this.resetAfterMaxDays = false;
        }


        public virtual void ClaimReward(int index)
        {
            // Rebuilds a missing array, and Array.Resize keeps existing flags up to the new
            // length, so the array always matches maxDays before marking.
            if (claimedRewards == null)
                claimedRewards = new bool[maxDays];

            if (claimedRewards.Length != maxDays)
                Array.Resize(ref claimedRewards, maxDays);

            // An index at or past the end is not marked, but the array is still saved and the
            // event is still raised.
            if (index < claimedRewards.Length)
                claimedRewards[index] = true;

            SaveClaimedRewards();

            if (OnRewardClaimed != null)
                OnRewardClaimed();
        }

        private void SaveClaimedRewards()
        {
            SecurePlayerPrefs.SetString("claimedRewards", SerializeToString.XmlSerializeToString(claimedRewards));
        }

        public virtual bool RewardClaimed(int index)
        {
            // Out-of-range indexes and a missing array both count as not claimed.
            if (claimedRewards == null || index < 0 || index >= claimedRewards.Length)
                return false;

            return claimedRewards[index];
        }

        #endregion Public methods
    }

}

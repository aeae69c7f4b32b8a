/*
 * A view that waits DelayedCall seconds after Start and then opens RewardMenu through MenuManager
 * if the reward for the day just reached is unclaimed. Its other view methods do nothing, and
 * ClaimReward is declared here but never raised. Awake stores this component in the static
 * Instance, so the last one awakened wins.
 */
using DG.Tweening;
using System;
using UnityEngine;
using WelbeVel.GamerServices.DailyReward.Model;
using WelbeVel.UI;
using WelbeVel.Utility;

namespace WelbeVel.GamerServices.DailyReward.View
{
    public class DailyRewardMessage : MonoBehaviour, IDailyRewardView
    {
        public static DailyRewardMessage Instance;

        IDailyRewardModel model;

        [MenuName]
        public string RewardMenu;

        public float DelayedCall = 2f;

        #region IDailyRewardView implementation

        public IDailyRewardModel Model
        {
            get
            {
                return this.model;
            }
            set
            {
                this.model = value;
            }
        }

        public event Action<int> ClaimReward;

        #endregion

        void Start()
        {
            // The final argument and SetUpdate(true) run the delay on unscaled time, so it still
            // fires while the time scale is 0.
            DOVirtual.DelayedCall(DelayedCall, OnMenuLoaded, true).SetUpdate(true);
        }

        private void OnMenuLoaded()
        {
            // Checks index CurrentDay - 1. Example: on day 3 it checks index 2. On day 0 the index
            // is -1, RewardClaimed returns false, and the menu opens. Model must be assigned
            // before the delay ends.
            if (!this.Model.RewardClaimed(model.CurrentDay - 1))
            {
                if(!this.Model.RewardClaimed(model.CurrentDay - 1))
                    MenuManager.Instance.OpenMenu(RewardMenu, false, false);
            }
        }

        #region IDailyRewardView implementation

        public void SetRewards(RewardModel[] rewardModel)
        {
        }

        public void ShowAvailable()
        {
        }

        public void UpdateView()
        {
        }
        #endregion

        void Awake()
        {
            Instance = this;
        }
    }
}

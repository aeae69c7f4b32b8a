/*
 * A Unity component that builds the daily reward controller, model and service, and takes the view
 * from an IDailyRewardView on the same GameObject. Awake wires the references and starts the parts
 * in the order they need: MaxDays before model.Init so the fallback claimed array has the right
 * size, then model.Init, then controller.Init. OnEnable and OnDisable attach and detach the
 * controller events and the view's refresh on the static model event.
 */
using UnityEngine;
using WelbeVel.GamerServices.DailyReward.Controller;
using WelbeVel.GamerServices.DailyReward.Model;
using WelbeVel.GamerServices.DailyReward.Service;
using WelbeVel.Utility;

namespace WelbeVel.GamerServices.DailyReward.View
{
    public class DailyRewardMediator : MonoBehaviour
    {
        private IDailyRewardController controller;
        private IDailyRewardModel model;
        private IDailyRewardView view;
        private IDailyRewardService service;
        private ILoadSave LoadSave;

        public bool ResetAfterAbscence;
        public bool ResetAfterMaxDays;

        public RewardModel[] Rewards;

        #region Protected Methods

        protected virtual void Awake()
        {
            // Initialize objects.
            this.controller = new DailyRewardController();
            this.model = new DailyRewardModel();
            // Requires a component implementing IDailyRewardView on this GameObject.
            this.view = this.GetComponent<IDailyRewardView>();
            this.service = new DailyRewardService();

            // Set initial references.
            this.model.MaxDays = Rewards.Length;
            this.controller.Model = this.model;
            this.controller.View = this.view;
            this.controller.Service = this.service;
            this.view.Model = this.model;
            // Cards get their click handlers before controller.Init can refresh or show the view.
            this.view.SetRewards(Rewards);
            // Must be set before controller.Init below, whose Load reads through it.
            this.service.LoadSave = new WelbeVel.Utility.PlayerPrefsLoadSave();

            // Added before the model's Init; OnEnable removes it before adding it, so the view
            // holds one.
            DailyRewardModel.OnRewardClaimed += view.UpdateView;

            // Initialize the model for data.
            this.model.Init();

            // Make begin settings.
            this.controller.Init(this.Rewards.Length, this.ResetAfterAbscence, this.ResetAfterMaxDays);
        }

        protected virtual void OnEnable()
        {
            if(this.controller != null)
            {
                // Awake runs before OnEnable, so the controller exists here. Events raised inside
                // controller.Init happen before these subscriptions exist.
                this.controller.OnRewarded += controller_OnRewarded;
                this.controller.OnRewardedResult += controller_OnRewardedResult;
                // Removing before adding keeps exactly one view subscription on re-enable.
                DailyRewardModel.OnRewardClaimed -= view.UpdateView;
                DailyRewardModel.OnRewardClaimed += view.UpdateView;
            }
        }

        protected virtual void OnDisable()
        {
            if(this.controller != null)
            {
                this.controller.OnRewardedResult -= controller_OnRewardedResult;
                this.controller.OnRewarded -= controller_OnRewarded;
                DailyRewardModel.OnRewardClaimed -= view.UpdateView;
            }

            int claimedRewardsCount = 0;
            if (model != null)
            {
                for (int i = 0; i < model.CurrentDay; i++)
                {
                    if (!model.RewardClaimed(i))
                        claimedRewardsCount++;
                }
            }
        }

        #endregion Protected Methods

        #region Event Handlers

        private void controller_OnRewarded(int day)
        {
        }

        private void controller_OnRewardedResult(bool result)
        {
        }

        #endregion Event Handlers
    }
}

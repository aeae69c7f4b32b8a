/*
 * Runs the daily login reward. Init copies the settings into the model, loads the saved day count
 * and last reward time through the service, stamps the model with the device clock, and decides
 * whether a reward is due. When one is due, ShowAvailable calls CheckForReward, which raises
 * OnRewardedResult and then advances CurrentDay through SetRewarded, raises OnRewarded and saves.
 * SetRewarded does this at most once per controller instance. Model, View and Service must all be
 * assigned before Init, because Init uses each of them. Later hour-check events from TimeEvents
 * refresh the view, and they reuse the rewardAvailable value computed in Init.
 */
using DestructionDerby.SpinTheWheel;
using UnityEngine;
using WelbeVel.Garage;
using WelbeVel.GamerServices.DailyReward.Model;
using WelbeVel.GamerServices.DailyReward.Service;
using WelbeVel.GamerServices.DailyReward.View;
using WelbeVel.TimeTools;

namespace WelbeVel.GamerServices.DailyReward.Controller
{
    /// <summary>
    /// DailyRewardController, call CheckForReward 1 time when player enters game
    /// </summary>
    public class DailyRewardController : IDailyRewardController
    {
        /// <summary>
        /// Holds the reward day count, day limit, reset flags and timestamps that this controller
        /// reads and changes.
        /// </summary>
        private IDailyRewardModel model;
        private IDailyRewardView view;
        private IDailyRewardService service;
        /// <summary>
        /// Computed in Init from CheckRewardResult. OnTimeCheck reads it without computing it
        /// again.
        /// </summary>
        private bool rewardAvailable;

        /// <summary>
        /// Turns on the Debug.Log tracing in CheckRewardResult.
        /// </summary>
        private bool DEBUG = false;
        /// <summary>
        /// SetRewarded sets this to false on its first run. CurrentDay can therefore advance only
        /// once per controller instance, even when CheckForReward runs again later.
        /// </summary>
        private bool onlyOnce = true;

        #region Events

        /// <summary>
        /// Raised on every CheckForReward call, with whether a reward was due.
        /// </summary>
        public event System.Action<bool> OnRewardedResult;
        /// <summary>
        /// Raised with the new CurrentDay after it has been incremented.
        /// </summary>
        public event System.Action<int> OnRewarded;

        #endregion Events

        #region Public properties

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

        public IDailyRewardView View
        {
            get
            {
                return this.view;
            }
            set
            {
                this.view = value;
            }
        }

        public IDailyRewardService Service
        {
            get
            {
                return this.service;
            }
            set
            {
                this.service = value;
            }
        }

        public bool RewardAvailable
        {
            get
            {
                return this.rewardAvailable;
            }
            set
            {
                this.rewardAvailable = value;
            }
        }

        #endregion Public properties

        #region Public methods

        public void Init(int maxDays, bool resetAfterAbscence, bool resetAfterMaxDays)
        {
            // The flags and MaxDays go in first, because CheckRewardResult and SetRewarded read
            // them. model.Reset later zeroes MaxDays and clears both flags, and they stay cleared
            // until Init runs again.
            this.model.ResetAfterAbscence = resetAfterAbscence;
            this.model.ResetAfterMaxDays = resetAfterMaxDays;
            this.model.MaxDays = maxDays;

            // Must come before the check, since CheckRewardResult reads the loaded CurrentDay and
            // LastRewardedTime.
            this.Load();

            // CheckSecureTime always returns true, so this block always runs. Its real job is to
            // set SecureTime, which the day difference is measured against.
            if (this.CheckSecureTime())
            {
                this.rewardAvailable = this.CheckRewardResult();
                this.UpdateView();
                if (this.rewardAvailable)
                {
                    // Grants the reward straight away through CheckForReward, then tells the view.
                    this.ShowAvailable();
                }
            }

            // Clicks in the view reach model.ClaimReward directly. Calling Init a second time
            // would add this handler twice.
            this.view.ClaimReward += this.model.ClaimReward;

            WelbeVel.TimeTools.TimeEvents.OnCheckResult += OnTimeCheck;
        }

        /// <summary>
        /// Ignores the argument. It stamps the time again and refreshes the view, and it only
        /// grants a reward if one was already found due in Init.
        /// </summary>
        void OnTimeCheck(HourCheckResult hourCheckResult)
        {
            if (this.CheckSecureTime())
            {
                this.UpdateView();
                if (this.rewardAvailable)
                {
                    this.ShowAvailable();
                }
            }
        }

        public void CheckForReward()
        {
            // Example: on first play CurrentDay is 0, so the check is true. The true result is
            // raised first, then SetRewarded moves the day to 1 and raises OnRewarded(1).
            if (this.CheckRewardResult())
            {
                onRewardedResult(true);
                this.SetRewarded();
            }
            else
            {
                onRewardedResult(false);
            }
        }

        public void Reset()
        {
            // The model reset zeroes CurrentDay and LastRewardedTime. Save then persists day 0
            // together with the current SecureTime.
            this.model.Reset();
            this.Save();
        }

        public void UpdateView()
        {
            this.view.UpdateView();
        }

        public void Load()
        {
            // Copies the persisted values into the model. Nothing is checked here.
            this.model.CurrentDay = this.service.LoadCurrentDay();
            this.model.LastRewardedTime = this.service.LoadLastRewardedDay();
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Save the current reward day and the actual secure time.
        /// </summary>
        public void Save()
        {
            // The timestamp stored is SecureTime, the moment of this check, not the model's
            // LastRewardedTime. That value in memory keeps its loaded date until the next Load.
            this.service.SaveCurrentDay(this.model.CurrentDay);
            this.service.SaveLastRewardedDay(this.model.SecureTime);
        }

        private void ShowAvailable()
        {
            // Runs the reward grant before the view is asked to show availability.
            CheckForReward();
            view.ShowAvailable();
        }

        /// <summary>
        /// Set the secure time to the time on the device.
        /// </summary>
        /// <returns> True or false </returns>
        private bool CheckSecureTime()
        {
            // Reads the device clock. The result is always true.
            this.model.SecureTime = System.DateTime.Now;
            return true;
        }

        private void SetRewarded()
        {
            // Blocks a second increment in the same session. This matters because LastRewardedTime
            // in memory is not moved forward, so CheckRewardResult can stay true on later checks.
            if (!onlyOnce)
                return;
            onlyOnce = false;

            this.model.CurrentDay++;

            onRewarded(this.model.CurrentDay);

            // Example with MaxDays 7: going from day 6 to 7 skips this save. If ResetAfterMaxDays
            // is set, the reset below then saves day 0. If it is not set, the step to 7 is not
            // persisted here.
            if (this.model.CurrentDay < this.model.MaxDays)
            {
                this.Save();
            }

            if (this.model.ResetAfterMaxDays && this.model.CurrentDay >= this.model.MaxDays)
            {
                this.Reset();
            }
        }

        /// <summary>
        /// Null check so raising the event with no subscribers does nothing.
        /// </summary>
        private void onRewarded(int day)
        {
            if (OnRewarded != null)
            {
                OnRewarded.Invoke(day);
            }
        }

        private void onRewardedResult(bool result)
        {
            if (OnRewardedResult != null)
            {
                OnRewardedResult.Invoke(result);
            }
        }

        /// <summary>
        /// Check if we must give a reward to the user.
        /// </summary>
        /// <returns> True or false </returns>
        private bool CheckRewardResult()
        {
            // Returns true when a reward is due. It only reads the model, except in the absence
            // case, which resets and saves.
            if(this.DEBUG)
            {
                UnityEngine.Debug.Log("DailyReward - @CheckForReward");
            }

            //< CASE 1 > -> Reward day 0 = > the player IN NOT YET rewarded in his life.
            if(this.model.CurrentDay == 0)
            {
                if(this.DEBUG)
                {
                    UnityEngine.Debug.Log("RewardDay = 0 so return true.");
                }
                // A player who has never been rewarded always qualifies, whatever the timestamps
                // say.
                return true;
            }

            //< CASE 2 > -> Reward day is above 0, means the player already WAS rewarded in his life.
            if(this.model.CurrentDay > 0)
            {
                if(this.DEBUG)
                {
                    UnityEngine.Debug.Log("RewardDay is above 0, so look futher.");
                }

                // Shouldn't fire, in case it does we still do nothing.
                if(this.model.LastRewardedTime == System.DateTime.MinValue)
                {
                    // MinValue is the default the service returns when nothing is stored.
                    if(this.DEBUG)
                    {
                        UnityEngine.Debug.Log("LastRewardedTime is DateTime.MinValue, so nothing changed. Return false for now!");
                    }
                    return false;
                }

                if(this.model.LastRewardedTime != System.DateTime.MinValue)
                {
                    if(this.DEBUG)
                    {
                        UnityEngine.Debug.Log("LastRewardedTime is not DateTime.MinValue, so look futher.");
                    }
                    // Counts calendar days between the two dates and ignores the time of day.
                    // Example: last reward on the 3rd at 23:50 and now the 4th at 00:10 gives 1.
                    var diffence = (this.model.SecureTime.Date - this.model.LastRewardedTime.Date).Days;

                    if(diffence > 0)
                    {
                        if (this.model.ResetAfterAbscence)
                        {
                            if (this.DEBUG)
                            {
                                UnityEngine.Debug.Log("ResetAfterAbsence is true, so check the difference between the two days: " + diffence);
                            }

                            // With the absence reset on, a gap of exactly 1 day qualifies. A gap
                            // of 2 or more resets progress instead.
                            if(diffence < 2)
                            {
                                if(this.DEBUG)
                                {
                                    UnityEngine.Debug.Log("Difference is less then 2, so its whithin 1 day!");
                                }
                                    return true;
                            }
                            else if(diffence >= 2)
                            {
                                if(this.DEBUG)
                                {
                                    UnityEngine.Debug.Log("Difference is more then 2, so its more then 1 day! Reset progress and reward day one again.");
                                }
                                    // Resets the model and saves, then returns false. After this
                                    // CurrentDay is 0, so the next CheckRewardResult call returns
                                    // true.
                                    this.Reset();
                                    return false;
                            }
                        }
                        if(this.DEBUG)
                        {
                            UnityEngine.Debug.Log("SecureTime DayOfYear is above of LastRewardedTime DayOfYear.");
                        }
                        if(this.DEBUG)
                        {
                            UnityEngine.Debug.Log("SecureTime DayOfYear: " + this.model.SecureTime.DayOfYear.ToString());
                        }
                        if(this.DEBUG)
                        {
                            UnityEngine.Debug.Log("LastRewardedTime DayOfYear: " + this.model.LastRewardedTime.DayOfYear.ToString());
                        }

                            // With the absence reset off, any gap of one day or more qualifies,
                            // however long it is.
                            return true;
                    }

                    // Player already has been rewarded.
                    if(diffence < 0)
                    {
                        // The device date is earlier than the last reward, for example because the
                        // clock was moved back.
                        if(this.DEBUG)
                        {
                            UnityEngine.Debug.Log("SecureTime DayOfYear is under LastRewardedTime DayOfYear.");
                        }
                        if(this.DEBUG)
                        {
                            UnityEngine.Debug.Log("SecureTime DayOfYear: " + this.model.SecureTime.DayOfYear.ToString());
                        }
                        if(this.DEBUG)
                        {
                            UnityEngine.Debug.Log("LastRewardedTime DayOfYear: " + this.model.LastRewardedTime.DayOfYear.ToString());
                        }
                            return false;
                    }

                    if(this.DEBUG)
                    {
                        UnityEngine.Debug.Log("SecureTime DayOfYear is not above or under LastRewardedTime DayOfYear. Maybe its the same.");
                    }
                    if(this.DEBUG)
                    {
                        UnityEngine.Debug.Log("SecureTime DayOfYear: " + this.model.SecureTime.DayOfYear.ToString());
                    }
                    if(this.DEBUG)
                    {
                        UnityEngine.Debug.Log("LastRewardedTime DayOfYear: " + this.model.LastRewardedTime.DayOfYear.ToString());
                    }

                    // Same calendar day as the last reward, so nothing is due.
                    return false;
                }
            }

            if(this.DEBUG)
            {
                UnityEngine.Debug.Log("Don't qualify for a reward!");
            }
            // Reached only when CurrentDay is negative.
            return false;
        }


        #endregion Private methods
    }
}

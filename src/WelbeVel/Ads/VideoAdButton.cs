/*
 * Abstract button that grants a reward after a rewarded video, limited to a fixed number of slots
 * that each refill after WaitTime. Each slot stores the UTC tick at which it becomes usable again,
 * and a slot is free once that tick has passed. Clicking first requires a successful server time
 * check; if none exists yet, one is forced and the ad attempt resumes in TimeResult. After the
 * video, a free slot is stamped with now plus WaitTime and saved. Update drives the countdown
 * image for the slot that will free up soonest.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using WelbeVel.Ads;
using WelbeVel.Serialize;
using WelbeVel.UI;

namespace WelbeVel.Ads
{
    [RequireComponent(typeof(UIButton))]
    public abstract class VideoAdButton : MonoBehaviour
    {
        public TimeHelper.TimeInfo WaitTime = new TimeHelper.TimeInfo(0, 12, 0, 0);
        public int TotalSlots = 3;
        public GameObject NotificationIcon;
        public Image Timer;
		public Text FreeCardsNotificationText;
		
        protected UIButton button;
        /// <summary>
        /// This is static, so every instance shares one array; the most recent Load replaces it for
        /// all of them.
        /// </summary>
        protected static long[] freeSlots;
        protected int freeSlotsCount;
        protected TimeTools.HourCheckResult timeResult;	
		protected float timeCount;
		protected DateTime currentTime;
		protected bool forceTimeUpdate;
		protected int nextAvailableSlot;

        protected virtual void Start()
        {
			timeResult = TimeTools.TimeEvents.GetLastTimeCheck();
            button = GetComponent<UIButton>();
            Load();
            button.onClick.AddListener(ButtonClick);
        }

		protected virtual void OnEnable()
		{
			timeResult = TimeTools.TimeEvents.GetLastTimeCheck();
			TimeTools.TimeEvents.OnCheckResult += TimeResult;
		}

		protected virtual void OnDisable()
		{
			TimeTools.TimeEvents.OnCheckResult -= TimeResult;
		}

        public void UpdateFreeCardsNotification(bool active = true)
        {
			if (active)
			{
				// When active is false, nextAvailableSlot is left unchanged and the counter text
				// is forced to "0".
				nextAvailableSlot = GetNextAvailableSlot();
			}

			int freeNow = GetTotalAvailableSlots();
			
			if(FreeCardsNotificationText != null)
			{
				FreeCardsNotificationText.text = active ? freeNow.ToString() : "0";
			}
			
			// With a verified time, the button works only while a slot is free. Without one it
			// stays clickable, so a click can trigger the time check.
			if(TimeTools.TimeEvents.GetLastTimeCheck().TimeSuccesfullChecked)
			{
				button.Interactable = freeNow != 0;
				NotificationIcon.SetActive(true);
			}
			else 
			{
				button.Interactable = true;
				if(NotificationIcon != null)
				{
					NotificationIcon.SetActive(false);
				}
			}
        }

        public int GetTotalAvailableSlots()
        {
            int count = 0;

            foreach (var slot in freeSlots)
            {
				// This reads the live time source, while GetFreeSlot and GetNextAvailableSlot
				// compare against currentTime, which is cached in Update.
				if(slot < TimeTools.TimeEvents.CurrentUTCTime.Ticks)
                {
                    count++;
                }
            }

            return count;
        }

		protected int GetNextAvailableSlot()
		{
			// This picks the earliest slot still in the future. For example, with slots [0, T+5,
			// T+2] at time T it returns 2. It returns -1 when every slot has already expired.
			long nextTime = long.MaxValue;
			
			int index = -1;
			
			for (int i = 0; i < freeSlots.Length; ++i)
			{
				if(freeSlots[i] > currentTime.Ticks && freeSlots[i] < nextTime)
				{
					nextTime = freeSlots[i];
					index = i;
				}
			}
			
			return index;
		}
		
        protected int GetFreeSlot()
        {
            for (int i = 0; i < freeSlots.Length; i++)
            {
                // The first expired slot in array order is reused. A never-used slot holds 0, so
                // it always counts as expired.
                if (freeSlots[i] < currentTime.Ticks)
                {
                    return i;
                }
            }

            return -1;
        }

        protected bool RegisterSlot()
        {
            var slot = GetFreeSlot();

            if(slot == -1) return false;

            // The slot stays unavailable until currentTime plus WaitTime, and the change is saved
            // right away.
            freeSlots[slot] = currentTime.Add(WaitTime.GetTimeSpan()).Ticks;
			Save();
            UpdateFreeCardsNotification(true);

            return true;
        }

        protected void TryToShowVideoAd()
        {
			if(GetTotalAvailableSlots() == 0)
			{
				string message = I2.Loc.ScriptLocalization.Get("Messages/Video Ad Error");
                if (string.IsNullOrEmpty(message))
                {
                    message = "Unable to show a video ad";
                }

                string messageTitle = I2.Loc.ScriptLocalization.Get("Messages/Error Title");
                if (string.IsNullOrEmpty(messageTitle))
                {
                    messageTitle = "Error";
                }

				MenuManager.Instance.MessageBox(message,messageTitle, MessageType.Okay);
				UpdateFreeCardsNotification();
				return;
			}

            // The reward is granted only from the video's completion callback, and only after the
            // slot has been consumed.
            VideoAdHandler.ShowRewardVideo(() =>
            {
                RegisterSlot();
                GetReward();
            });
        }

        protected abstract void GetReward();

        protected virtual void Load()
        {
            // If nothing is saved, TotalSlots zero-filled entries are created, so every slot
            // starts free. A saved array keeps its own length.
            freeSlots = SerializeToString.XmlDeserializeFromString<long[]>(SecurePlayerPrefs.GetString("FreeCardVideoAdCount", string.Empty)) ?? new long[TotalSlots];
            UpdateFreeCardsNotification();
        }

        protected virtual void Save()
        {
            SecurePlayerPrefs.SetString("FreeCardVideoAdCount", SerializeToString.XmlSerializeToString(freeSlots));
            ZPlayerPrefs.Save();
        }

        protected virtual void ButtonClick()
        {
            // Without a successful check the click is deferred. forceTimeUpdate makes TimeResult
            // retry the ad, or show an error, when the check reports back.
            if (timeResult == null || !timeResult.TimeSuccesfullChecked)
            {
                forceTimeUpdate = true;
				TimeTools.TimeEvents.ForceTimeCheck();
                return;
            }

			TryToShowVideoAd();
        }

		protected void Update()
		{
			timeCount += Time.deltaTime;

			if (timeResult != null)
			{	
				currentTime = TimeTools.TimeEvents.CurrentUTCTime;

				// -1 means no slot is counting down, so the timer is hidden.
				if(nextAvailableSlot != -1)					
				{

					long targetTime = freeSlots[nextAvailableSlot];
					var result = targetTime - currentTime.Ticks;
					// The fill is the remaining ticks clamped to [0, wait], divided by the wait.
					// With a wait of 100 ticks and 25 remaining, the fill is 0.25. Just after
					// registration it is 1.
					Timer.fillAmount =  Mathf.Clamp((float)result,0, (float)WaitTime.GetTimeSpan().Ticks) / WaitTime.GetTimeSpan().Ticks;
					
					// Once the slot expires, the notification is refreshed, which also picks the
					// next slot to count down.
					if(freeSlots[nextAvailableSlot] < currentTime.Ticks)
					{
						Timer.gameObject.SetActive(false);
						UpdateFreeCardsNotification();
					}else
					{
						Timer.gameObject.SetActive(true);
					}
				}
				else if(Timer != null)
				{
					Timer.gameObject.SetActive(false);
				}
			}
		}
		
		protected void TimeResult(TimeTools.HourCheckResult Result)
		{
			// A successful check is stored and refreshes the button. A failure only disables the
			// counter if no successful check has ever been received.
			if (Result.TimeSuccesfullChecked)
			{
				timeResult = Result;
				timeCount = 0;
				UpdateFreeCardsNotification();
			}
			else if (timeResult == null)
			{
                UpdateFreeCardsNotification(false);
			}

			// This continues a click that was deferred in ButtonClick: it shows the ad on success
			// and an error box on failure.
			if (forceTimeUpdate)
			{
				forceTimeUpdate = false;
				if (Result.TimeSuccesfullChecked)
				{
					TryToShowVideoAd();
					return;
				}
				
				string message = I2.Loc.ScriptLocalization.Get("Messages/Video Ad Error");
                if (string.IsNullOrEmpty(message))
                {
                    message = "Unable to show a video ad";
                }

                string messageTitle = I2.Loc.ScriptLocalization.Get("Messages/Error Title");
                if (string.IsNullOrEmpty(messageTitle))
                {
                    messageTitle = "Error";
                }

				MenuManager.Instance.MessageBox(message,messageTitle, MessageType.Okay);
			}
		}
    }
}

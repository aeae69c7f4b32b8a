/*
 * Unity component for one day card in a daily reward menu. It shows the card object that matches
 * the reward state, fills text templates with the card's title, number and amount, and reacts to
 * its button. The click handler is added in OnEnable and removed in OnDisable, so the button only
 * responds while the card is enabled.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using WelbeVel.GamerServices.DailyReward;
using WelbeVel.GamerServices.DailyReward.Model;
using WelbeVel.UI;
using UnityEngine.UI;
using UnityEngine.Events;

namespace WelbeVel.UI
{
    public class DailyCard : MonoBehaviour
    {
        public string Titel;
        public int CardNumber;
        public int Ammount;

        public IDailyRewardModel Model;

        [MenuName]
        public string CloseMenu;
        public float DelayedCloseMenu = 2f;
        [Space]
        public GameObject UnlockedCard;
        public GameObject CurrentCard;
        public GameObject LockedCard;

        public UIButton CurrentButton;

        public PageExpressionInfo[] CardExpression;

        [Space]
        public UnityEvent OnClick;

        protected List<Image> claimEffectImages = new List<Image>();

        protected void Awake()
        {
        }
        protected virtual void OnEnable()
        {
            CurrentButton.onClick.AddListener(ButtonClick);
        }
        protected virtual void OnDisable()
        {
            CurrentButton.onClick.RemoveListener(ButtonClick);
        }
        protected virtual void ButtonClick()
        {
            if (OnClick != null) OnClick.Invoke();
            bool endDays = true;
            // Checks every day before Model.CurrentDay; if all are claimed, the menu named
            // CloseMenu closes after DelayedCloseMenu seconds. For example, CurrentDay 3 checks
            // days 0, 1 and 2. With CurrentDay 0 the loop never runs, endDays stays true and the
            // menu still closes.
            for (int index = 0;  index < Model.CurrentDay; ++index)
            {
                if (!Model.RewardClaimed(Mathf.Max(index, 0))) endDays = false;
            }
            if (endDays) DOVirtual.DelayedCall(DelayedCloseMenu, () => MenuManager.Instance.CloseMenu(CloseMenu));
        }

        public virtual void SetPageText(PageExpressionInfo pageExpressionInfo)
        {
            if (pageExpressionInfo == null) return;
            if (pageExpressionInfo.PageText == null) return;
            // Placeholders are swapped literally, one token at a time, and {Localise} becomes the
            // localized text for a fixed key.
            string text = pageExpressionInfo.PageExpression.Replace("{Titel}", Titel);
            text = text.Replace("{CardNumber}", CardNumber.ToString());
            text = text.Replace("{Ammount}", Ammount.ToString());
            text = text.Replace("{Localise}", I2.Loc.ScriptLocalization.Get("Daily Rewards/" + "Day Button"));
            pageExpressionInfo.PageText.text = text;
        }

        public virtual void SetPageText()
        {
            foreach (var item in CardExpression)
            {
                SetPageText(item);
            }
        }

        public virtual void SetButtonState(RewardState state)
        {
            // Each card object is optional; a missing one is skipped and every present one that
            // doesn't match the state is hidden.
            if (UnlockedCard != null) UnlockedCard.SetActive(state == RewardState.Unlocked);
            if (CurrentCard != null) CurrentCard.SetActive(state == RewardState.Current);
            if (LockedCard != null) LockedCard.SetActive(state == RewardState.Locked);
        }
    }
}

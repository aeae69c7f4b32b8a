/*
 * A view with one card per reward day. SetRewards fills each card from a RewardModel and hooks its
 * click. OnClick marks that day claimed in the model and then pays out according to RewardType.
 * UpdateView marks each card as Unlocked once claimed, Current once its day is reached but
 * unclaimed, or Locked.
 */
using DestructionDerby.SpinTheWheel;
using System;
using UnityEngine;
using UnityEngine.Events;
using WelbeVel.Garage;
using WelbeVel.GamerServices.DailyReward.Model;
using WelbeVel.Serialize;
using WelbeVel.UI;
using WelbeVel.Utility;

namespace WelbeVel.GamerServices.DailyReward.View
{
    public class DailyRewardUI : MonoBehaviour, IDailyRewardView
    {
        public DailyCard[] dailyCards;
        IDailyRewardModel model;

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

        public void SetRewards(RewardModel[] rewards)
        {
            // dailyCards must have at least as many entries as rewards. Each call adds more
            // listeners to the cards.
            for (int i = 0; i < rewards.Length; i++)
            {
                RewardModel reward = rewards[i];

                dailyCards[i].CardNumber = i + 1;
                dailyCards[i].Titel = reward.Name;
                dailyCards[i].Ammount = reward.Amount;

                dailyCards[i].SetPageText();

                // The copy gives each lambda its own index. The for loop variable is shared across
                // iterations and would read as rewards.Length when clicked.
                int tempInt = i;
                dailyCards[i].OnClick.AddListener(() => { OnClick(tempInt, reward);  });
            }
        }

        public void OnClick(int index, RewardModel reward)
        {
            // Claiming saves and raises OnRewardClaimed, so views subscribed to it refresh before
            // the payout below. Reward types not listed are claimed without any payout.
            model.ClaimReward(index);

            switch (reward.RewardType)
            {
                case RewardType.Money:
                    {
                        Account.Instance.SoftCurrency += reward.Amount;
                    }
                    break;

                case RewardType.Gold:
                {
                    Account.Instance.HardCurrency += reward.Amount;
                }
                break;

                case RewardType.Ship1:
                {

                    FreeShip1(reward.ShipName);
                }
                break;
            }
        }

        public void FreeShip1(string ShipName)
        {
            ShipStats ss = CharacterShip.CreateDefaultShipsStats(true);
            ss.Unlocked = true;
            // Writes default stats marked unlocked under ShipName + "_Stats".
            SecurePlayerPrefs.SetString(ShipName + "_Stats", SerializeToString.XmlSerializeToString<ShipStats>(ss));
            ZPlayerPrefs.Save();
            // Only when the "Shop" garage exists as a GarageMenu is the matching item found by
            // ShipID and marked as purchased.
            GarageMenu garage = ItemSelect<GaragePlayer>.GetInstance("Shop") as GarageMenu;
            if (garage != null)
            {
                int itemIndex = garage.Items.FindIndex(delegate (GaragePlayer x)
                {
                    return x.ShipID == ShipName;
                });
                if (itemIndex != -1)
                {
                    garage.ItemPurchased(itemIndex);
                    garage.Items[itemIndex].ShipStatsChanged();
                }
            }
        }

        public void ShowAvailable()
        {
            UpdateView();
        }

        public void UpdateView()
        {
            for (int i = 0; i < dailyCards.Length; i++)
            {
                // Zero-based index of the latest day reached. Example: CurrentDay 3 with only
                // index 0 claimed gives card 0 Unlocked, cards 1 and 2 Current, and cards 3 and up
                // Locked, so earlier unclaimed days stay claimable.
                int currentDay = model.CurrentDay - 1;
                dailyCards[i].Model = this.Model;
                
                if (model.RewardClaimed(i))
                    dailyCards[i].SetButtonState(RewardState.Unlocked);
                
                else if (currentDay >= i)
                    dailyCards[i].SetButtonState(RewardState.Current);
                else dailyCards[i].SetButtonState(RewardState.Locked);
            }
        }
    }
}

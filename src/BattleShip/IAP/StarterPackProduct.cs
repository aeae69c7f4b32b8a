/*
 * Grants a bundle on purchase: both currencies plus each listed special power amount. It then
 * saves the account once and raises its change notification.
 */
using UnityEngine;

using WelbeVel.IAP.Products;
using WelbeVel.Serialize;

namespace BattleShip.IAP
{
    /// <summary>
    /// Inspector-editable pair of a special power type and how many of it the pack gives.
    /// </summary>
    [System.Serializable]
    public class SpecialPowerItem
    {
        public SpecialType SpecialType;
        public int Amount;
    }

    public class StarterPackProduct : DefaultProduct
    {
        [Header("Amount")]
        public int HardCurrency;
        public int SoftCurrency;

        public SpecialPowerItem[] SpecialPowerItems;

        protected override void ProductPurchase()
        {
            Account.Instance.HardCurrency += HardCurrency;
            Account.Instance.SoftCurrency += SoftCurrency;

            foreach(var item in SpecialPowerItems)
            {
                Account.Instance.SpecialPowerAmounts[item.SpecialType] += item.Amount;
            }

            Account.Instance.Save();

            Account.Instance.AccountChanged();
        }
    }
}

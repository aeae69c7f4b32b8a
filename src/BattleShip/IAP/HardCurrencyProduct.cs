/*
 * When this product is bought, it adds the configured Amount to the account's hard currency
 * balance.
 */
using UnityEngine;

using WelbeVel.IAP.Products;

namespace BattleShip.IAP
{
    public class HardCurrencyProduct : DefaultProduct
    {
        [Header("Money")]
        public int Amount;

        protected override void ProductPurchase()
        {
            Account.Instance.HardCurrency += Amount;
        }
    }
}

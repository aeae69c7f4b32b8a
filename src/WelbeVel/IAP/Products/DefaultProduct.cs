namespace WelbeVel.IAP.Products
{
    using System;
    using UnityEngine;
    using UnityEngine.Purchasing;

    /// <summary>
    /// Product with the texts and sprite the shop buttons show.
    /// </summary>
    public class DefaultProduct : IAPProduct
    {
        [Header("UI")]
        public bool ShowUI = true;
        public float Price;
        public string Titel;
        [TextArea]
        public string Description;
        public Sprite Sprite;

        /// <summary>
        /// The store answers with the product's price string, title and description.
        /// </summary>
        public virtual void GetProductMetadata(Action<ProductMetadata> callback)
        {
            callback(Billing.BillingService.GetProductMetadata((decimal)Price, Titel, Description));
        }
    }
}

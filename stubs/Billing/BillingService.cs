// Billing-service stand-in (the app store, not rebuilt): every purchase is answered unpaid and nothing is restored; only a test's own MarkNextPurchasePaid call makes one purchase paid.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Purchasing;

namespace Billing
{
    public static class BillingService
    {
        public const string UnpaidReason = "Payment declined";

        static readonly List<string> paidNext = new List<string>();

        static BillingService()
        {
            // A reset of the engine (between tests) drops marks no purchase used.
            UnityEngine.EngineLoop.OnReset += paidNext.Clear;
        }

        /// <summary>
        /// Test hook: the next purchase of this product id is answered paid (once).
        /// </summary>
        public static void MarkNextPurchasePaid(string productId)
        {
            paidNext.Add(productId);
        }

        /// <summary>
        /// Answers through onResult(paid, failureReason).
        /// </summary>
        public static void Purchase(string productId, Action<bool, string> onResult)
        {
            bool paid = paidNext.Remove(productId);
            onResult(paid, paid ? string.Empty : UnpaidReason);
        }

        /// <summary>
        /// The ids the store restores: none.
        /// </summary>
        public static void RestorePurchases(Action<string[]> onRestored)
        {
            onRestored(new string[0]);
        }

        public static ProductMetadata GetProductMetadata(decimal price, string title, string description)
        {
            return new ProductMetadata(price.ToString("C", CultureInfo.GetCultureInfo("en-US")), title, description, "USD", price);
        }
    }
}

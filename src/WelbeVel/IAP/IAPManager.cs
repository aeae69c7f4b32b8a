namespace WelbeVel.IAP
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;
    using IAP.Products;
    using IAP.SpecialOffers;

    /// <summary>
    /// Knows the game's products (listed in IAPInfo or placed as components under this object)
    /// and special offers, and buys through the store, raising OnPurchase or OnFail.
    /// </summary>
    public class IAPManager : Singleton<IAPManager>
    {
        [Serializable]
        public class PurchaseEvent : UnityEvent<IAPProduct> { }

        [Serializable]
        public class FailEvent : UnityEvent<string, IAPProduct> { }

        public IAPInfo IAPInfo = new IAPInfo();
        public List<SpecialOfferBase> SpecialOffers = new List<SpecialOfferBase>();

        public PurchaseEvent OnPurchase = new PurchaseEvent();
        public FailEvent OnFail = new FailEvent();

        protected List<SpecialOfferBase> initializedOffers = new List<SpecialOfferBase>();

        protected override void Ini()
        {
            base.Ini();
            FindProducts();
            InitializeOffers();
        }

        protected virtual void Update()
        {
            foreach (var offer in initializedOffers)
            {
                offer.Update();
            }
        }

        protected void FindProducts()
        {
            foreach (var product in GetComponentsInChildren<IAPProduct>(true))
            {
                if (!IAPInfo.Products.Contains(product))
                    IAPInfo.Products.Add(product);
            }
        }

        /// <summary>
        /// Offers get the product list before they initialize, because they look products up.
        /// </summary>
        protected void InitializeOffers()
        {
            foreach (var offer in SpecialOffers)
            {
                if (offer == null || initializedOffers.Contains(offer))
                    continue;

                FindProducts();
                offer.IAPInfo = IAPInfo;
                initializedOffers.Add(offer);
                offer.Initialize();
            }
        }

        public List<IAPProduct> GetAllProducts()
        {
            FindProducts();
            return IAPInfo.Products;
        }

        public List<SpecialOfferBase> GetSpecialOffers()
        {
            InitializeOffers();
            return SpecialOffers;
        }

        public IAPProduct GetProduct(string id)
        {
            FindProducts();
            return IAPInfo.GetIAPProduct(id);
        }

        /// <summary>
        /// A paid answer grants the product before OnPurchase is raised; any other answer raises
        /// OnFail with the store's reason and grants nothing.
        /// </summary>
        public void BuyProduct(IAPProduct product)
        {
            Billing.BillingService.Purchase(product.ID, (paid, reason) =>
            {
                if (paid)
                {
                    product.ProcessPurchase();
                    OnPurchase.Invoke(product);
                }
                else
                {
                    OnFail.Invoke(reason, product);
                }
            });
        }

        public void RestorePurchases()
        {
            Billing.BillingService.RestorePurchases(ids =>
            {
                foreach (var id in ids)
                {
                    var product = GetProduct(id);
                    if (product != null && !product.IsPurchased)
                    {
                        product.ProcessPurchase();
                        OnPurchase.Invoke(product);
                    }
                }
            });
        }
    }
}

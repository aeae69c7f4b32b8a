/*
 * Base for special-offer assets. Subclasses supply Initialize, GetProduct and IsSpecialOffer, and
 * report offer changes through OnNewOffer. The product checks ask IAPInfo whether a product exists
 * and whether it has been purchased.
 */
namespace WelbeVel.IAP.SpecialOffers
{ 
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using IAP.Products;

    public abstract class SpecialOfferBase : ScriptableObject, IProduct
    {
        public abstract bool IsSpecialOffer { get; protected set; }

        [SerializeField]
        protected string id;
        public string ID { get { return id; } set { id = value; } }

        [System.NonSerialized]
        public IAPInfo IAPInfo;

        public delegate void OfferEventHandler(SpecialOfferBase specialOffer, bool isSpecialOffer);
        protected event OfferEventHandler onNewOffer;
        public event OfferEventHandler OnNewOffer
        {
            add
            {
                // Adding the same handler twice leaves one subscription, so it runs once per
                // event.
                if (onNewOffer == null || !onNewOffer.GetInvocationList().Contains(value))
                {
                    onNewOffer += value;
                }
            }

            remove
            {
                onNewOffer -= value;
            }
        }

        /// <summary>
        /// True when the list is null or empty, or when every ID is unknown or purchased; one
        /// available product makes it false.
        /// </summary>
        protected bool IsProductDisabled(List<string> ProductIds)
        {
            if (ProductIds == null)
            {
                return true;
            }

            bool disabled = true;
            foreach (var productID in ProductIds)
            {
                if (!IsProductDisabled(productID) && disabled)
                {
                    disabled = false;
                }
            }

            return disabled;
        }

        protected bool IsProductDisabled(string ProductId)
        {
            var iap = IAPInfo.GetIAPProduct(ProductId);

            if (iap == null)
            {
                return true;
            }

            return iap.IsPurchased;
        }

        protected void CallNewOfferEvent(SpecialOfferBase specialOffer, bool isSpecialOffer)
        {
            if (onNewOffer != null)
            {
                onNewOffer(specialOffer, isSpecialOffer);
            }
        }

        public abstract void Initialize();

        public virtual void Update()
        {
            
        }

        /// <summary>
        /// Casts to T, which throws if the product is not a T; the result is still typed as
        /// IAPProduct.
        /// </summary>
        public IAPProduct GetProduct<T>() where T : IAPProduct
        {
            return (T)GetProduct();
        }

        public abstract IAPProduct GetProduct();
    }
}

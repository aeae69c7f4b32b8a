/*
 * Picks one special offer at random from those whose product exists and is not yet purchased, and
 * shows it through the inherited special-offer button logic. When there is more than one
 * candidate, it picks again until the index differs from the previous pick. The chosen offer's
 * OnNewOffer event is hooked to refresh the button, and it is unhooked again in OnDisable.
 */
namespace WelbeVel.IAP.SpecialOffers.UI
{
    using System.Collections.Generic;
    using UnityEngine;
    using WelbeVel.IAP.Products;
    using WelbeVel.IAP.UI;

    /// <summary>
    /// Displays a randomly chosen special offer whose product has not been purchased yet.
    /// </summary>
    [IAPProductMenu(typeof(SpecialOfferBase), true)]
    public class IAPButtonRandomSpecialOffer : IAPButtonCurrentSpecialOffer
    {
        /// <summary>
        /// Stores the index into the candidate list from the previous pick, not an offer reference.
        /// Because it starts at 0, the first pick among several candidates is never index 0.
        /// </summary>
        int lastOffer = 0;

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void SetSpecialOffer()
        {
            List<SpecialOfferBase> notPurchasedOffers = new List<SpecialOfferBase>();
            foreach (SpecialOfferBase offerProduct in Singleton<IAPManager>.Instance.GetSpecialOffers())
            {
                if (offerProduct != null)
                {
                    IAPProduct p = offerProduct.GetProduct();
                    if (p != null && !p.IsPurchased)
                        notPurchasedOffers.Add(offerProduct);
                }
            }

            if (notPurchasedOffers.Count > 0)
            {
                int randID = 0;
                randID = Random.Range(0, notPurchasedOffers.Count);

                // With a single candidate the reroll loop could never leave index 0, so it is
                // skipped and lastOffer stays unchanged.
                if (notPurchasedOffers.Count > 1)
                {
                    while (randID == lastOffer)
                        randID = Random.Range(0, notPurchasedOffers.Count);

                    lastOffer = randID;
                }

                specialOfferBase = notPurchasedOffers[randID];
            }

            // If no candidate was found, specialOfferBase keeps its earlier value, and the offer
            // object is hidden only when that value is null.
            if (specialOfferBase != null)
            {
                // Subscribe to SpecialOffer events
                specialOfferBase.OnNewOffer += SetButtonInformation;
                SetButtonInformation(specialOfferBase, specialOfferBase.IsSpecialOffer);
            }
            else
                SpecialOfferGameObject.SetActive(false);
        }


        /// <summary>
        /// This matches the OnNewOffer subscription made in SetSpecialOffer.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();

            if (specialOfferBase != null)
                specialOfferBase.OnNewOffer -= SetButtonInformation;
        }
    }
}

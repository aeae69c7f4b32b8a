namespace WelbeVel.IAP.SpecialOffers.UI
{
    using UnityEngine;

    /// <summary>
    /// Shows the special offer that is running now and follows it as offers change;
    /// SpecialOfferGameObject is shown only while the offer runs.
    /// </summary>
    public class IAPButtonCurrentSpecialOffer : IAPButtonSpecialOffer
    {
        public GameObject SpecialOfferGameObject;

        protected SpecialOfferBase specialOfferBase;

        protected override void OnEnable()
        {
            base.OnEnable();
            SetSpecialOffer();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (specialOfferBase != null)
                specialOfferBase.OnNewOffer -= SetButtonInformation;
        }

        /// <summary>
        /// Picks the first offer that runs now, else the first offer; with no offer at all the
        /// previous one is kept.
        /// </summary>
        protected virtual void SetSpecialOffer()
        {
            SpecialOfferBase current = null;
            foreach (SpecialOfferBase offer in Singleton<IAPManager>.Instance.GetSpecialOffers())
            {
                if (offer != null && (current == null || offer.IsSpecialOffer && !current.IsSpecialOffer))
                    current = offer;
            }

            if (current != null)
                specialOfferBase = current;

            if (specialOfferBase != null)
            {
                specialOfferBase.OnNewOffer += SetButtonInformation;
                SetButtonInformation(specialOfferBase, specialOfferBase.IsSpecialOffer);
            }
            else
                SpecialOfferGameObject.SetActive(false);
        }

        protected void SetButtonInformation(SpecialOfferBase specialOffer, bool isSpecialOffer)
        {
            if (isSpecialOffer)
                SetProduct(specialOffer.GetProduct());

            SpecialOfferGameObject.SetActive(isSpecialOffer);
        }
    }
}

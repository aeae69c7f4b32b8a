/*
 * Drives a purchase button for a DefaultProduct. When a product is assigned, it fills the price,
 * title and description texts from store metadata and sets the image sprite. It enables, disables
 * or hides the button depending on whether the product is purchased. OnEnable, SetButtonState and
 * OnDisable add and remove a listener on IAPManager's OnPurchase event, so only unpurchased
 * buttons react to purchases.
 */
namespace WelbeVel.IAP.UI
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Purchasing;
    using WelbeVel.IAP.Products;

    [IAPProductMenu(typeof(DefaultProduct))]
    [RequireComponent(typeof(WelbeVel.UI.UIButton))]
    public class IAPButtonDefault : IAPButton
    {
        protected WelbeVel.UI.UIButton button;

        [Header("IAP Info")]
        public Text PriceText;
        public Text TitleText;
        public Text DescriptionText;
        public Image Image;

        protected override void Awake()
        {
            // The button is cached before base.Awake runs, because SetButtonState dereferences it.
            button = GetComponent<WelbeVel.UI.UIButton>();
            base.Awake();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            if (IAPProduct != null)
            {
                SetButtonState(!IAPProduct.IsPurchased);

                if (!IAPProduct.IsPurchased)
                    Singleton<IAPManager>.Instance.OnPurchase.AddListener(OnProductPurchase);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            Singleton<IAPManager>.Instance.OnPurchase.RemoveListener(OnProductPurchase);
        }

        public override void SetProduct(string id)
        {
            base.SetProduct(id);

            // An empty id leaves the labels untouched.
            if (id == string.Empty)
                return;

            SetButtonInfo();
        }

        public override void SetProduct(IAPProduct product)
        {
            base.SetProduct(product);

            if (product == null)
                return;


            SetButtonInfo();
        }

        protected virtual void SetButtonInfo()
        {
            // This is a direct cast, so a product of another IAPProduct type throws
            // InvalidCastException; the null check only catches an unset product.
            DefaultProduct p = (DefaultProduct)IAPProduct;
            if (p == null)
                return;

            // The label texts are filled by SetProductInfo, which is passed as the callback that
            // receives the metadata.
            p.GetProductMetadata(SetProductInfo);


            if (Image != null && p.Sprite != null)
                Image.sprite = p.Sprite;
        }

        public virtual void SetProductInfo(ProductMetadata metadata)
        {
            if (PriceText != null)
                PriceText.text = metadata.localizedPriceString;
            if (TitleText != null)
                TitleText.text = metadata.localizedTitle;
            if (DescriptionText != null)
                DescriptionText.text = metadata.localizedDescription;
        }

        /// <summary>
        /// When the product is purchased, this passes false, which disables or hides the button and
        /// drops the OnPurchase listener.
        /// </summary>
        public override void ProductPurchase()
        {
            if (IAPProduct != null)
                SetButtonState(!IAPProduct.IsPurchased);
        }

        public override void SetButtonState(bool value)
        {
            // DisableObject hides the whole GameObject, while DisableInteractable only blocks
            // clicks. Any other state leaves the button alone but still updates the listener
            // below.
            switch (ProductPurchaseState)
            {
                case ButtonState.DisableObject:
                    button.Interactable = value;
                    gameObject.SetActive(value);
                    break;
                case ButtonState.DisableInteractable:
                    button.Interactable = value;
                    break;
            }

            // The listener is kept only while the button is purchasable, so a purchased button
            // stops receiving OnPurchase.
            if (value)
                Singleton<IAPManager>.Instance.OnPurchase.AddListener(OnProductPurchase);
            else
                Singleton<IAPManager>.Instance.OnPurchase.RemoveListener(OnProductPurchase);
        }
    }
}

namespace WelbeVel.IAP.UI
{
    using UnityEngine;
    using WelbeVel.IAP.Products;

    /// <summary>
    /// Button that buys one product through IAPManager when its UIButton is clicked; setting a
    /// product sets the button state from whether it is bought.
    /// </summary>
    public abstract class IAPButton : MonoBehaviour
    {
        /// <summary>
        /// What happens to the button once its product is bought: DisableObject hides it,
        /// DisableInteractable locks it, Nothing leaves it (for products bought again and again).
        /// </summary>
        public enum ButtonState
        {
            Nothing,
            DisableObject,
            DisableInteractable
        }

        [IAPProductsName]
        public string ProductId;
        public ButtonState ProductPurchaseState = ButtonState.DisableObject;

        public IAPProduct IAPProduct { get; protected set; }

        protected virtual void Awake()
        {
            var uiButton = GetComponent<WelbeVel.UI.UIButton>();
            if (uiButton != null)
                uiButton.onClick.AddListener(Purchase);

            if (!string.IsNullOrEmpty(ProductId))
                SetProduct(ProductId);
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        public virtual void SetProduct(string id)
        {
            ProductId = id;
            IAPProduct = string.IsNullOrEmpty(id) ? null : Singleton<IAPManager>.Instance.GetProduct(id);

            if (IAPProduct != null)
                SetButtonState(!IAPProduct.IsPurchased);
        }

        public virtual void SetProduct(IAPProduct product)
        {
            IAPProduct = product;
            ProductId = product != null ? product.ID : string.Empty;

            if (IAPProduct != null)
                SetButtonState(!IAPProduct.IsPurchased);
        }

        public virtual void Purchase()
        {
            if (IAPProduct != null)
                Singleton<IAPManager>.Instance.BuyProduct(IAPProduct);
        }

        /// <summary>
        /// Listener of IAPManager.OnPurchase; reacts only to this button's product.
        /// </summary>
        protected void OnProductPurchase(IAPProduct product)
        {
            if (product == IAPProduct)
                ProductPurchase();
        }

        public abstract void ProductPurchase();

        public abstract void SetButtonState(bool value);
    }
}

/*
 * Listens to the IAPManager purchase events and turns each into a message box: a localized success
 * text titled with the product name on success, or the raw error text on failure. A successful
 * purchase also clears the account's ad flag, whether or not a message could be shown.
 */
using WelbeVel.IAP;
using WelbeVel.IAP.Products;
using UnityEngine;

namespace WelbeVel.IAP.UI
{
    [RequireComponent(typeof(IAPManager))]
    public class IAPMessage : MonoBehaviour
    {
        protected void Start()
        {
            IAPManager.Instance.OnPurchase.AddListener(ProductPurchase);
            IAPManager.Instance.OnFail.AddListener(FailPurchaseProduct);
        }

        protected void ProductPurchase(IAPProduct product)
        {

            DefaultProduct productName = (DefaultProduct)product;
            string name = "IAP Product";
            if (productName != null)
                name = productName.Titel;

            if (WelbeVel.UI.MenuManager.Instance != null)
            {
                string okayMessage = I2.Loc.ScriptLocalization.Get("Messages/Purchase Success Text");
                if (string.IsNullOrEmpty(okayMessage))
                    okayMessage = "Successfully purchased product ";

                // The localized purchase title is used only when the product title is an empty
                // string; a null title is passed through as it is.
                string titelmessage = name == string.Empty ? I2.Loc.ScriptLocalization.Get("Messages/Purchase Title") : name;

                WelbeVel.UI.MenuManager.Instance.MessageBox(okayMessage, titelmessage,
                    WelbeVel.UI.MessageType.Okay, null, null);
            }

            Account.Instance.CanShowAd = false;
        }
        protected void FailPurchaseProduct(string errorMessage, IAPProduct product)
        {
            if (WelbeVel.UI.MenuManager.Instance != null)
            {
                WelbeVel.UI.MenuManager.Instance.MessageBox(errorMessage, "IAP Error",
                    WelbeVel.UI.MessageType.Okay, null, null);
            }
        }

    }
}

namespace WelbeVel.IAP.Products
{
    using UnityEngine;

    /// <summary>
    /// A store product; whether it was bought is kept in the saved prefs under its id.
    /// </summary>
    public class IAPProduct : MonoBehaviour
    {
        [SerializeField]
        protected string id;
        public string ID { get { return id; } set { id = value; } }

        public bool IsPurchased
        {
            get { return SecurePlayerPrefs.GetInt("IAP_" + id + "_Purchased", 0) == 1; }
            protected set
            {
                SecurePlayerPrefs.SetInt("IAP_" + id + "_Purchased", value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Called by IAPManager once the store answers paid (or restores): marks the product
        /// bought and grants it.
        /// </summary>
        public void ProcessPurchase()
        {
            IsPurchased = true;
            ProductPurchase();
        }

        protected virtual void ProductPurchase()
        {
        }
    }
}

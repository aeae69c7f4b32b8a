namespace WelbeVel.IAP
{
    using System;
    using System.Collections.Generic;
    using IAP.Products;

    /// <summary>
    /// The products IAPManager knows, looked up by id.
    /// </summary>
    [Serializable]
    public class IAPInfo
    {
        public List<IAPProduct> Products = new List<IAPProduct>();

        public IAPProduct GetIAPProduct(string id)
        {
            return Products.Find(x => x != null && x.ID == id);
        }
    }
}

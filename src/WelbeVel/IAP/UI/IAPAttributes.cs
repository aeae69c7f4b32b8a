namespace WelbeVel.IAP.UI
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Marks which product type an IAP button offers in the editor menu.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class IAPProductMenuAttribute : Attribute
    {
        public IAPProductMenuAttribute(Type productType, bool specialOffer = false)
        {
        }
    }

    /// <summary>
    /// Shows a string field as a choice of product type names.
    /// </summary>
    public class IAPTypeAttribute : PropertyAttribute
    {
    }

    /// <summary>
    /// Shows a string field as a choice of product ids.
    /// </summary>
    public class IAPProductsNameAttribute : PropertyAttribute
    {
    }
}

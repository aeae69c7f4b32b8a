/*
 * Fills a parent transform with purchase buttons at Start. It collects each product from the
 * IAPManager singleton that is a DefaultProduct with ShowUI set, and keeps those whose runtime
 * type is listed in Types, or all of them when Types is empty. It sorts them by the chosen
 * property and direction and instantiates Prefab once per product. Each new button is named after
 * its product ID and handed that product.
 */
namespace WelbeVel.IAP.UI
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using UnityEngine;
    using WelbeVel.Utility;

    public class IAPLoadUIPrefabs : MonoBehaviour
    {
        /// <summary>
        /// Type names resolved with Type.GetType; a name it cannot resolve yields null and matches
        /// no product.
        /// </summary>
        [IAPType]
        public string[] Types;

        public enum OrderPropertyType
        {
            Price, Name, Id
        }

        public OrderPropertyType OrderProperty;

        public enum OrderByType
        {
            Ascend, Descend
        }

        public OrderByType OrderBy;

        public GameObject Prefab;
        public Transform SpawnParent;

        protected virtual void Start()
        {
            if (Prefab == null)
            {
                Debug.LogError("IAPButtonPrefab is NULL");
                return;
            }

            // With no parent set, buttons go under this object.
            if (SpawnParent == null)
            {
                SpawnParent = transform;
            }

            var types = new Type[Types.Length];
            for (var iii = 0; iii < Types.Length; ++iii)
            {
                types[iii] = Type.GetType(Types[iii]);
            }

            var allProducts = Singleton<IAPManager>.Instance.GetAllProducts();
            var products = new List<Products.DefaultProduct>();

            foreach (var iap in allProducts)
            {
                var defaultProduct = (iap as Products.DefaultProduct);

                // A product that is not a DefaultProduct has no button texts and is left out.
                if (defaultProduct != null && defaultProduct.ShowUI)
                {
                    if (Types.Length == 0)
                    {
                        products.Add(defaultProduct);
                    }
                    else if (UtilityFunctions.Contains(types, iap.GetType()))
                    {
                        products.Add(defaultProduct);
                    }
                    
                }
            }

            products = OrderList(products);

            foreach (var product in products)
            {
                CreateIAPButton(product);
            }
        }

        /// <summary>
        /// Returns a new sorted list for each known property and direction. LINQ's ordering is
        /// stable, so equal keys keep IAPManager's order. Name sorts by the Unity object name and
        /// Id by product ID, both with the default string comparison. Any other combination returns
        /// the input unchanged.
        /// </summary>
        protected virtual List<Products.DefaultProduct> OrderList(List<Products.DefaultProduct> products)
        {
            switch (OrderBy)
            {
                case OrderByType.Ascend:
                    switch (OrderProperty)
                    {
                        case OrderPropertyType.Price:
                            return products.OrderBy(x => x.Price).ToList();

                        case OrderPropertyType.Name:
                            return products.OrderBy(x => x.name).ToList();

                        case OrderPropertyType.Id:
                            return products.OrderBy(x => x.ID).ToList();
                    }
                    break;
                case OrderByType.Descend:
                    switch (OrderProperty)
                    {
                        case OrderPropertyType.Price:
                            return products.OrderByDescending(x => x.Price).ToList();

                        case OrderPropertyType.Name:
                            return products.OrderByDescending(x => x.name).ToList();

                        case OrderPropertyType.Id:
                            return products.OrderByDescending(x => x.ID).ToList();
                    }
                    break;
            }

            return products;
        }

        /// <summary>
        /// Each button gets its local RectTransform reset under SpawnParent. IAPButtonDefault is
        /// looked up on the root first, then in the children; a prefab without one still spawns but
        /// gets no product.
        /// </summary>
        protected virtual void CreateIAPButton(Products.IAPProduct product)
        {
            var obj = Instantiate(Prefab.gameObject, SpawnParent) as GameObject;
            obj.name = product.ID;

            var rectTransform = obj.transform as RectTransform;

            UtilityFunctions.ResetLocalRectTransform(rectTransform);

            var buttonIAP = obj.GetComponent<IAPButtonDefault>() ?? obj.GetComponentInChildren<IAPButtonDefault>();
            if (buttonIAP != null)
            {
                buttonIAP.SetProduct(product);
            }
        }
    }
}

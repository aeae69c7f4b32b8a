using System;
using System.Globalization;
using UnityEngine;
using Object = UnityEngine.Object;

namespace WelbeVel.Utility
{
    public static class UtilityFunctions
    {
        /// <summary>
        /// Whole amount with thousands separators, e.g. 12500 gives "12,500".
        /// </summary>
        public static string ConvertToMoney(int value)
        {
            return value.ToString("N0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Loads from Resources; with a name, prefers the asset of that name among those at the
        /// path (e.g. one sprite of a sheet), else takes the one at the path.
        /// </summary>
        public static T GetAsset<T>(string path, string name = "") where T : Object
        {
            if (!string.IsNullOrEmpty(name))
            {
                foreach (T asset in Resources.LoadAll<T>(path))
                {
                    if (asset.name == name)
                    {
                        return asset;
                    }
                }
            }

            return Resources.Load<T>(path);
        }

        /// <summary>
        /// Sets the layer on the object and all its children, except objects already on
        /// ignoreLayer (-1 skips none).
        /// </summary>
        public static void SetLayerRecursively(this GameObject go, int layer, int ignoreLayer = -1)
        {
            if (go.layer != ignoreLayer)
            {
                go.layer = layer;
            }

            foreach (Transform child in go.transform)
            {
                SetLayerRecursively(child.gameObject, layer, ignoreLayer);
            }
        }

        /// <summary>
        /// Puts a freshly parented UI element at its parent's origin with no rotation and unit scale.
        /// </summary>
        public static void ResetLocalRectTransform(RectTransform rectTransform)
        {
            rectTransform.localPosition = Vector3.zero;
            rectTransform.localRotation = Quaternion.identity;
            rectTransform.localScale = Vector3.one;
        }

        public static bool Contains<T>(T[] array, T item)
        {
            return Array.IndexOf(array, item) >= 0;
        }
    }
}

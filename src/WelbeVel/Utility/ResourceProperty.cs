using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace WelbeVel.Utility
{
    /// <summary>
    /// An asset named by its Resources path; Value loads it on first use and keeps it.
    /// </summary>
    [Serializable]
    public class ResourceProperty<T> where T : Object
    {
        public string Path = string.Empty;

        [NonSerialized]
        protected T _value;

        [NonSerialized]
        protected bool _loaded;

        public T Value
        {
            get
            {
                if (!_loaded)
                {
                    _loaded = true;
                    if (!string.IsNullOrEmpty(Path))
                    {
                        _value = UtilityFunctions.GetAsset<T>(Path);
                    }
                }

                return _value;
            }
        }
    }
}

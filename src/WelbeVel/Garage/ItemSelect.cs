// The game's item selection: a list of items with one current item, found by its key.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.Garage
{
    /// <summary>
    /// Registers under Key while alive, so every screen reads the same selection through
    /// GetInstance(key). OnItemChanged is raised whenever the current item changes.
    /// </summary>
    public abstract class ItemSelect<T> : MonoBehaviour where T : Component
    {
        protected static Dictionary<string, ItemSelect<T>> instances = new Dictionary<string, ItemSelect<T>>();

        public string Key;
        public List<T> Items = new List<T>();

        [SerializeField]
        protected int currentIndex;

        public event Action OnItemChanged;

        public T CurrentItem
        {
            get { return currentIndex >= 0 && currentIndex < Items.Count ? Items[currentIndex] : null; }
        }

        public static ItemSelect<T> GetInstance(string key)
        {
            ItemSelect<T> instance;
            if (key != null && instances.TryGetValue(key, out instance) && instance != null)
                return instance;
            return null;
        }

        protected virtual void Awake()
        {
            if (!string.IsNullOrEmpty(Key))
                instances[Key] = this;
        }

        protected virtual void OnDestroy()
        {
            ItemSelect<T> instance;
            if (!string.IsNullOrEmpty(Key) && instances.TryGetValue(Key, out instance) && instance == this)
                instances.Remove(Key);
        }

        public virtual void SelectItem(int index)
        {
            if (index < 0 || index >= Items.Count)
                return;
            currentIndex = index;
            ItemChanged();
        }

        public virtual void Next()
        {
            SelectItem(currentIndex + 1 < Items.Count ? currentIndex + 1 : 0);
        }

        public virtual void Previous()
        {
            SelectItem(currentIndex > 0 ? currentIndex - 1 : Items.Count - 1);
        }

        protected virtual void ItemChanged()
        {
            if (OnItemChanged != null)
                OnItemChanged();
        }
    }
}

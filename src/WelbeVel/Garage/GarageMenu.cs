// The game's garage: one GaragePlayer per ship of the Database, the shown one is the selected ship.
using UnityEngine;

namespace WelbeVel.Garage
{
    /// <summary>
    /// Items follow Database.Tanks (an item index is a ship index). Only the current item is shown,
    /// and an unlocked current item is the ship the Account takes into battle.
    /// </summary>
    public class GarageMenu : ItemSelect<GaragePlayer>
    {
        [Tooltip("Spawned once per Database ship when Items is left empty.")]
        public GaragePlayer ItemPrefab;

        [Tooltip("Framed on the shown ship's ShopCameraSettings.")]
        public ShopCamera ShopCamera;

        // Spawned and raised once every screen of the scene has subscribed in its Awake or OnEnable;
        // until then there is no current item.
        protected virtual void Start()
        {
            if (Items.Count == 0 && ItemPrefab != null)
            {
                foreach (Database.Tank tank in Database.Instance.Tanks)
                {
                    GaragePlayer item = Instantiate(ItemPrefab, transform);
                    item.SpawnShip(tank.ID);
                    Items.Add(item);
                }
            }
            currentIndex = Account.Instance.CurrentShipIndex;
            ItemChanged();
        }

        protected override void ItemChanged()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] != null)
                    Items[i].gameObject.SetActive(i == currentIndex);
            }
            if (ShopCamera != null && CurrentItem != null && CurrentItem.PlayerShipData != null)
                ShopCamera.SetCameraSettings(CurrentItem.PlayerShipData.ShopCameraSettings);
            // Screens take the new item before the Account's change reaches them.
            base.ItemChanged();

            if (CurrentItem != null && CurrentItem.ShipStats != null && CurrentItem.ShipStats.Unlocked)
                Account.Instance.CurrentShipIndex = currentIndex;
        }

        /// <summary>
        /// The item's stats were saved as bought: it reloads them, and the screens refresh if it is
        /// the current item.
        /// </summary>
        public virtual void ItemPurchased(int index)
        {
            if (index < 0 || index >= Items.Count)
                return;
            Items[index].Load();
            if (index == currentIndex)
                ItemChanged();
        }
    }
}

/*
 * Implements a flag shop page over the database's flag list. Each page reuses the same SkinItem
 * slots, and a slot's flag index is the slot plus slots-per-page times the page. Previewing puts a
 * flag on the garage ship only until disable, equipping saves it to the ship stats, and buying
 * spends hard currency before unlocking and equipping.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;
using WelbeVel.Garage;
using WelbeVel;
using WelbeVel.Analytics;
using WelbeVel.Utility;

namespace WelbeVel.Customization
{
	public class FlagsUI : CustomizationUI
	{
		

        /// <summary>
        /// Key under which the base class stores the unlocked flag IDs in player prefs.
        /// </summary>
        override protected string unLockSaveId
		{
			get
			{
				return "UnlockedFlags";
			}
		}

		override protected string analyticsId
		{
			get
			{
				return "FlagsShop";
			}
		}

		public int FlagPrice = 20;
        protected override void Awake()
		{
			
			base.Awake();
			Singleton<Database>.Instance.InitFlag (Singleton<Database>.Instance.Flags);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			if (this._garagePlayer != null)
			{
				this._garagePlayer.SetFlag(this._garagePlayer.ShipStats.FlagId);
			}
		}

		/// <summary>
		/// When resetSelection is true, the highlight and _currentItemIndex move to the equipped
		/// flag; the base call always gets false.
		/// </summary>
		protected override void UpdateItems(int index, bool resetSelection = false)
		{
			base.UpdateItems(index, false);

			int total = Singleton<Database>.Instance.Flags.Count;
			for (int i = 0; i < this.ListItems.Length; i++)
			{
				// For example, with 6 slots on page 1, slot 2 shows flag 8; slots past the end of
				// the list are hidden.
				int itemIndex = this.GetIndex(i, index);
				var skin = this.ListItems[i];
				if (itemIndex < total)
				{
					skin.gameObject.SetActive(true);

					var part = Singleton<Database>.Instance.Flags[itemIndex];
					// locked is true when the flag is unlocked or is the default, which leads to
					// the Equip state below; any other flag gets Preview.
					bool locked = this.ItemUnlocked(part.ID);
					bool selected = this._currentItemIndex == i;
					bool isEquipped = part.ID == this.SkinId(this._garagePlayer.ShipStats.FlagId);

					skin.SetIcon(part.Icon);
					skin.SetPrice(this.FlagPrice);
					skin.Selected.Invoke(resetSelection ? isEquipped : selected);
					skin.Equipped.Invoke(isEquipped);
					skin.Unlocked.Invoke(!locked);
					if (isEquipped)
					{
						skin.SetState(SkinItem.ButtonLocked.Selected);
						if (resetSelection)
						{
							this._currentItemIndex = i;
						}
					}
					else if (locked)
					{
						skin.SetState(SkinItem.ButtonLocked.Equip);
					}
					else
					{
						skin.SetState(SkinItem.ButtonLocked.Preview);
					}
				}
				else
				{
					skin.gameObject.SetActive(false);
				}
			}
		}

		protected override void OnBuyClick(int index)
		{
			base.OnBuyClick(index);
			// The analytics event is logged before the purchase result is known; only a successful
			// hard-currency charge unlocks and equips.
			if (Singleton<Account>.Instance.PurchaseItem(this.FlagPrice, CurrencyType.HardCurrency))
			{
				int itemIndex = this.GetIndex(index);
				var part = Singleton<Database>.Instance.Flags[itemIndex];
				this.UnlockItem(part.ID);
				this.OnEquipClick(index);
			}
		}

		protected override void OnEquipClick(int index)
		{
			base.OnEquipClick(index);
			int itemIndex = this.GetIndex(index);
			var part = Singleton<Database>.Instance.Flags[itemIndex];
			this._garagePlayer.ShipStats.FlagId = part.ID;
			this._garagePlayer.Save();
			this.UpdateItems(this._currentPageIndex, false);
		}

		protected override void OnPreviewClick(int index)
		{
			base.OnPreviewClick(index);
			int itemIndex = this.GetIndex(index);
			var part = Singleton<Database>.Instance.Flags[itemIndex];
			// Only the model changes here; OnDisable restores the saved FlagId.
			this._garagePlayer.SetFlag(part.ID);

			if (this.BuyButton != null)
			{
				this.BuyButton.gameObject.SetActive(!this.ItemUnlocked(part.ID));
				this.BuyButton.Text.text = this.FlagPrice.ToString();
			}
		}

		protected override int CalcMaxPages()
		{
			// For example, 13 flags over 6 slots gives ceil(2.17) minus 1, a last page index of 2;
			// with no flags, the result is still 0.
			return Mathf.Max(0, Mathf.CeilToInt((float)Singleton<Database>.Instance.Flags.Count / this.ListItems.Length) - 1);
		}
	}
}

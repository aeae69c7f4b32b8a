using System.Collections.Generic;
using WelbeVel;
using WelbeVel.Garage;
using WelbeVel.UI;
using WelbeVel.Utility;
using UnityEngine;
using WelbeVel.Serialize;
using WelbeVel.Ads;
using WelbeVel.Analytics;

namespace WelbeVel.Customization
{
	public abstract class CustomizationUI : UnityEngine.MonoBehaviour
	{
		public UnityEngine.UI.Text PageCountText;
		public UIButton NextButton;
		public UIButton PreviewButton;

		public UIButton BuyButton;
		public UIButton VideoAdButton;
		public UnityEngine.UI.Image CurrentCurrency;

		[Space]
		public int TotalItems;
		public Transform SpawnParent;
		public SkinItem SkinItemPrefab;

		[Space]
		public UnityEngine.Sprite HardCurrencyIcon;
		public UnityEngine.Sprite SoftCurrencyIcon;

		protected virtual string unLockSaveId {
			get {
				return string.Empty;
			}
		}

		protected virtual string analyticsId {
			get {
				return string.Empty;
			}
		}

		protected SkinItem[] ListItems;
		protected GarageMenu _garageMenu;
		protected GaragePlayer _garagePlayer;
		protected PlayerShipData _playerShipData;

		protected List<string> _unlockedItems;

		protected int _currentPageIndex;
		protected int _currentItemIndex;

		protected virtual void Awake()
		{	
			this._unlockedItems = 
				SerializeToString.XmlDeserializeFromString<List<string>>(SecurePlayerPrefs.GetString(this.unLockSaveId, string.Empty)) 
				?? new List<string>();

			this.CreateButtons();
			if (this.BuyButton != null) {
				this.BuyButton.gameObject.SetActive(false);
			}
			if (HeyzapHandler.Instance != null && !HeyzapHandler.Instance.IsRewardedVideoAvailable()) {
				HeyzapHandler.Instance.PreloadRewardedVideoAd();
			}
		}

		protected virtual void OnEnable()
		{
			this._garageMenu = ItemSelect<GaragePlayer>.GetInstance("Shop") as GarageMenu;
			if (this._garageMenu != null && this._garageMenu.CurrentItem != null)
			{
				this._garagePlayer = this._garageMenu.CurrentItem;
				this._playerShipData = this._garagePlayer.PlayerShipData;

				this.UpdateItems(this._currentPageIndex, true);
			}
			if (VideoAdButton != null) {
				VideoAdButton.onClick.AddListener (OnClickVideoAd);
				VideoAdButton.gameObject.SetActive (false);
			}
		}

		protected virtual void OnDisable()
		{
			
			if (this._garageMenu != null && this._garageMenu.CurrentItem != null)
			{
				this._garageMenu.CurrentItem.SetSkin(this._garageMenu.CurrentItem.ShipStats.SkinId);
			}
		}

		protected UnityEngine.Sprite GetCurrencyIcon(CurrencyType currencyType)
		{
			switch (currencyType)
			{
				case CurrencyType.HardCurrency:
					return this.HardCurrencyIcon;

				case CurrencyType.SoftCurrency:
					return this.SoftCurrencyIcon;

				default:
					return null;
			}
		}

		protected virtual void CreateButtons()
		{
			if (this.NextButton != null)
			{
				this.NextButton.onClick.AddListener(this.OnNextClick);
			}

			if (this.PreviewButton != null)
			{
				this.PreviewButton.onClick.AddListener(this.OnPreviewClick);
			}

			ListItems = new SkinItem[TotalItems];
			for (int i = 0; i < this.TotalItems; i++)
			{
				var instance = Instantiate (SkinItemPrefab.gameObject, SpawnParent);
				UtilityFunctions.ResetLocalRectTransform (instance.transform as RectTransform);
				var skin = instance.GetComponent<SkinItem>();
				ListItems [i] = skin;
				if (skin == null)
				{
					continue;
				}

				var tempIndex = i;
				if (skin.EquipButton) {
					skin.EquipButton.onClick.AddListener (delegate() {
						OnEquipClick (tempIndex);
						Test(tempIndex);
					});
				}

				if (skin.PreviewButton) {
					skin.PreviewButton.onClick.AddListener (delegate() {
						OnPreviewClick(tempIndex);
					});
				}
				if (skin.SkinImageButton) {
					skin.SkinImageButton.onClick.AddListener (delegate() {
						OnPreviewClick(tempIndex);
					});
				}
			}
			if (this.BuyButton != null)
			{
				this.BuyButton.onClick.AddListener(() =>
					{
						this.OnBuyClick();
					});
			}
		}
		void Test(int value){
			#if UNITY_EDITOR
			Debug.LogFormat("Clicked {0}", value);
			#endif
		}
		protected virtual void UpdateItems(int index, bool resetSelection = false)
		{
			this.SetPageText();
			this.UpdateButtons();
		}

		protected virtual int GetIndex(int index)
		{
			return index + this.ListItems.Length * this._currentPageIndex;
		}

		protected virtual int GetIndex(int index, int currentIndex)
		{
			return index + this.ListItems.Length * currentIndex;
		}

		protected virtual void OnEquipClick(int index)
		{
			var listItem = this.ListItems [this._currentItemIndex];
			listItem.Selected.Invoke (false);
			this._currentItemIndex = index; 
			listItem = this.ListItems [this._currentItemIndex];
			listItem.Selected.Invoke (true);
		}

		protected virtual void OnPreviewClick(int index)
		{
			var listItem = this.ListItems [this._currentItemIndex];
			listItem.Selected.Invoke (false);
			this._currentItemIndex = index; 
			listItem = this.ListItems [this._currentItemIndex];
			listItem.Selected.Invoke (true);
		}

		protected virtual void OnBuyClick()
		{
			this.OnBuyClick(this._currentItemIndex);
		}

		protected virtual void OnBuyClick(int index)
		{
			AnalyticsManager.CreateEvent(this.analyticsId, "Purchased " + index);
		}

		protected virtual int CalcMaxPages()
		{
			return 0;
		}

		protected void UpdateButtons()
		{
			if (this.NextButton != null)
			{
				this.NextButton.Interactable = this._currentPageIndex + 1 <= this.CalcMaxPages();
			}
			if (this.PreviewButton != null)
			{
				this.PreviewButton.Interactable = (this._currentPageIndex > 0);
			}
		}

		protected virtual void OnNextClick()
		{
			int maxPage = this.CalcMaxPages();
			if (this._currentPageIndex + 1 <= maxPage)
			{
				this._currentPageIndex++;
				this.UpdateItems(this._currentPageIndex, false);
				this.PreviewButton.Interactable = true;
			}
			this.NextButton.Interactable = this._currentPageIndex < maxPage;
		}

		protected virtual void OnPreviewClick()
		{
			if (this._currentPageIndex - 1 >= 0)
			{
				this._currentPageIndex--;
				this.UpdateItems(this._currentPageIndex, false);
				this.NextButton.Interactable = true;
			}
			else
			{
				this.PreviewButton.Interactable = false;
			}
		}

		protected virtual void SetPageText()
		{
			if (this.PageCountText != null)
			{
				this.PageCountText.text = "PAGE " + (this._currentPageIndex + 1) + "/" + (this.CalcMaxPages() + 1);
			}
		}
		protected const string defaultSkinId = "Default";
		protected virtual bool ItemUnlocked(string id)
		{
			if(id == defaultSkinId){
				return true;
			}
			return this._unlockedItems.Contains(id);
		}

		protected string SkinId(string id){
			if (string.IsNullOrEmpty (id)) {
				return defaultSkinId;
			}
			return id;
		}

		protected virtual void UnlockItem(int index)
		{
			if (index < this._playerShipData.Skins.Length)
			{
				var item = this._playerShipData.Skins[index];
				if (item != null)
				{
					this.UnlockItem(item.Id);
				}
			}
		}

		protected virtual void UnlockItem(string id)
		{
			if (BuyButton != null) {
				BuyButton.gameObject.SetActive (false);
			}
			if (VideoAdButton != null) {
				VideoAdButton.gameObject.SetActive (false);
			}
			if (!this._unlockedItems.Contains(id))
			{
				this._unlockedItems.Add(id);
				SecurePlayerPrefs.SetString(this.unLockSaveId, SerializeToString.XmlSerializeToString(this._unlockedItems));
			}
		}

		protected virtual void OnClickVideoAd()
		{
			VideoAdHandler.ShowRewardVideo (UnLockFreeItem);
		}

		protected virtual void UnLockFreeItem()
		{
			int index = GetIndex(this._currentItemIndex);
			var part = this._playerShipData.Skins[index];
			UnlockItem(part.Id);
			OnEquipClick(_currentItemIndex);
		}
	}
}

/*
 * Runs the shop screen. On Enter it fetches the catalogue into the static itemsAll once per run
 * and loads essence counts. It then picks the consumable or material category and rebuilds the
 * filtered items list, which the dropdown and scroll view read. Purchases only deduct gems locally
 * and add up in boughtItems. When leaving through the top menu, the totals are appended to a
 * ShopSave request before the last level is loaded.
 */
using UnityEngine;
using System;
using Saga.Database;
using Saga.Common;
using TMPro;
using System.Collections.Generic;
using AE;
using Saga.Database.Entities;

public class SceneShop : Chamber {

	public static SceneShop self = null;
	public AEDropDownList dd_category;
	public AEScrollViewHandler scrollViewConsumables;
	public tk2dSprite shop_icon;

	public TextMeshPro[] lb_ess_count;

	/// <summary>
	/// Filtered view of itemsAll for the current category; the scroll view's delegates index into
	/// it.
	/// </summary>
	private InventoryItemInfoList items = new InventoryItemInfoList();
	/// <summary>
	/// Item ID mapped to total quantity bought during this visit; cleared on each Enter.
	/// </summary>
	private Dictionary<string, int> boughtItems = new Dictionary<string, int>();
	/// <summary>
	/// Static, so it persists across visits and the catalogue is requested only while it is null.
	/// </summary>
	private static InventoryItemInfoList itemsAll;
	private Category category;

	/// <summary>
	/// Parallel to ics and lb_ess_count: index i is the essence whose count shows on label i and
	/// whose icon comes from ics[i].
	/// </summary>
	private string[] ess_ids = {"itm_ess_01_fire", "itm_ess_02_wind", "itm_ess_03_ice", "itm_ess_04_stone", "itm_ess_05_spirit"};
	private string[] ics = {"itm_ess_01", "itm_ess_02", "itm_ess_03", "itm_ess_04", "itm_ess_05"};
	private MaterialIDCountList matList = new MaterialIDCountList();

	public static bool showConsumablesFirst;

	/// <summary>
	/// A Common rarity here acts as a wildcard: RefreshTableView then lists every rarity of that
	/// type.
	/// </summary>
	private List<Category> categories = new List<Category>() {
		new Category( RewardItemType.Consumable, Rarity.Common, LocalLang.findTextWithStringId("shop_1")),
		new Category(RewardItemType.Weapon, Rarity.Uncommon, LocalLang.findTextWithStringId("shop_2")),
		new Category(RewardItemType.Weapon, Rarity.Rare, LocalLang.findTextWithStringId("shop_3")),
		new Category(RewardItemType.Weapon, Rarity.Epic, LocalLang.findTextWithStringId("shop_4")),
		new Category(RewardItemType.Weapon, Rarity.Legendary, LocalLang.findTextWithStringId("shop_5")),
		new Category(RewardItemType.Material, Rarity.Common, LocalLang.findTextWithStringId("shop_6")),
	};

	protected override void Awake () {
		base.Awake();

		self = this;

		shop_icon = transform.GetChild (0).FindChild ("Gems").FindChild("gems_icon").GetComponent<tk2dSprite> ();
	}

	protected override void Start ()
	{
		base.Start ();

		// scrollviewConsumable config
		scrollViewConsumables.del_ItemsCount = () => {
			// Reads items.Count at reload time, so ReloadData always reflects the current filter.
			return items.Count;
		};
		scrollViewConsumables.del_SetItemAtRow = (item, index) => {
			item.GetComponent<ShopItemUI>().SetItem (items[index]);
		};

		// get category for combo box
		string[] c = new string[categories.Count];
		for ( int i = 0; i < categories.Count; i++ ) {
			c[i] = categories[i].ToString();
		}

		// Initial category only; Enter overrides it once data arrives.
		category = categories[0];
		dd_category.SetItems (c);
		dd_category.del_OnSelectedIndexChanged += CategoryOnSelectedIndexChanged;
	}

	protected override void OnDestroy () {
		base.OnDestroy();

		self = null;

		dd_category.del_OnSelectedIndexChanged -= CategoryOnSelectedIndexChanged;
	}

	protected override void Enter () {

		items.Clear ();
		boughtItems.Clear ();

		// Paired with the removal in Exit so the handler is attached only while the shop is
		// entered.
		BuyPremiumPopUp.Instance.Popup.OnDidHide += pop_buy_premium_on_did_hide;

		// set essence icons
		for ( int i = 0; i < lb_ess_count.Length; i++ ) {
			Utils.SetSplitSprite (lb_ess_count[i].transform.GetChild(0).GetComponent<SpriteRenderer>(),
				Utils.GetSpriteIconByItemType( ics[i], RewardItemType.Material ));
		}

		// Each bought ID is logged with quantity times its unit gem price from itemsAll. For
		// example, 3 of an item at 40 gems logs 120.
		AETopMenu.OnLeaveSceneDelegated = () => {
			if ( boughtItems.Count > 0 ) {
				ItemIDCountList l = new ItemIDCountList();
				foreach ( KeyValuePair<string, int> kvp in boughtItems )
				{
					GoogleAnaliticsComponent.Instance.LogEvent("currency_gems", "spent", kvp.Key, (kvp.Value * itemsAll.Find (delegate(InventoryItemInfo obj) {
						return obj.itemID.Equals(kvp.Key);
					}).costGems));
					l.Add (new ItemIDCount(kvp.Key, kvp.Value));
				}
				UnifiedRequest.Instance.AppendRequest( RequestMode.ShopSave );
				UnifiedRequest.Instance.AppendInputField( InputParam.BuyItems, l );
				Utils.LoadLastLevel();
			}
			else { Utils.LoadLastLevel(); }
		};

		AETopMenu.self.RequestData ((finilize) => {

			// The ShopItems request is appended only on the first visit. Later visits reuse
			// itemsAll and ignore data.ShopItems.
			if ( itemsAll == null )
				UnifiedRequest.Instance.AppendRequest( RequestMode.ShopItems );
			UnifiedRequest.Instance.Send( (DBOutput data) => {

				if (itemsAll == null)
					itemsAll = data.ShopItems.items;
				matList = PlayerData.EssencesCount();

				// base.Enter runs only after the reply, once itemsAll and matList are filled.
				base.Enter();

				if ( showConsumablesFirst ) {
					category = categories.Find( c => c.type == RewardItemType.Consumable );
				} else {
					category = categories.Find( c => c.type == RewardItemType.Material );
				}
				dd_category.SelectedIndex = categories.IndexOf( category );

				RefreshTableView();

				finilize();
			});
		});
	}

	protected override void Exit () {
		BuyPremiumPopUp.Instance.Popup.OnDidHide -= pop_buy_premium_on_did_hide;
		base.Exit ();
	}

	void CategoryOnSelectedIndexChanged (int index) {
		category = categories[index];
		RefreshTableView();
	}

	private void RefreshTableView() {
		items.Clear();
		foreach (InventoryItemInfo item in itemsAll) {
			if (item.itemType == category.type) {
				// Consumable/Common keeps every consumable, while Weapon/Rare keeps only rare
				// weapons.
				if (category.rarity == Rarity.Common || category.rarity == 
				    item.rarity)
					items.Add( item );
			}
		}
		// Scrolls back to the first row before reloading so the view never points past a shorter
		// list.
		scrollViewConsumables.SetScrollToItem(0);
		scrollViewConsumables.ReloadData();

		switch( category.type ) {
			// Sets the currency icon in the header by category type; any other type leaves it
			// unchanged.
			case RewardItemType.Consumable: shop_icon.SetSprite("a096"); break;
			case RewardItemType.Material: shop_icon.SetSprite("a119"); break;
			case RewardItemType.Weapon: shop_icon.SetSprite("a045"); break;
		}

		UpdateEssCount ();
	}

	void pop_buy_premium_on_did_hide ()
	{
		scrollViewConsumables.ReloadData ();
		UpdateEssCount ();
	}

	/// <summary>
	/// Collects the distinct item type names of the filtered items, in first-seen order.
	/// </summary>
	private string[] GetCategories() {
		List<string> l = new List<string>();
		for (int i = 0; i < items.Count; i++) {
			if (!l.Contains (items[i].itemType.ToString()))
			{
				l.Add (items[i].itemType.ToString ());
			}
		}
		return l.ToArray ();
	}

	private void UpdateEssCount () {
		for ( int i = 0; i < lb_ess_count.Length; i++ ) {
			int count = MaterialCount( ess_ids[i] );
			float fi;
			// Larger counts get a smaller font: 1500 gives 7, 250 gives 8, and exactly 100 gives 9
			// because the test is strictly greater.
			if ( count > 1000 ) {
				fi = 7;
			} else if ( count > 100 ) {
				fi = 8;
			} else {
				fi = 9;
			}
			lb_ess_count[i].fontSize = fi;
			lb_ess_count[i].text = count.ToString();
		}
	}

	/// <summary>
	/// Returns 0 when the essence has no entry in matList.
	/// </summary>
	int MaterialCount (string id) {
		MaterialIDCount m = matList.Find (delegate(MaterialIDCount i) {
			return i.id.Equals(id);
		});
		return m != null ? m.count : 0;
	}

	/// <summary>
	/// Creates a zero entry on first use, then adds count to it.
	/// </summary>
	void MaterialAdd (string id, int count) {
		MaterialIDCount m = matList.Find (delegate(MaterialIDCount i) {
			return i.id.Equals(id);
		});
		if (m == null) {
			m = new MaterialIDCount(id, 0);
			matList.Add (m);
		}
		m.count += count;
	}

	class Category {
		public RewardItemType type;
		public Rarity rarity;
		public string title;
		public Category( RewardItemType type, Rarity rarity, string title ) {
			this.type = type;
			this.rarity = rarity;
			this.title = title;
		}

		public override string ToString() {
			return title;
		}
	}

	#region BUTTON FUNCTIONS
	/// <summary>
	/// Looks up the unit price in itemsAll, reports the gem spend, and deducts count times the
	/// price from the shown gems. It adds the quantity to boughtItems, so buying 3 and then 2 of
	/// one ID stores 5. Finally it refreshes the list.
	/// </summary>
	public void AddBoughtItems (string itemId, int count) {
		InventoryItemInfo itemInfo = itemsAll.Find (delegate(InventoryItemInfo obj) {
			return obj.itemID == itemId;
		});

		GA.FirstPurchaseForGemsAndAfterGemsPurchase (itemInfo.itemID, count * itemInfo.costGems);
		Utils.print ("add bought item : " + itemInfo.ToJSON.ToString ());
		AESoundManager.Instance.PlaySFX ("buy_with_gems");
		// subtract gems
		AETopMenuGems.self.UpdateGems (AETopMenuGems.self.Gems - (count * itemInfo.costGems), true);

		// add item
		if (boughtItems.ContainsKey (itemId))
			boughtItems[itemId] += count;
		else
			boughtItems.Add (itemId, count);

		// Only the five IDs in ess_ids update matList, which keeps the essence labels current
		// without a server reply.
		if ( itemInfo.itemType == RewardItemType.Material ) {
			for ( int i = 0; i < ess_ids.Length; i++ ) {
				if (itemId.Equals(ess_ids[i])) {
					MaterialAdd (itemId, count);
					break;
				}
			}
		}
		PlayerData.AppendRequestInventory ();

		RefreshTableView ();
	}

	/// <summary>
	/// BuyItem commits the popup's stored item before hiding the popup; CancelBuy just hides it.
	/// </summary>
	public void ButtonClick (ShopButton.Action action) {
		switch (action) {
		case ShopButton.Action.BuyItem:
			ShopBuyItemPopup.self.DoBuyItems ();
			AEPopup.GetPopUpByID( "buy_item").Hide ();
			break;
		case ShopButton.Action.CancelBuy:
			AEPopup.GetPopUpByID( "buy_item").Hide ();
			break;
		default:
			break;
		}
	}
	#endregion
}

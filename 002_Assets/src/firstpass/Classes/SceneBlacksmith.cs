/*
 * Runs the blacksmith scene. Enter waits for the top menu's data request and a UnifiedRequest
 * reply, then rebuilds the static dataBS from inventory and refreshes the UI: mega-equipment items
 * with a positive count become schematics, and essence counts become craft materials. The
 * schematics scroll view pulls its row count and rows through the delegates set in Start.
 * ButtonClick starts a craft with a looping animation and a request. on_craft_complete runs once
 * the reply is in and the animation time has passed, then updates inventory, essences, schematic
 * counts and gems locally.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using AE;

public class SceneBlacksmith : Chamber
{
	//handled prefabs
	public AEScrollViewHandler scrollViewLearnedSchematics;

	public TMPro.TextMeshPro lb_title;
	public TMPro.TextMeshPro lb_bs_lvl_slots_count;
	public Color c_bs_lvl_and_slots_bar;
	public tk2dBaseSprite top_icon;
	public TMPro.TextMeshPro lb_add_schem_slot_cost;
	public TMPro.TextMeshPro lb_player_lvl_to_bs_lvl_up;
	public TMPro.TextMeshPro lb_pop_bs_up_price;
	public TMPro.TextMeshPro[] lb_ess_count;

	//singleton instance link
	public static SceneBlacksmith self;

	//entity which contain all blacksmith data
	public static RequestBlacksmithSchematics.Data dataBS;

	private RequestBlacksmithCraft.Data craftData;

	//tutorial
	private BlacksmithTutorialCraft tutorialCraft;

	private static readonly int itemsPerRow = 5;

	// How many slots do we have in my Blacksmith
	public int SlotsCount{ get; private set; }

	//How many schemas learned by user
	public int UsedSlotsCount{ 
		get {
			// Counts the schematics with isLearned set, or 0 before any data exists; for example,
			// 5 schematics with 2 learned gives 2.
			return dataBS == null ? 0 : 
			dataBS.schemas.FindAll (obj => {
				return obj.isLearned;
			}).Count;
		}
	}

	protected override void Awake ()
	{
		base.Awake ();
		self = this;
	}

	protected override void Start ()
	{
		base.Start ();

		// The scroll view calls these for its row count and for each row's content whenever
		// ReloadData runs.
		scrollViewLearnedSchematics.del_ItemsCount = ItemsCount;
		scrollViewLearnedSchematics.del_SetItemAtRow = SetItemAtRow;
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		self = null;
	}

	protected override void Enter ()
	{

		scrollViewLearnedSchematics.ReloadData ();

		// Icons for the essence labels are assigned by index, so lb_ess_count must not be longer
		// than this array.
		string[] materials = { "itm_ess_01", "itm_ess_02", "itm_ess_03", "itm_ess_04", "itm_ess_05" };
		for (int i = 0; i < lb_ess_count.Length; i ++)
			Utils.SetSplitSprite (lb_ess_count [i].transform.GetChild (0).GetComponent<SpriteRenderer> (), Utils.GetSpriteIconByItemType (materials [i], Saga.Common.RewardItemType.Material));
				
		AETopMenu.OnLeaveSceneDelegated = delegate {
			Utils.LoadLastLevel ();
		};
		AETopMenu.self.RequestData (delegate(voidEmpty finilize) {

			UnifiedRequest.Instance.Send (delegate(DBOutput data) {
				// base.Enter is deferred into the reply callback, and dataBS is rebuilt from
				// scratch on every entry.
				base.Enter ();
				dataBS = new RequestBlacksmithSchematics.Data ();
				dataBS.schemas = new InventoryItemInfoList ();
				dataBS.schemas.AddRange (PlayerData.Inventory.items.FindAll ((ii) => {
					return ii.itemCount > 0 && ii.itemType == Saga.Common.RewardItemType.MegaEquipment;
				}));
				dataBS.craftMats = PlayerData.EssencesCount ();

				//Define animation class how do you want, temporary variant!
				BlacksmithCraftAnimation init_anim_trash = BlacksmithCraftAnimation.Instance;
					

				// refresh_ui runs before finilize, so the UI is filled by the time the top menu's
				// request completes.
				refresh_ui ();
				finilize ();
			});
		});
	}

	protected override void Exit ()
	{
		if (tutorialCraft != null) {
			Destroy (tutorialCraft);
			tutorialCraft = null;
		}

		BlacksmithCraftAnimation.Destroy ();
		base.Exit ();
	}

	private void removeCraftedEssences ()
	{
		// For each recipe ingredient, ccount is subtracted from both the craftMats entry and the
		// inventory item with the same id, so the two agree without a new request; for example, 12
		// essences and a cost of 5 leave 7 in both.
		foreach (InventoryItemInfo item in BlacksmithPopupCraft.self.CraftItem.items) {
			MaterialIDCount mater_item = dataBS.craftMats.Find (i => {
				return i.id.Equals (item.Id.ToString ());
			});
			mater_item.count -= item.ccount;
			InventoryItemInfo inv_item = PlayerData.Inventory.items.Find (obj => {
				return obj.itemID.Equals (item.Id.ToString ());
			});
			inv_item.itemCount = inv_item.itemCount - item.ccount;
		}
	}

	private void decrementCraftedSchema ()
	{
		// One craft uses one copy of the schematic; going from 1 to 0 removes it from the list.
		BlacksmithPopupCraft.self.CraftItem.itemCount = BlacksmithPopupCraft.self.CraftItem.itemCount - 1;
		if (BlacksmithPopupCraft.self.CraftItem.itemCount <= 0) {
			dataBS.schemas.Remove (BlacksmithPopupCraft.self.CraftItem);
		}

	}

	//core function which Refresh all UI elements
	private void refresh_ui ()
	{
		// The comparer returns -1 when only x is learned and 1 when only y is, so learned
		// schematics fill the first rows. The sort is skipped when there is no data or the list is
		// empty.
		if (dataBS != null && dataBS.schemas.Count > 0) {
			//сортировка предметов по параметрам Schema.isLearned
			dataBS.schemas.Sort ((x, y) => {
				if (!x.isLearned && y.isLearned)
					return 1;
				
				else if (x.isLearned && !y.isLearned)
					return -1;
				
				else
					return 0;
			});
		}
		scrollViewLearnedSchematics.ReloadData ();
		// Shows used and total slots, such as 2/6, with the slash colored through a TextMeshPro
		// color tag built from c_bs_lvl_and_slots_bar.
		lb_bs_lvl_slots_count.text = UsedSlotsCount + "<" + Utils.ColorToHex (c_bs_lvl_and_slots_bar) + ">/</color>" + SlotsCount;
		lb_bs_lvl_slots_count.transform.localPosition = new Vector3 (8.5f, 0f, -0.01f);

		UpdateEssCount ();
	}

	private int MaterialCount (string matID)
	{
		MaterialIDCount mat = dataBS.craftMats.Find (i => {
			return i.id.Equals (matID);
		});
		// An id missing from craftMats counts as 0.
		return mat == null ? 0 : mat.count;
	}

	private int ItemsCount ()
	{
		// Returns at least 1, so the view always has one row; with no schematics, SetItemAtRow
		// gives that row a null item.
		return dataBS == null || dataBS.schemas.Count == 0 ? 1 : dataBS.schemas.Count;
	}

	private void SetItemAtRow (GameObject obj, int index)
	{		
		obj.GetComponent<BlacksmithCollectionUI> ().SetItem (dataBS == null || dataBS.schemas.Count == 0 ? null : dataBS.schemas [index], index);
	}
			
	//главная функция, вызывается после получения данных о крафте.
	private bool on_craft_complete ()
	{		
		//disable animation
		BlacksmithCraftAnimation.Instance.spine_anim.loop = false;
		BlacksmithCraftAnimation.Instance.spine_anim.AnimationName = string.Empty;
		BlacksmithCraftAnimation.Instance.gameObject.SetActive (false);

		print (craftData);
		InventoryItemInfoList list = craftData.items;
		// craftData is taken and cleared, so it holds a value only between the craft reply and
		// this call.
		craftData = null;
		// With an empty result list, the only effect is the stopped animation.
		if (list.Count > 0) {
			Utils.InventoryItemsAdd (PlayerData.Inventory.items, list);
			// Every crafted item goes into inventory, but only the first is announced and shown in
			// the popup.
			NewEquipmentManager.Instance.AddEqupimentItems (list [0]);
			AEItemReceivedPopup.ShowItem (list [0]);

			// begin refresh UI
			removeCraftedEssences ();
			UpdateEssCount ();

			decrementCraftedSchema ();

			//пересчет гемов у игрока (output -= input)

			AETopMenuGems.self.UpdateGems (AETopMenuGems.self.Gems - BlacksmithPopupCraft.self.CraftItem.costCraft, true);

			GoogleAnaliticsComponent.Instance.LogEvent ("currency_gems", "spent", BlacksmithPopupCraft.self.CraftItem.itemID, BlacksmithPopupCraft.self.CraftItem.costCraft);
			GoogleAnaliticsComponent.Instance.LogEvent ("craft", BlacksmithPopupCraft.self.CraftItem.itemID, list [0].itemID, 0L);

			GA.FirstPurchaseForGemsAndAfterGemsPurchase (BlacksmithPopupCraft.self.CraftItem.itemID, BlacksmithPopupCraft.self.CraftItem.costCraft);
			//клонирование после всех синхронизации, инач будут "зависти" объекты, что очень заметно.	

			scrollViewLearnedSchematics.ReloadData ();
		}
		return false;
	}

	private void response_learn_schematic (DBOutput data)
	{
		AESoundManager.Instance.PlaySFX ("tap_learn");
		AESoundManager.Instance.PlaySFX ("buy_with_gems");

		// Marks the selected schematic learned both in the scene list and in the inventory item
		// with the same Id string, and refresh_ui then re-sorts it into the learned group.
		BlacksmithCollectionUI.SelectedItem.item.isLearned = true;
		PlayerData.Inventory.items.Find (obj => {
			return obj.Id.ToString ().Equals (BlacksmithCollectionUI.SelectedItem.item.Id.ToString ());
		}).isLearned = true;
		//update all UI 
		refresh_ui ();

	}

	private void response_add_schematic_slots (DBOutput data)
	{
		AESoundManager.Instance.PlaySFX ("schematic_open");
		// The new slot total comes from the reply; the label changes at the next refresh_ui.
		SlotsCount = data.BlacksmithAddSlots.SlotsCount;
	}

	private void response_delete_schematic (DBOutput data)
	{
//		Schema deleted 
		GoogleAnaliticsComponent.Instance.LogEvent ("schematic", "scrap", BlacksmithCollectionUI.SelectedItem.item.itemID, 0L);
		AESoundManager.Instance.PlaySFX ("tap_scrap");
		dataBS.schemas.Remove (BlacksmithCollectionUI.SelectedItem.item);
		refresh_ui ();
	}

	public bool HasMaterialForCraft (InventoryItemInfo matItem)
	{
		MaterialIDCount mat = dataBS.craftMats.Find (i => {
			return i.id.Equals (matItem.Id.ToString ());
		});
		// True when the stored count covers the recipe's ccount (5 ≥ 3 is true); a material
		// missing from craftMats gives false.
		return mat == null ? false : mat.count >= matItem.ccount;
	}

	public int MaterialCount (InventoryItemInfo matItem)
	{
		MaterialIDCount mat = dataBS.craftMats.Find (i => {
			return i.id.Equals (matItem.Id.ToString ());
		});
		return mat == null ? 0 : mat.count;
	}

	public bool IsLearned (string itemID)
	{
		// The itemID must match a schematic in dataBS.schemas by its Id string.
		return dataBS.schemas.Find (obj => {
			return obj.Id.ToString ().Equals (itemID);
		}).isLearned;
	}
		
	public void UpdateEssCount ()
	{
		int[] counts = {
			MaterialCount ("itm_ess_01_fire"), 
			MaterialCount ("itm_ess_02_wind"), 
			MaterialCount ("itm_ess_03_ice"), 
			MaterialCount ("itm_ess_04_stone"), 
			MaterialCount ("itm_ess_05_spirit")
		};
		for (int i = 0; i < lb_ess_count.Length; i++) {
			// The font shrinks as counts grow: above 1000 gives 7, above 100 gives 8, otherwise 9,
			// so 150 gets 8.
			float fontSize = counts [i] > 1000 ? 7f : (counts [i] > 100) ? 8f : 9f;
			lb_ess_count [i].fontSize = fontSize;
			lb_ess_count [i].text = counts [i].ToString ();
		}
	}
	//--------------------------------------------------------
	#region CraftDialog + Anim
	//--------------------------------------------------------
	public void ButtonClick (BlacksmithButton.Action action)
	{
		switch (action) {
		case BlacksmithButton.Action.CancelCraft:
			AEPopup.GetPopUpByID ("craft").Hide ();
			break;
		case BlacksmithButton.Action.Craft:
			AEPopup.GetPopUpByID ("craft").Hide ();
			//Instantiate animation object
			BlacksmithCraftAnimation.Instance.gameObject.SetActive (true);
			BlacksmithCraftAnimation.Instance.spine_anim.loop = true;
			BlacksmithCraftAnimation.Instance.spine_anim.AnimationName = "animation6";
			// The start time is taken as the animation begins, so the reply time can be compared
			// with the animation length.
			long startAnim = Utils.Miliseconds;

			UnifiedRequest.Instance.AppendRequest (RequestMode.BlacksmithCraft);
			UnifiedRequest.Instance.AppendInputField (InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString ());
			UnifiedRequest.Instance.AppendInputField (InputParam.CraftItemID, BlacksmithPopupCraft.self.CraftItem.Id.ToString ());	
			// Clears the lowest bit of the request options before sending.
			UnifiedRequest.Instance.Options &= (SagaRequest.Options)~1;
			UnifiedRequest.Instance.Send (delegate(DBOutput data) {
				craftData = data.BlacksmithCraftItems;

				// A reply after 700 ms with an animation time of 1900 ms delays completion by
				// (1900 − 700) / 1000 = 1.2 s; a reply after 2500 ms completes at once.
				float compTime = (Utils.Miliseconds - startAnim);
				float animationTime;
				//Possibile for eliminate craft animation bug 
				if (!UserPrefs.GetBoolWithKey (UserPrefsKey.key_bs_anim_did_full_time)) {
					animationTime = BlacksmithCraftAnimation.Instance.spine_anim.state.GetCurrent (0).Animation.Duration * 1000;
					UserPrefs.SetBoolWithKey (UserPrefsKey.key_bs_anim_did_full_time, true);
				} else {
					animationTime = 1900;
				}

				if (compTime < animationTime)
					TweenEngine.Instance.InvokeDelayed (on_craft_complete, (animationTime - compTime) / 1000f);
				else
					on_craft_complete ();
			});
			break;
		}
	}
	#endregion
}

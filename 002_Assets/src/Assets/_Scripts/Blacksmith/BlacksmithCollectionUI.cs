/*
 * A schematic slot in the blacksmith collection. SetItem fills it either as an empty add-schematic
 * cell for a null item or with the item's icon, rarity, title, up to five material rows and craft
 * price, computing CanCraft from SceneBlacksmith material checks. Its buttons route through
 * ButtonClick, which opens the craft popup, the missing-essences popup or the no-gems notice, or
 * records SelectedItem and forwards learn and scrap to the scene. Instances register in a static
 * list so FindByIndex can find a slot by its index.
 */
using UnityEngine;
using System.Collections.Generic;
using Saga.Database.Entities;
using Saga.Common;

public class BlacksmithCollectionUI : MonoBehaviour
{
	/// <summary>
	/// Live instances, added in Awake and removed in OnDestroy.
	/// </summary>
	static List<BlacksmithCollectionUI> items = new List<BlacksmithCollectionUI>();

	public UnityEngine.SpriteRenderer icon;
	public tk2dBaseSprite rarity;
	public tk2dBaseSprite glow;
	public TMPro.TextMeshPro lb_title;
	public TMPro.TextMeshPro lb_desc;
	public GameObject ess_block;
	public SpriteRenderer i1_icon;
	public SpriteRenderer i2_icon;
	public SpriteRenderer i3_icon;
	public SpriteRenderer i4_icon;
	public SpriteRenderer i5_icon;
	public TMPro.TextMeshPro i1_count;
	public TMPro.TextMeshPro i2_count;
	public TMPro.TextMeshPro i3_count;
	public TMPro.TextMeshPro i4_count;
	public TMPro.TextMeshPro i5_count;
	public TMPro.TextMeshPro lb_price;
	public TMPro.TextMeshPro lb_count;

	public Color c_essence_good;
	public Color c_essence_bad;

	public BlacksmithCollectionUIButton bt_scrap;
	public BlacksmithCollectionUIButton bt_learn;
	public BlacksmithCollectionUIButton bt_craft;

	public GameObject addSchematicsUI;
	public GameObject normalUI;

	/// <summary>
	/// Position set by SetItem; FindByIndex matches on it.
	/// </summary>
	int index;

	public InventoryItemInfo item { get; private set; }

	/// <summary>
	/// Set only by the learn and scrap clicks, so it points at the slot that started them.
	/// </summary>
	public static BlacksmithCollectionUI SelectedItem { get; private set; }

	public bool CanCraft { get; private set; }

	/// <summary>
	/// Compares the craft cost with the gem count shown in the top menu; an equal count still
	/// allows crafting.
	/// </summary>
	public bool HasGems {
		get {
			return item.costCraft <= AETopMenuGems.self.Gems;
		}
	}

	public static BlacksmithCollectionUI FindByIndex(int index) {
		// Returns the first slot whose index matches, or null.
		return items.Find((BlacksmithCollectionUI obj) =>{ return obj.index == index; });
	}

	void Awake() {
		items.Add(this);
		glow.gameObject.SetActive(false);
	}

	void OnDestroy() {
		items.Remove(this);
	}
	
	public void SetItem(InventoryItemInfo item, int index) {
		this.item = item;
		this.index = index;
		// Reset first so an empty slot never reports itself craftable.
		CanCraft = false;
		if(item == null){
			addSchematicsUI.SetActive(true);
			normalUI.SetActive(false);
		}
		else{
			addSchematicsUI.SetActive(false);
			normalUI.SetActive(true);
			AE.Utils.SetSplitSprite(icon, AE.Utils.GetSpriteIconByItemType(item));
			AE.Utils.SetRarity(rarity, item.itemType, item.rarity);
			lb_title.text = AE.Utils.GetItemTitle(item.name);
			ess_block.SetActive(true);
			lb_desc.gameObject.SetActive(false);

			bt_craft.gameObject.SetActive(true);
			bt_learn.gameObject.SetActive(false);
			// Materials beyond the fifth are neither shown nor checked, since only five rows
			// exist.
			int mats = item.items.Count;
			CanCraft = true;
			// Each row's parent is shown only when that material exists; e.g. three materials show
			// rows 1 to 3 and hide rows 4 and 5.
			i1_icon.transform.parent.gameObject.SetActive(mats > 0);
			i2_icon.transform.parent.gameObject.SetActive(mats > 1);
			i3_icon.transform.parent.gameObject.SetActive(mats > 2);
			i4_icon.transform.parent.gameObject.SetActive(mats > 3);
			i5_icon.transform.parent.gameObject.SetActive(mats > 4);

			if(mats > 0) {
				int mat1_count = SceneBlacksmith.self.MaterialCount(item.items[0]);

				AE.Utils.SetSplitSprite(i1_icon, AE.Utils.GetSpriteIconByItemType(item.items[0].icon, item.items[0].itemType));
				i1_count.text = item.items[0].ccount.ToString();
				// The count text takes the good colour when the owned amount reaches the required
				// ccount, otherwise the bad colour.
				i1_count.color = mat1_count >= item.items[0].ccount ? c_essence_good : c_essence_bad;

				// CanCraft stays true only if every shown material passes HasMaterialForCraft.
				CanCraft = CanCraft && SceneBlacksmith.self.HasMaterialForCraft(item.items[0]);
			}
			if(mats > 1) {
				int mat1_count = SceneBlacksmith.self.MaterialCount(item.items[1]);

				AE.Utils.SetSplitSprite(i2_icon, AE.Utils.GetSpriteIconByItemType(item.items[1].icon, item.items[1].itemType));
				i2_count.text = item.items[1].ccount.ToString();
				i2_count.color = mat1_count >= item.items[1].ccount ? c_essence_good : c_essence_bad;

				CanCraft = CanCraft && SceneBlacksmith.self.HasMaterialForCraft(item.items[1]);
			}
			if(mats > 2) {
				int mat1_count = SceneBlacksmith.self.MaterialCount(item.items[2]);

				AE.Utils.SetSplitSprite(i3_icon, AE.Utils.GetSpriteIconByItemType(item.items[2].icon, item.items[2].itemType));
				AE.Utils.SetSplitSprite(icon, AE.Utils.GetSpriteIconByItemType(item));
				i3_count.text = item.items[2].ccount.ToString();
				i3_count.color = mat1_count >= item.items[2].ccount ? c_essence_good : c_essence_bad;

				CanCraft = CanCraft && SceneBlacksmith.self.HasMaterialForCraft(item.items[2]);
			}
			if(mats > 3) {
				int mat1_count = SceneBlacksmith.self.MaterialCount(item.items[3]);

				AE.Utils.SetSplitSprite(i4_icon, AE.Utils.GetSpriteIconByItemType(item.items[3].icon, item.items[3].itemType));
				i4_count.text = item.items[3].ccount.ToString();
				i4_count.color = mat1_count >= item.items[3].ccount ? c_essence_good : c_essence_bad;

				CanCraft = CanCraft && SceneBlacksmith.self.HasMaterialForCraft(item.items[3]);
			}
			if(mats > 4) {
				int mat1_count = SceneBlacksmith.self.MaterialCount(item.items[4]);

				AE.Utils.SetSplitSprite(i5_icon, AE.Utils.GetSpriteIconByItemType(item.items[4].icon, item.items[4].itemType));
				i5_count.text = item.items[4].ccount.ToString();
				i5_count.color = mat1_count >= item.items[4].ccount ? c_essence_good : c_essence_bad;

				CanCraft = CanCraft && SceneBlacksmith.self.HasMaterialForCraft(item.items[4]);
			}

			lb_price.text = item.costCraft.ToString();
			// The count label is blank for a single item and shows the number for two or more.
			lb_count.text = item.itemCount > 1 ? item.itemCount.ToString() : string.Empty;
		}
	}

	public void ButtonClick(BlacksmithCollectionUIButton.Action action) {
		switch (action) {
			case BlacksmithCollectionUIButton.Action.Craft:
				// Order matters: missing materials are reported before missing gems, so with
				// neither, the essences popup is shown.
				if(HasGems && CanCraft)
				{
					BlacksmithPopupCraft.self.ShowItem(item);
				}else if(!CanCraft)
				{
					BlacksmithPopupNoEssences.self.ShowItem(item);
				}else if(!HasGems)
				{
					AENoFunds.self.Show(AENoFunds.Mode.Gems);
				}

				break;
			case BlacksmithCollectionUIButton.Action.Learn:
				// SelectedItem is set before the scene is told, so it already points at this slot
				// when the scene's ButtonClick runs.
				SelectedItem = this;
				SceneBlacksmith.self.ButtonClick(BlacksmithButton.Action.LearnSchematic);
				break;
			case BlacksmithCollectionUIButton.Action.Scrap:
				SelectedItem = this;
				SceneBlacksmith.self.ButtonClick(BlacksmithButton.Action.RemoveSchematic);
				break;
		}
	}
}

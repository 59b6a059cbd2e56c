/*
 * A popup singleton listing the materials an item lacks: ShowItem collects each material failing
 * HasMaterialForCraft, shows and centres that many icons and hides the rest, and its buttons close
 * it or go to the shop.
 */
using UnityEngine;
using System.Collections.Generic;
using Saga.Database.Entities;
using Saga.Common;

public class BlacksmithPopupNoEssences : MonoBehaviour
{
	public static BlacksmithPopupNoEssences self;

	public GameObject[] icons;

	private AEPopup pop;

	void Awake() {
		self = this;
		pop = GetComponent<AEPopup>();
	}

	void OnDestroy() {
		self = null;
	}

	public void ShowItem (InventoryItemInfo item) {

		List<InventoryItemInfo> list = new List<InventoryItemInfo>();

		foreach(var mat in item.items) {
			if( ! SceneBlacksmith.self.HasMaterialForCraft(mat)) {
				list.Add(mat);
			}
		}

		float offset = 2f;
		// Centres the row with 2-unit spacing; e.g. two missing materials give xx = 1 and
		// positions -1 and 1.
		float xx = (list.Count - 1) * offset * 0.5f;
		
		for(int i = 0; i < icons.Length; i++) {
			// Missing materials beyond the length of the icons array are not shown.
			if(i < list.Count) {
				icons[i].gameObject.SetActive(true);

				AE.Utils.SetSplitSprite(icons[i].transform.GetChild(0).GetComponent<SpriteRenderer>(), AE.Utils.GetSpriteIconByItemType(list[i].icon, list[i].itemType));
				
				Vector3 v = icons[i].transform.localPosition;
				v.x = -xx + i * offset;
				icons[i].transform.localPosition = v;
			}else{
				icons[i].gameObject.SetActive(false);
			}
		}

		pop.Show();
	}

	public void ButtonClick(BlacksmithPopupNoEssencesButton.Action action) {
		switch (action) {
			case BlacksmithPopupNoEssencesButton.Action.Dismiss:
				pop.Hide();
				break;
			case BlacksmithPopupNoEssencesButton.Action.GoShop:
				pop.Hide();
				// Clears the shop's consumables-first flag before loading the Shop level
				// asynchronously.
				SceneShop.showConsumablesFirst = false;
				AE.Utils.LoadLevelAsync("Shop", true, null);
				break;
		}
	}
}

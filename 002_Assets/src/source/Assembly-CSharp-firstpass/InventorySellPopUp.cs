/*
 * Popup for selling some quantity of one item. ShowItem binds the item, picks the price icon and
 * layout, steps the count from 0 to 1 and shows the popup. InventorySellPopupButton instances call
 * Clicked, which steps the count with wrap-around, hides the popup, or on Ok passes the count to
 * the inventory or vault scene, depending on the current chamber. The unit price is the item's gem
 * cost, and the total shown is that price times the count.
 */
using System;
using TMPro;
using UnityEngine;

public class InventorySellPopUp : MonoBehaviour
{
	//-----------------
	public SpriteRenderer icon;
	public tk2dSprite rarity;
	public tk2dSprite costIcon;
	public TextMeshPro title;
	public TextMeshPro quantity;
	public TextMeshPro goldEarn;
	public GameObject sellCountBlock;
	public GameObject sellPriceBlock;
	//-----------------
	public static InventorySellPopUp self;
	public enum Action { Left, Right, Ok, Cancel }
	//-----------------
		private AEPopup popup;
		private InventoryItemInfo item;
		private int count;
	//-----------------
	public int SellCount
	{
		get { return this.count; }
	}
	//-----------------
	public int SellCountMax
	{
		// Valid only after ShowItem, because item is null before that.
		get { return this.item.itemCount; }
	}
	//-----------------
	void Awake()
	{
		InventorySellPopUp.self = this;
		this.popup = GetComponent<AEPopup>();
	}
	//-----------------
	void OnDestroy()
	{
		InventorySellPopUp.self = null;
	}
	//-----------------
	public void ShowItem(InventoryItemInfo item)
	{
		this.item = item;
		this.count = 0;
		this.title.text = AE.Utils.GetItemTitle(item.name);
		this.quantity.text = "0/" + item.itemCount;
		this.goldEarn.text = "+0";
		
		// CoinsOrGemsPrice returns false, so the second sprite at 0.85 scale is the one that
		// appears.
		if(CoinsOrGemsPrice())
		{
			this.costIcon.SetSprite("a025");
			this.costIcon.scale = Vector3.one;
		}
		else
		{
			this.costIcon.SetSprite("a024");
			this.costIcon.scale = Vector3.one * 0.85f;
		}
		
		AE.Utils.SetSplitSprite(this.icon, AE.Utils.GetSpriteIconByItemType(item));
		
		if( item.rarity != Saga.Common.Rarity.NA && item.itemType == Saga.Common.RewardItemType.EQUIPPMENT)
		{
			this.rarity.GetComponent<Renderer>().enabled = true;
			this.rarity.SetSprite(R.RarityString[item.rarity]);
		}
		else
			this.rarity.GetComponent<Renderer>().enabled = false;
		
		// Equipment hides the count stepper and moves the price block up to y 0.85; other items
		// keep the stepper and put the price at y -0.6.
		this.sellCountBlock.SetActive(item.itemType != Saga.Common.RewardItemType.EQUIPPMENT);
		var pos = this.sellPriceBlock.transform.localPosition;
		pos.y = item.itemType != Saga.Common.RewardItemType.EQUIPPMENT? -0.6f : 0.85f;
		this.sellPriceBlock.transform.localPosition = pos;
		// Starting from 0, one Right step gives 1. This holds even for an item count of 0, since 0
		// equals the maximum and the count wraps to 1.
		this.Clicked(Action.Right);
		this.popup.Show();
	}
	//-----------------
	public void Clicked(Action bt_type)
	{
		switch(bt_type)
		{
		case Action.Left:
			{
				// Left below 1 wraps to the maximum: with 5 owned, 2 goes to 1 and 1 goes to 5.
				if(count > 1)
				{
					count--;
					this.UpdateUI();
				}
				else if(count == 1)
				{
					count = item.itemCount;
					this.UpdateUI();
				}
				break;
			}
		
		case Action.Right:
			{
				// Right past the maximum wraps to 1: with 5 owned, 5 goes to 1.
				if(count < item.itemCount)
				{
					count++;
					this.UpdateUI();
				}
				else if(count == item.itemCount)
				{
					count = 1;
					this.UpdateUI();
				}
				break;
			}
		
		case Action.Cancel:
			{
				this.popup.Hide();
				break;
			}
		
		case Action.Ok:
			{
				// Only the Inventory and Vault chambers sell; in any other chamber Ok just hides
				// the popup.
				if(Chamber.CurrentChamberID.Equals("Inventory"))
					SceneInventory.self.SellSelectedItem(count);
				else if(Chamber.CurrentChamberID.Equals("Vault"))
					SceneVault.self.SellSelectedItem(count);
				this.popup.Hide();
				break;
			}
		}
	}
	//-----------------
	void UpdateUI()
	{
		int price;
		this.CoinsOrGemsPrice(out price);
		quantity.text = count + "/" + item.itemCount;
		// A gem cost of 20 with a count of 3 shows "+60".
		goldEarn.text = "+" + (price * count);
	}
	//-----------------
	bool CoinsOrGemsPrice()
	{
		int p; return this.CoinsOrGemsPrice(out p);
	}
	//-----------------
	bool CoinsOrGemsPrice(out int price)
	{
		// Puts the gem cost in price and returns false in every case.
		price = this.item.costGems;
		return false;
	}
}

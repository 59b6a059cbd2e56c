/*
 * Fills one reward row: the inventory helper gets the icon, mask, count and rarity, the texts get
 * title and description, and the row starts fully transparent.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPanelVictoryReward : MonoBehaviour {
	public UIInventoryItemHelper helperItem;
	public Text textTitle;
	public Text textDescription;
	public Text textCount;


	public void init(Sprite thumbnail, Sprite alpha, Saga.Common.Rarity rarity, 
	                 string title, string description, int count){		

		helperItem.init(thumbnail, alpha, count, rarity);
		
		textTitle.text = title;		
		textDescription.text = description;

		GetComponent<CanvasGroup>().alpha = 0;
	}
}

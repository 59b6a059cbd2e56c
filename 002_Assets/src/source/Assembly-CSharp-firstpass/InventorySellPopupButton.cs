/*
 * Button inside the sell popup that forwards its configured Action to InventorySellPopUp.self when
 * clicked. The Ok button also holds itself in the static bt_sell while it exists, and deactivating
 * any of these buttons turns off its collider and fades it.
 */
using UnityEngine;
using TMPro;

public class InventorySellPopupButton : AE.Button
{
	public InventorySellPopUp.Action action;
	public static InventorySellPopupButton bt_sell;
	
	protected override void Awake()
	{
		base.Awake();
		if(this.action == InventorySellPopUp.Action.Ok)
			InventorySellPopupButton.bt_sell = this;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if(this.action == InventorySellPopUp.Action.Ok)
			InventorySellPopupButton.bt_sell = null;
	}
	
	protected override void OnClick()
	{
		base.OnClick();
		InventorySellPopUp.self.Clicked(this.action);
	}
	
	protected override void OnToogleActive(bool active)
	{
		base.OnToogleActive (active);
		// Turning off the collider blocks clicks while the button is inactive; the sprite and the
		// first child's TextMeshPro are tinted to 75% alpha.
		GetComponent<Collider2D>().enabled = active;
		this.rend2.color = active? Color.white : new Color(1,1,1,0.75f);
		if(this.trans.childCount != 0)
			this.trans.GetChild(0).GetComponent<TextMeshPro>().color = active? Color.white : new Color(1,1,1,0.75f);
	}
}

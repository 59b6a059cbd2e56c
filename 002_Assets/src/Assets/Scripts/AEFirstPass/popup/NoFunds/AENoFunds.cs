/*
 * Shows a popup telling the player they lack a currency, in one of two modes (Gems or Keys). Show
 * stores the mode, sets the title from a mode-specific localized string and opens the attached
 * AEPopup. Later, AENoFundsButton clicks come back through ButtonClick, which uses the stored mode
 * to open BuyPremiumPopUp in the matching mode. The static self is set in Awake and cleared in
 * OnDestroy so the buttons can reach the live instance.
 */
using System;
using AE;
using UnityEngine;

public class AENoFunds : MonoBehaviour
{
	public TMPro.TextMeshPro lb_title;
	
	public static AENoFunds self;
	
	private AEPopup pop;
	
	/// <summary>
	/// Set by Show and read by ButtonClick, so Show must run before a GoPremiumShop click to pick
	/// the right shop tab.
	/// </summary>
	private Mode mode;
	public enum Mode
	{
		Gems,
		Keys,
	}
	
	void Awake()
	{
		self = this;
		pop = GetComponent<AEPopup>();
	}
	void OnDestroy()
	{
		self = null;
	}
	public void	ButtonClick(AENoFundsButton.Action action)
	{
		switch (action) {
			case AENoFundsButton.Action.Dismiss:
				pop.Hide();
				break;
			case AENoFundsButton.Action.GoPremiumShop:
				switch (mode) {
					case Mode.Gems:
						BuyPremiumPopUp.Instance.Show(BuyPremiumPopUp.Mode.Gems);
						break;
					case Mode.Keys:
						BuyPremiumPopUp.Instance.Show(BuyPremiumPopUp.Mode.Keys);
						break;
				}
				// The no-funds popup hides only after the premium shop has been asked to show.
				pop.Hide();
				break;
		}
	}
	
	public void Show(Mode mode)
	{
		this.mode = mode;
		switch (mode) {
			case Mode.Gems:
				lb_title.text = LocalLang.findTextWithStringId("pop_no_gems_title");
				break;
			case Mode.Keys:
				lb_title.text = LocalLang.findTextWithStringId("pop_no_gems_title1");
				break;
		}
		
		pop.Show();
	}
	
	public void Hide()
	{
		pop.Hide();
	}
}

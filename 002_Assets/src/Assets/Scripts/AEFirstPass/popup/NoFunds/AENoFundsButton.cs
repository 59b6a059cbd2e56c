/*
 * Button that forwards its configured action to AENoFunds.self on click, so an AENoFunds instance
 * must be alive when it is pressed.
 */
using AE;

public class AENoFundsButton : Button
{	
	public Action action;
	public enum Action
	{
		Dismiss, GoPremiumShop,
	}
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void OnClick ()
	{
		base.OnClick();
		AENoFunds.self.ButtonClick(action);
	}
	
	
}

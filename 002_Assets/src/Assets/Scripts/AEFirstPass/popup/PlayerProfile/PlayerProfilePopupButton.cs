/*
 * Button that sends its configured action to PlayerProfilePopup.self.ButtonClick after the base
 * click handling, so a PlayerProfilePopup must be alive when it is pressed.
 */
using AE;

public class PlayerProfilePopupButton : Button
{	
	public Action action;
	public enum Action
    {
        Dismiss,
		ChangeNamePop, 
		LogInOut,
		ShowLevelUpRewardsPopup,
		ShowDailyRewardsPopup
	}

	protected override void OnClick()
	{
		base.OnClick();
		
		PlayerProfilePopup.self.ButtonClick(action);
	}
}

/*
 * Fills and shows the player profile popup: rank, name, level, experience bar, rank icon and login
 * state. ButtonClick routes PlayerProfilePopupButton actions to dismiss, rename, log out, or open
 * the reward popups. Renaming goes through AEPopupSavePlayerName: this popup listens for its
 * name-saved and did-hide events to refresh itself. Logging out sends a combined sync-and-logout
 * request and, in the reply, resets local login state and reloads scene 0 after a short delay.
 */
using System;
using AE;
using UnityEngine;

public class PlayerProfilePopup : MonoBehaviour
{
	public TMPro.TextMeshPro lb_plr_name;
	public TMPro.TextMeshPro lb_rank;
	public TMPro.TextMeshPro lb_lvl;
	public TMPro.TextMeshPro lb_exp;
	public TMPro.TextMeshPro lb_account;
	
	public PlayerProfilePopupButton bt_login;
	public PlayerProfilePopupButton bt_lvl_rewards;
	public TMPro.TextMeshPro lb_bt_login;
	
	public AEProgressBar xpBar;
	public tk2dSprite icon;
	
	public static PlayerProfilePopup self;
	
	private AEPopup pop;
	
	void Awake () 
	{
		self = this;
		pop = GetComponent<AEPopup>();
	}
	
	/// <summary>
	/// The Show handler is attached only while this popup is opening or open and detached when it
	/// hides. Since Show ends by calling pop.Show(), leaving it attached would reopen the profile
	/// whenever the name popup closed elsewhere.
	/// </summary>
	void Start ()
	{
		// refresh the profile when the name popup hides
		pop.OnWillShow += () => {
			AEPopupSavePlayerName.self.pop.OnDidHide += Show;
		};
		pop.OnDidHide += () => {
			AEPopupSavePlayerName.self.pop.OnDidHide -= Show;
		};
	}
	
	void OnDestroy()
	{
		self = null;
	}
	
	/// <summary>
	/// Removes itself after it runs, so each ChangeNamePop click updates the label once, on the
	/// next save.
	/// </summary>
	void nameUpdated()
	{
		lb_plr_name.text = PlayerInfo.sharedInstance.userName.ToString();
		AEPopupSavePlayerName.self.OnNameSaved -= nameUpdated;
	}
	
	/// <summary>
	/// Called by name through Invoke from the logout reply. It leaves the map before starting the
	/// async load of scene index 0.
	/// </summary>
	void LoadLoginScene()
	{
		Chamber.ExitMap();

		Application.LoadLevelAsync(0);
	}
	
	/// <summary>
	/// Rebuilds every label each time it is called, which lets it double as the refresh handler
	/// after renaming.
	/// </summary>
	public void Show()
	{
		Ranking.Rank rank = Ranking.CurrentRank;
		lb_rank.text = Utils.ReplaceStrings("{0} {1} - {2}", LocalLang.findTextWithStringId("rank"), rank.rank, LocalLang.findTextWithStringId(rank.title) );
		
		lb_plr_name.text = PlayerInfo.sharedInstance.userName;
		lb_lvl.text = LocalLang.findTextWithStringId("pprofile_lb_lvl") + " " + AETopMenu.self.Info.level;
		// Experience is shown relative to the current level's span, for example exp_min 100,
		// exp_max 250, current 30 gives "30 / 150" and a bar progress of 0.2.
		lb_exp.text = AETopMenu.self.Info.experienceCurrent + " / " + (AETopMenu.self.Info.GetCurrentLevelData().exp_max - AETopMenu.self.Info.GetCurrentLevelData().exp_min);
		xpBar.Progress = ((float)AETopMenu.self.Info.experienceCurrent) / ((float)(AETopMenu.self.Info.GetCurrentLevelData().exp_max - AETopMenu.self.Info.GetCurrentLevelData().exp_min));
		icon.SetSprite(rank.icon);
		
		// Only LoginMode.Login shows the stored email and the logout button sprites; every other
		// mode shows the not-logged-in text and login sprites.
		if (R.LoggedIn == LoginMode.Login) 
		{
			lb_account.text = UserPrefs.GetStringByKey(UserPrefsKey.key_login_email);
			lb_bt_login.text = LocalLang.findTextWithStringId("lb_logout");
			bt_login.SetDefaultSpriteName("a016");
			bt_login.tk2dSpriteClicked = "a017";
		} 
		else 
		{
			lb_account.text = LocalLang.findTextWithStringId("lb_no_logged_in");
			lb_bt_login.text = LocalLang.findTextWithStringId("lb_login");
			bt_login.SetDefaultSpriteName("a006");
			bt_login.tk2dSpriteClicked = "a038";
		}
		
		pop.Show();
    }
	
	public void	ButtonClick(PlayerProfilePopupButton.Action action)
	{
		switch (action) {
		case PlayerProfilePopupButton.Action.Dismiss:
			pop.Hide();
			break;
			
		case PlayerProfilePopupButton.Action.ChangeNamePop:
			// Pre-fills the name field with the current name before the rename popup opens, then
			// subscribes nameUpdated to pick up the saved value.
			AEPopupSavePlayerName.self.input_name.text = PlayerInfo.sharedInstance.userName;
			AEPopupSavePlayerName.self.Show();
			AEPopupSavePlayerName.self.OnNameSaved += nameUpdated;
			break;
			
		case PlayerProfilePopupButton.Action.LogInOut:
			// The profile hides before the request is sent, so it is closed while the reply is
			// pending.
			pop.Hide();
			
			// Syncs the device UserPrefs and logs out in one request, sending the player id and
			// the serialized prefs as inputs.
			UnifiedRequest.Instance.AppendRequest(RequestMode.UserPrefsSync, RequestMode.Logout);
			UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
			UnifiedRequest.Instance.AppendInputField(InputParam.DeviceUserPrefs, UserPrefs.Serialize());
			UnifiedRequest.Instance.Send((DBOutput data) => {
				// Player data is cleared and prefs rewound only if the mode was Login when the
				// reply arrived. The mode is then reset to None in every case.
				if (R.LoggedIn == LoginMode.Login) {
					PlayerInfo.sharedInstance.Clear();
					UserPrefs.rewind(true);
				}
				R.LoggedIn = LoginMode.None;
				LoadingScreen.Instance.Show(LoadingScreen.Mode.FullScreen, LoadingScreen.TransitionMode.Fade);
				// The 0.5 second delay gives the loading-screen fade time to start before the
				// scene load begins.
				Invoke("LoadLoginScene", 0.5f);
			});
			break;
			
		case PlayerProfilePopupButton.Action.ShowLevelUpRewardsPopup:
			PlayerLevelUpPopup.self.Show(null);
			break;
			
		case PlayerProfilePopupButton.Action.ShowDailyRewardsPopup:
			DailyRewardsPopup.self.Show();
			break;
		}
	}
}

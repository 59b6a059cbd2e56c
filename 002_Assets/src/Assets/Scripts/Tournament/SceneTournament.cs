/*
 * Runs the tournament screen. Enter clears cached players and asks the top menu for data. The
 * tournament response fills tourData, reloads the level list, finishes the base Enter and
 * refreshes buttons, labels and the stamina ticker. The level scroll view pulls its rows from
 * tourData through delegates set in Awake. ButtonClick joins, loads and shows players, or hides
 * the popup, and each player's squad details are fetched on demand and cached on that player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneTournament : Chamber
{
	private delegate void voidTournamentPlayers(TournamentPlayerList players);

	public AEScrollViewHandler scrollLevels;

	public TMPro.TextMeshPro lb_time_left;
	public TMPro.TextMeshPro lb_stamina;
	public tk2dClippedSprite icon0_stamina;
	public tk2dClippedSprite icon1_stamina;
	public TMPro.TextMeshPro lb_rank;

	public TournamentButton bt_join;
	public TournamentButton bt_players;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy; buttons and level rows call back through it.
	/// </summary>
	public static SceneTournament self;

	public int MaxAvailableLevel { get { return tourData.player.MaxLevelAvailable; } }
	public int Stamina { get { return (int)tourData.player.Stamina; } }

	[HideInInspector]
	public bool NeedGoTournamentScene;
	
	private TournamentResponse tourData;
	private TournamentPlayerList players;

	protected override void Awake()
	{
		self = this;
		
		base.Awake();

		scrollLevels.del_ItemsCount = LevelsItemCount;
		scrollLevels.del_SetItemAtRow = LevelsSetItemAtRow;
	}
	protected override void OnDestroy()
	{
		self = null;
		
		scrollLevels.del_ItemsCount = null;
		scrollLevels.del_SetItemAtRow = null;

		base.OnDestroy();
	}

	protected override void Enter()
	{
		NeedGoTournamentScene = false;
		players = null;
		// Reloads with whatever tourData holds; before any response the row count is zero.
		scrollLevels.ReloadData();
		// The response callback calls base.Enter, so the scene finishes entering only after data
		// arrives.
		AETopMenu.self.RequestData(requestTopMenuData);
	}
	protected override void Exit()
	{
		base.Exit();
		// coStamina is started by name, and stopping by name is what ends it.
		StopCoroutine("coStamina");
	}

	/// <summary>
	/// Passed to the top menu, which supplies the finish callback. The request sends Join as false,
	/// unlike JoinTournament, and finilize runs once the UI is updated.
	/// </summary>
	private void requestTopMenuData(AE.voidEmpty finilize) {
		AE.UnifiedRequest.Instance.AppendRequest(AE.RequestMode.Tournament);
		AE.UnifiedRequest.Instance.AppendInputField(AE.InputParam.Join, false);
		AE.UnifiedRequest.Instance.AppendInputField(AE.InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
		AE.UnifiedRequest.Instance.Send((AE.DBOutput data) => {
			tourData = data.Tournament;
			scrollLevels.ReloadData();

			base.Enter();
			RefreshUIOnTournamentDataUpdate();

			finilize();
		});
	}
	/// <summary>
	/// Zero rows until both tourData and its player exist, so reloads before data arrive are
	/// harmless.
	/// </summary>
	int LevelsItemCount() {
		if (tourData == null || tourData.player == null) {
			return 0;
		}

		return tourData.player.encounters.Count;
	}
	void LevelsSetItemAtRow(GameObject obj, int row) {
		obj.transform.GetComponent<TournamentLevelUI>().SetItem(tourData.player.encounters[row]);
	}

	/// <summary>
	/// Finds the player by pid in the list loaded by GetPlayers. The first call for a player
	/// requests party and inventory and stores the SquadInfo on it, and later calls answer from
	/// that cache.
	/// </summary>
	public void GetPlayerInfo(string pid, voidSquadInfo callback) {
		TournamentPlayer tp = players.Find(delegate(TournamentPlayer obj) {
			return obj.pid.Equals(pid);
		});

		if (tp.info == null) {
			AE.UnifiedRequest.Instance.AppendInputField(AE.InputParam.PlayerID, pid);
			AE.UnifiedRequest.Instance.AppendInputField(AE.InputParam.DeviceID, tp.deviceID);
			AE.UnifiedRequest.Instance.AppendRequest(AE.RequestMode.PlayerParty, AE.RequestMode.PlayerInventory);
			AE.UnifiedRequest.Instance.Send((AE.DBOutput data) => {
				tp.info = new SquadInfo(data.Inventory, data.Squad);
				callback (tp.info);
			});
		} else {
			callback (tp.info);
		}
	}
	
	public void ButtonClick(TournamentButton.Action action)
	{
		switch (action)
		{
			case TournamentButton.Action.Join:
				JoinTournament();
				break;
			case TournamentButton.Action.Players:
				// Loads the list, then opens the popup with the entry whose pid matches the
				// current player.
				GetPlayers ((TournamentPlayerList players) => {
					TournamentPopup.self.Show (players, players.Find (delegate(TournamentPlayer obj) {
						return obj.pid.Equals (tourData.player.pid);
					}));
				});
				break;
			case TournamentButton.Action.PlayersPopupDismiss:
				TournamentPopup.self.pop.Hide();
				break;
		}
	}

	private void JoinTournament() {
		AE.UnifiedRequest.Instance.AppendRequest(AE.RequestMode.Tournament);
		AE.UnifiedRequest.Instance.AppendInputField(AE.InputParam.Join, true);
		AE.UnifiedRequest.Instance.AppendInputField(AE.InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
		AE.UnifiedRequest.Instance.Send((AE.DBOutput data) => {
			tourData = data.Tournament;
			scrollLevels.ReloadData();
			RefreshUIOnTournamentDataUpdate();
		});
	}
	private void RefreshUIOnTournamentDataUpdate() {
		// Join shows only while Available, while time, players button, stamina and rank apply when
		// Joined or Closed.
		bt_join.gameObject.SetActive(tourData.status == TournamentStatus.Available);

		lb_time_left.gameObject.SetActive(tourData.status == TournamentStatus.Joined
		                                  || tourData.status == TournamentStatus.Closed);
		bt_players.Active = tourData.status == TournamentStatus.Joined
			|| tourData.status == TournamentStatus.Closed;

		if (tourData.status == TournamentStatus.Joined
		    || tourData.status == TournamentStatus.Closed) {
			lb_stamina.text = tourData.player.Stamina.ToString();
			lb_rank.text = tourData.player.Rank.ToString();

			StartCoroutine("coStamina");
		}
	}

	/// <summary>
	/// Fetches players once per scene entry, since Enter clears the cache. The first load builds
	/// the current player's info from local inventory and squad. Both paths merge and sort via
	/// AddCurrentPlayerToListAndSortByIndex before the callback.
	/// </summary>
	private void GetPlayers(SceneTournament.voidTournamentPlayers callback) {
		if (players == null) {
			AE.UnifiedRequest.Instance.AppendRequest(AE.RequestMode.TournamentPlayers);
			AE.UnifiedRequest.Instance.AppendInputField(AE.InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
			AE.UnifiedRequest.Instance.AppendInputField(AE.InputParam.TournamentID, tourData.player.DocID);
			AE.UnifiedRequest.Instance.Send((AE.DBOutput data) => {
				players = data.TournamentPlayers;

				tourData.player.info = new SquadInfo(AE.PlayerData.Inventory, AE.PlayerData.Squad);
				tourData.AddCurrentPlayerToListAndSortByIndex(players);

				callback (players);
			});
		} else {
			tourData.AddCurrentPlayerToListAndSortByIndex(players);
			callback (players);
		}
	}
	
	/// <summary>
	/// Each second adds elapsed ms × 0.001 × StaminaPerSecond to the stored stamina; for example,
	/// 1000 ms at 0.02 per second adds 0.02. The label updates only when the whole part changes.
	/// Both icons are clipped to full width and a height of StaminaFraction.
	/// </summary>
	private IEnumerator coStamina()
	{
		int staminaInt = (int)tourData.player.Stamina;
		lb_stamina.text = staminaInt.ToString();
		
		long lastMilis = AE.Utils.Miliseconds;

		while (true)
		{
			long milisDiff = AE.Utils.Miliseconds - lastMilis;
			float sDiff = ((float)milisDiff) * 0.001f * tourData.player.StaminaPerSecond;
			tourData.player.Stamina += sDiff;
			lastMilis = AE.Utils.Miliseconds;

			if (staminaInt != (int)tourData.player.Stamina) {
				staminaInt = (int)tourData.player.Stamina;
				lb_stamina.text = staminaInt.ToString();
			}
			
			Rect rect = new Rect(0, 0, 1, tourData.player.StaminaFraction());
			icon0_stamina.ClipRect = rect;
			icon1_stamina.ClipRect = rect;
			
			yield return new WaitForSeconds(1.0f);
		}
	}
}

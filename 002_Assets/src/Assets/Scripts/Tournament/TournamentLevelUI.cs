/*
 * One row of the tournament level list. SetItem shows the level and enables encounter buttons by
 * level limit and completion order. A click calls EnterEncounter, which sends a quest request,
 * then an explore request, fills the battle info from local player data and enters the battle
 * scene.
 */
using UnityEngine;

public class TournamentLevelUI : MonoBehaviour
{
	public TMPro.TextMeshPro lb_level;
	public TournamentLevelUIEncButton[] bt_encs;

	private TournamentLevel item;

	/// <summary>
	/// Returns at zero stamina. EnterQuest is appended only for an Available level, and the explore
	/// request is sent only after the first one returns.
	/// </summary>
	void EnterEncounter(int encIndex) {
		if (SceneTournament.self.Stamina == 0) {
			return;
		}
		
		SceneTournament.self.NeedGoTournamentScene = true;

		if (item.Status == Saga.Common.QuestStatus.Available) {
			AE.UnifiedRequest.Instance.AppendRequest(AE.RequestMode.EnterQuest);
		}
		AE.UnifiedRequest.Instance.AppendInputField(AE.InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
		AE.UnifiedRequest.Instance.AppendInputField(AE.InputParam.QuestID, item.QuestID);
		AE.UnifiedRequest.Instance.Send((AE.DBOutput d) => {
			AE.UnifiedRequest.Instance.AppendRequest(AE.RequestMode.Explore);
			AE.UnifiedRequest.Instance.AppendInputField(AE.InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
			AE.UnifiedRequest.Instance.AppendInputField(AE.InputParam.QuestID, item.QuestID);
			AE.UnifiedRequest.Instance.AppendInputField(AE.InputParam.EncounterID, item.Encounters[encIndex].encounterID);
			AE.UnifiedRequest.Instance.Send((AE.DBOutput data) => {
				BattleInfo battleInfo = data.Explore.battleInfo;
				battleInfo.bossKilled = false;
				battleInfo.PlayerItems = AE.PlayerData.Inventory.items;
				battleInfo.PlayerUnits = AE.PlayerData.Squad.units;
				battleInfo.PersistentPlayerActions = AE.PlayerData.Squad.Actions;
				
				QuestEncounterUI.battleInfo = battleInfo;
				SceneBattle.self.Enter();
			});
		});
	}

	public void SetItem(TournamentLevel item) {
		this.item = item;
		
		int lvl = item.Encounters[0].level;
		lb_level.text = "Level : " + lvl;
		
		// A button is active when the level is within MaxAvailableLevel, its encounter is not
		// completed and the previous one is. For example, with encounter 0 completed and 1 not,
		// only button 1 is active. Encounters needs at least bt_encs.Length entries.
		for (int i = 0; i < bt_encs.Length; i++) {
			bool isActive = lvl <= SceneTournament.self.MaxAvailableLevel
				&& item.Encounters[i].status != Saga.Common.QuestStatus.Completed;
			if (i > 0 && isActive && item.Encounters[i-1].status != Saga.Common.QuestStatus.Completed) {
				isActive = false;
			}
			bt_encs[i].icon_complete.gameObject.SetActive(item.Encounters[i].status == Saga.Common.QuestStatus.Completed);
			bt_encs[i].Active = isActive;
		}
	}
	
	public void ButtonClick(TournamentLevelUIEncButton.Action action)
	{
		switch (action)
		{
			case TournamentLevelUIEncButton.Action.Enc1:
				EnterEncounter(0);
				break;
			case TournamentLevelUIEncButton.Action.Enc2:
				EnterEncounter(1);
				break;
			case TournamentLevelUIEncButton.Action.Enc3:
				EnterEncounter(2);
				break;
			case TournamentLevelUIEncButton.Action.Enc4:
				EnterEncounter(3);
				break;
		}
	}
}

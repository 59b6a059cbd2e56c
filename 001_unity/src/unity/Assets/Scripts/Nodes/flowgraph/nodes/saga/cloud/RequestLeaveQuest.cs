/*
 * Flowgraph node that tells the server the player is leaving the quest. It sends a battle report
 * built like RequestBattleWonWithData's together with a leave request. The request mode depends on
 * whether the boss was killed. If the node is still running when the reply arrives, it ends,
 * stores the notify result on the battle and continues through OnFinished.
 */
using Saga;
using Saga.Common;
using Saga.Database.Entities;
using UnityEngine;
using Action = Saga.Database.Entities.Action;
using AE;

namespace flowgraph.nodes.saga.cloud
{
	[System.Serializable]
	[FlowgraphInput("Sync", AnchorType.None)]
	[FlowgraphOutput("OnFinished", AnchorType.Default)]
	[FlowgraphOutput("OnFailed", AnchorType.Default)]
	public class RequestLeaveQuest : Node
	{
		public void Sync()
		{
			start();
		}
		public override void start()
		{
			base.start();
			// These reads go through BattleController.Instance.battle directly, so a battle must
			// exist when the node starts.
			string playerId = BattleController.Instance.battle.PlayerId;
			string mainQuestId = BattleController.Instance.battle.MainQuestId;

			NotifyBattleData notifyData = createNotifyData();

			var request = UnifiedRequest.Instance;
			request.AppendRequest(RequestMode.PvE);
			// bossKilled picks LeaveDungeonSuccess, otherwise LeaveDungeonFailure; either one
			// follows the PvE mode in the same request.
			if (BattleController.Instance != null && BattleController.Instance.battle != null && BattleController.Instance.battle.bossKilled)
				request.AppendRequest(RequestMode.LeaveDungeonSuccess);
			else
				request.AppendRequest(RequestMode.LeaveDungeonFailure);
			// The PlayerId field comes from the battle, while the notify data carries PlayerInfo's
			// playerId.
			request.AppendInputField(InputParam.PlayerId, playerId);
			request.AppendInputField(InputParam.QuestId, mainQuestId);
			request.AppendInputField(InputParam.NotifyBattle, notifyData);
			request.Send(delegate(DBOutput outputData)
			{
				if (isRunning)
				{
					// update notify result
					end();
					if (BattleController.Instance && BattleController.Instance.battle != null)
						BattleController.Instance.battle.LastNotifyBattleResult = outputData.NotifyBattle;
					SyncVia("OnFinished");
				}
			});
		}

		private NotifyBattleData createNotifyData()
		{
			NotifyBattleUnitDataList unitDataList = new NotifyBattleUnitDataList();
			BattleSlots slots = BattleController.Instance.AllSlots.AllNotEmpty().WithRelation(Relation.Ally);
			foreach (BattleSlotBase s in slots)
			{
				PersistentStatList statList = new PersistentStatList();
				statList.setStatValue(SkillStats.EndHealth, s.statsRel.HP);
				PersistentActionList actionList = new PersistentActionList();
				foreach (Effect effect in s.effects)
				{
					// Unlike the won-battle report, effects are chosen by the action's skill type,
					// Active or Passive, rather than by the Ongoing effect type.
					if (effect.action.Type == SkillTypes.Active || effect.action.Type == SkillTypes.Passive)
					{
						PersistentAction p = effect.action as PersistentAction;
						if (p != null)
							actionList.Add(p);
					}
				}
				NotifyBattleUnitData unitData = new NotifyBattleUnitData(s.Entity.UnitID, s.Slot, statList,
					actionList, s.kills, s.Alive ? BattleController.Instance.battle.Experience : 0.0f, s.Alive);
				unitDataList.Add(unitData);
			}
			NotifyBattleData data = new NotifyBattleData(PlayerInfo.sharedInstance.playerId, BattleController.Instance.battle.MainQuestId,
				BattleController.Instance.battle.SubQuestId, BattleController.Instance.battle.Floor, 0,
				BattleController.Instance.battle.GemsBought + BattleController.Instance.battle.GemsGained,
				BattleController.Instance.battle.Experience, unitDataList);
			data.ItemsGained = BattleController.Instance.battle.ItemsGained.ToItemRefList();
			data.ItemsUsed = BattleController.Instance.battle.ItemsUsed;
			return data;
		}
	}
}

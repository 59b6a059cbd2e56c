/*
 * Flowgraph node that reports a won battle to the server. Starting it pauses the music, packs the
 * ally units' state into a NotifyBattleData and sends it as a PvE request. When the reply arrives
 * and the node is still running, the node ends. The result is stored on the current battle and on
 * the Result output, and control moves on through OnFinished.
 */
using UnityEngine;
using Saga.Common;
using Saga.Database.Entities;
using Action = Saga.Database.Entities.Action;
using AE;

namespace flowgraph.nodes.saga.cloud
{
	[System.Serializable]
	[FlowgraphInput("Sync", AnchorType.None)]
	[FlowgraphOutput("OnFinished", AnchorType.Default)]
	[FlowgraphOutput("OnFailed", AnchorType.Default)]
	[FlowgraphOutput("Result", AnchorType.Types)]
	public class RequestBattleWonWithData : Node
	{
		public void Sync()
		{
			start();
		}

		public override void start()
		{
			base.start();
			SoundManager.sharedManager.music.pause();

			NotifyBattleData notifyData = createNotifyData();

			var request = UnifiedRequest.Instance;
			request.AppendRequest(RequestMode.PvE);
			request.AppendInputField(InputParam.NotifyBattle, notifyData);
			request.Send(delegate(DBOutput outputData)
			{
				// A reply that arrives after the node has stopped running is ignored.
				if (isRunning)
				{
					// update notify result
					end();
					if (BattleController.Instance && BattleController.Instance.battle != null)
						BattleController.Instance.battle.LastNotifyBattleResult = outputData.NotifyBattle;
					// set output value
					setValue("Result", outputData.NotifyBattle);
					SyncVia("OnFinished");
					// the victory panel, filled from the report (no node of the graph opens a panel)
					PanelManager.showAllDialogs("popUpVictory");
				}
			});
		}

		private NotifyBattleData createNotifyData()
		{
			NotifyBattleUnitDataList unitDataList = new NotifyBattleUnitDataList();
			// Only non-empty ally slots are reported. Every one gets the battle's full Experience
			// whether alive or not, unlike RequestLeaveQuest, which gives dead units zero.
			BattleSlots slots = BattleController.Instance.AllSlots.AllNotEmpty().WithRelation(Relation.Ally);
			foreach (BattleSlotBase s in slots)
			{
				PersistentStatList statList = new PersistentStatList();
				statList.setStatValue(SkillStats.EndHealth, s.statsRel.HP);
				PersistentActionList actionList = new PersistentActionList();
				foreach (Effect effect in s.effects)
				{
					// Only Ongoing effects whose action is a PersistentAction are carried over.
					if (effect.effectType == ActionType.Ongoing)
					{
						PersistentAction p = effect.action as PersistentAction;
						if (p != null)
							actionList.Add(p);
					}
				}
				NotifyBattleUnitData unitData = new NotifyBattleUnitData(s.Entity.UnitID, s.Slot, statList,
					actionList,  s.kills, BattleController.Instance.battle.Experience, s.Alive);
				unitDataList.Add(unitData);
			}
			// Gems reported here are GemsGained only, without GemsBought.
			NotifyBattleData data = new NotifyBattleData(PlayerInfo.sharedInstance.playerId, BattleController.Instance.battle.MainQuestId,
				BattleController.Instance.battle.SubQuestId, BattleController.Instance.battle.Floor, 0, BattleController.Instance.battle.GemsGained,
				BattleController.Instance.battle.Experience, unitDataList);
			data.ItemsGained = BattleController.Instance.battle.ItemsGained.ToItemRefList();
			data.ItemsUsed = BattleController.Instance.battle.ItemsUsed;
			return data;
		}
	}
}

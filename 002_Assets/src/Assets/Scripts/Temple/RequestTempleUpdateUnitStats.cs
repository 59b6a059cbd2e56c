/*
 * Builds the per-unit notification list from battle slots. For each slot it records current HP as
 * a persistent stat and copies the slot's persistent actions, skipping level-up ones. It then
 * packs these with unit ID, slot, kills, experience and alive state.
 */
using Saga.Database;
using Saga.Database.Entities;

public class RequestTempleUpdateUnitStats
{
	public static NotifyBattleUnitDataList CreateNotifyBattleUnitDataList(BattleSlots units) 
	{
		NotifyBattleUnitDataList notifyBattleUnitsList = new NotifyBattleUnitDataList();
		
		foreach (BattleSlotBase item in units) {
			PersistentStatList persistentStats = new PersistentStatList();
			persistentStats.setStatValue(Saga.Common.SkillStats.HP, item.statsRel.HP);
			
			PersistentActionList persistentActions = new PersistentActionList();
			foreach (Effect eff in item.effects) {
				if (eff.effectType == ActionType.Persistent && eff.action.Type != Saga.Common.SkillTypes.LevelUp) // remove level-up action from temple effect
				{
					// Only effects whose action really is a PersistentAction are kept. Icon, title
					// and description ids are written onto it from the action's own getters, so
					// the notification carries them.
					PersistentAction pa = eff.action as PersistentAction;
					if (pa != null) {
						pa.setSmallIcon(eff.action.getSmallIcon());
						pa.PersistentTitleId = eff.action.getTitleId();
						pa.PersistentDescriptionId = eff.action.getDescriptionId();
						
						AE.Utils.printFormat("action [{0}]", pa.ToJSON);
						persistentActions.Add(pa);
					}
				}
			}
			
			notifyBattleUnitsList.Add(new NotifyBattleUnitData(item.Entity.UnitID, item.Slot, persistentStats, persistentActions, item.kills, item.exp, item.Alive));
		}
		
		return notifyBattleUnitsList;
	}
}

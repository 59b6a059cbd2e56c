/*
 * Indexer that turns a UnitLevelUpState into localized status text for the training info label.
 * Each of the four listed states has its own string id; any other value returns null.
 */
using Saga.Common;
using AE;

public class UnitLevelUpStateString
{
	public string this[UnitLevelUpState classes]
	{
		get
		{
			switch (classes) {
			case UnitLevelUpState.LevelMaxed 			: return LocalLang.findTextWithStringId("train_lb_info_state_max_level"); 
			case UnitLevelUpState.NoMoney	 			: return LocalLang.findTextWithStringId("train_lb_info_state_no_money");
			case UnitLevelUpState.UnitEqualPlayerLevel  : return LocalLang.findTextWithStringId("train_lb_info_state_unit_equal_player");
			case UnitLevelUpState.Upgradeable			: return LocalLang.findTextWithStringId("train_lb_info_state_upgradeable");
			default: return null;
			}
		}
	}
}

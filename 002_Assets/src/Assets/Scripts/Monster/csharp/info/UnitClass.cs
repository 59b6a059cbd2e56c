/*
 * Indexer that turns a unit class into localized display text for each listed class. INVALID maps
 * to the sort-all label, so it can serve as an "all classes" option. Any unlisted value returns
 * null, so callers need to handle null text.
 */
using Saga.Common;
using AE;

public class UnitClass
{
	public string this[Saga.Common.Classes classes]
	{
		get
		{
			switch (classes) {
				case Saga.Common.Classes.INVALID : return LocalLang.findTextWithStringId("txt_ui_tavern_sort_all"); 
				case Saga.Common.Classes.WARRIOR : return LocalLang.findTextWithStringId("id_txt_war");
				case Saga.Common.Classes.FIGHTER : return LocalLang.findTextWithStringId("id_txt_fght");
				case Saga.Common.Classes.RANGER  : return LocalLang.findTextWithStringId("id_txt_rng");
				case Saga.Common.Classes.ROGUE   : return LocalLang.findTextWithStringId("id_txt_rog");
				case Saga.Common.Classes.MAGE    : return LocalLang.findTextWithStringId("id_txt_mag");
				case Saga.Common.Classes.CLERIC  : return LocalLang.findTextWithStringId("id_txt_clr");
				default: return null;
			}
		}
	}
}

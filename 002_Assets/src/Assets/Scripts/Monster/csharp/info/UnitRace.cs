/*
 * Indexer that turns each of the five listed races into localized text through its string id. Any
 * other race returns null.
 */
using Saga.Common;
using AE;

public class UnitRace
{
	public string this[Saga.Common.Races race]
	{
		get
		{
			switch (race) {
				case Saga.Common.Races.SPIRIT: return LocalLang.findTextWithStringId("hero_race_demon");
				case Saga.Common.Races.DWARF : return LocalLang.findTextWithStringId("hero_race_dwarf");
				case Saga.Common.Races.MECHA : return LocalLang.findTextWithStringId("hero_race_golem");
				case Saga.Common.Races.HUMAN : return LocalLang.findTextWithStringId("hero_race_human");
				case Saga.Common.Races.UNDEAD: return LocalLang.findTextWithStringId("hero_race_orc");
				default: return null;
			}
		}
	}
}

/*
 * Stores one encounter in a tournament level: status, level, points and encounter id, each under
 * its Db attribute key. TournamentLevelEncounterList is the table that TournamentLevel.Encounters
 * holds.
 */
using UnityEngine;

using System.ComponentModel;

using SimpleJSON;
using Saga.Database;											//for Db-attributes, DbBase, DbTable, JSONTableConverter, JSONClassConverter
using Saga.Common;

[TypeConverter(typeof(JSONClassConverter<TournamentLevelEncounter>))]
public class TournamentLevelEncounter : DbBase {

	[Db("qs")]
	public QuestStatus status{ get; set;}
	[Db("lvl")]
	public int level{ get; set;}
	[Db("pts")]
	public int points{ get; set;}
	[Db("eid")]
	public string encounterID{ get; set; }
	
}

[TypeConverter(typeof(JSONTableConverter<TournamentLevelEncounterList, TournamentLevelEncounter>))]
public class TournamentLevelEncounterList : DbTable<TournamentLevelEncounter>
{	
}

/*
 * Stores one tournament level: its quest status, quest id and encounter list, each under the key
 * in its Db attribute. TournamentLevelList is the table of these levels.
 */
using UnityEngine;
using System.ComponentModel;
using SimpleJSON;
using Saga.Database;
using Saga.Common;


[TypeConverter(typeof(JSONClassConverter<TournamentLevel>))]
public class TournamentLevel : DbBase {
	
	[Db("status")]
	public QuestStatus Status { get; set; }
	[Db("qid")]
	public string QuestID { get; set; }
	[Db("encs")]
	public TournamentLevelEncounterList Encounters { get; set; }

}

[TypeConverter(typeof(JSONTableConverter<TournamentLevelList, TournamentLevel>))]
public class TournamentLevelList : DbTable<TournamentLevel>{

}

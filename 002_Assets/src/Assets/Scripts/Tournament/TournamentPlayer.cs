/*
 * Stores a tournament player's stamina, rank, identity fields and per-level encounters, with Db
 * attributes giving the stored keys. TournamentPlayerList is the table of players.
 */
using System;
using System.ComponentModel;									
using Saga.Database;											//for Db-attributes, DbBase, DbTable, JSONTableConverter, JSONClassConverter
using SimpleJSON;


[TypeConverter(typeof(JSONClassConverter<TournamentPlayer>))]
public class TournamentPlayer : DbBase 
{	
	public int index;
	[Db("docid")]
	public string DocID{ get; set;}
	//Stamina level of the player
	[Db("stm")]
	public float Stamina{ get; set; }
	[Db("mla")]
	public int MaxLevelAvailable{ get; set; }
	[Db("")]
	public DateTime lastStaminaDate { get; set; }
	[Db("pid")]
	public string pid{ get; set; }
	[Db("devid")]
	public string deviceID{ get; set; }
	[Db("pn")]
	public string PlayerName{ get; set; }
	[Db("pl")]
	public int PlayerLevel{ get; set; }
	[Db("rank")]
	public int Rank{ get; set; }
	[Db("sps")]
	public float StaminaPerSecond{ get; set; }//stamina lost per second
	[Db("encs")]
	public TournamentLevelList encounters{ get; set; }
	public SquadInfo info;
	
	public TournamentPlayer(){
		// Starts with an empty level table, so a new player has a non-null encounters table.
		encounters = new TournamentLevelList();
	}

	public float StaminaFraction(){
		// Fractional part of Stamina: 3.75 gives 0.75. The int cast truncates toward zero, so
		// -1.25 gives -0.25.
		return Stamina - (int)Stamina;
	}
	
}

[TypeConverter(typeof(JSONTableConverter<TournamentPlayerList, TournamentPlayer>))]
public class TournamentPlayerList : DbTable<TournamentPlayer>{

}

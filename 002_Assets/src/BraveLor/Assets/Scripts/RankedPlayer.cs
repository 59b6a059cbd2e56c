/*
 * Holds one player of the ranking list: each Db attribute names the short JSON key its property is
 * read from, and the TypeConverter attribute ties the class to the JSON class converter.
 */
using System;
using System.ComponentModel;
using Saga.Database;

// A player in the ranking, as the server lists it (DBOutput.RankedPlayers).
[TypeConverter(typeof(JSONClassConverter<RankedPlayer>))]
public class RankedPlayer : DbBase
{
    [Db("pid")]
    public string pid { get; set; }
    [Db("devid")]
    public string deviceID { get; set; }
    [Db("pn")]
    public string name { get; set; }
    [Db("pl")]
    public int level { get; set; }
    [Db("rank")]
    public int rank { get; set; }
    [Db("cc")]
    public string countryCode { get; set; }
    [Db("cd")]
    public DateTime createDate { get; set; }
    public SquadInfo info;
}

/// <summary>
/// The table form of these players, which RankingResponse.list holds.
/// </summary>
[TypeConverter(typeof(JSONTableConverter<RankedPlayerList, RankedPlayer>))]
public class RankedPlayerList : DbTable<RankedPlayer>
{
}

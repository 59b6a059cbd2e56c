using System.ComponentModel;
using Saga.Database;
using Saga.Database.Entities;

/// <summary>
/// The language answer of the server (DBOutput "42"): the table of string ids and texts (as Lang.Load reads it) and
/// its date.
/// </summary>
[TypeConverter(typeof(JSONClassConverter<LangOutput>))]
public class LangOutput : DbBase
{
	[Db("date")] public string date { get; set; }

	[Db("sids")] public StringIDList strings { get; set; }
}

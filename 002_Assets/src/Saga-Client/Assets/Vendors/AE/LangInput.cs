using System.ComponentModel;
using Saga.Database;

/// <summary>
/// Sent with a request for the language (DBInput "llu"): the date of the language table the game has
/// (R.defaultLangDate while it has only the one it was built with).
/// </summary>
[TypeConverter(typeof(JSONClassConverter<LangInput>))]
public class LangInput : DbBase
{
	[Db("date")] public string date { get; set; }

	public LangInput()
	{
		date = R.defaultLangDate;
	}
}

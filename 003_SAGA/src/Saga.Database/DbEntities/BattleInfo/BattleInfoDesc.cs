/*
 * Describes a stored battle replay by title, player, quest, sub-quest and floor, and carries the
 * full BattleInfoBase under the key battle; BattleInfoDescList serializes several as one table.
 */
using System.ComponentModel;

using Saga.Database;

[TypeConverter(typeof(JSONClassConverter<BattleInfoDesc>))]
public class BattleInfoDesc : DbEntity
{
	[Db("title")]
	public string ReplayName { get; set; }

	[Db("pid")]
	public string PlayerId { get; set; }

	[Db("qid")]
	public string QuestId { get; set; }

	[Db("sqid")]
	public string SubQuestId { get; set; }

	[Db("floor")]
	public int Floor { get; set; }

	[Db("battle")]
	public BattleInfoBase battle { get; set; }
}

[TypeConverter(typeof(JSONTableConverter<BattleInfoDescList, BattleInfoDesc>))]
public class BattleInfoDescList : DbTable<BattleInfoDesc>
{
}

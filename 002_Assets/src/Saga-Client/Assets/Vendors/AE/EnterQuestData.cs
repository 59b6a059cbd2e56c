using Saga.Database;

namespace AE
{
/// <summary>
/// What EnterQuest answers (DBOutput 7): the dungeon the player enters, or the adventure.
/// </summary>
[System.ComponentModel.TypeConverterAttribute(typeof(Saga.Database.JSONClassConverter<EnterQuestData>))]
public class EnterQuestData : DbBase
{
	public EnterQuestData(){}

	[Db("dungeon")]
	public RequestEnterDungeonInfo.RequestEnterDungeonInfoResult DungeonInfo { get; set; }

	[Db("adventure")]
	public RequestEnterAdventureInfo.RequestEnterAdventureInfoResult AdventureInfo { get; set; }
}
}

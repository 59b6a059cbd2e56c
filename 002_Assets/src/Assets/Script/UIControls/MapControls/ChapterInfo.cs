using System.ComponentModel;
using Saga.Common;
using Saga.Database;

/// This represents one chapter of the world map as the backend gives it (MapChapters)
[TypeConverter(typeof(JSONClassConverter<ChapterInfo>))]
public class ChapterInfo : DbBase
{
	[Db("chapterID")]		public string chapterID { get; set; }			//chapter id, e.g. reg_01, reg_dungeon
	[Db("titleID")]			public string titleID { get; set; }				//localization id of the chapter name
	[Db("icon")]			public string icon { get; set; }				//sprite of the chapter button
	[Db("status")]			public QuestStatus status { get; set; }			//not available, active, new or complete
	[Db("chapterType")]		public int chapterType { get; set; }			//MapChapterButton.ChapterType: default, boss or dungeon
	[Db("questsTotal")]		public int questsTotal { get; set; }			//how many quests the chapter has
	[Db("questsComplete")]	public int questsComplete { get; set; }			//how many of them the player completed
	[Db("x")]				public float X { get; set; }					//x-dist from 0
	[Db("y")]				public float Y { get; set; }					//y-dist from 0

	public ChapterInfo() : base() { }
}

[TypeConverter(typeof(JSONTableConverter<ChapterInfoList, ChapterInfo>))]
public class ChapterInfoList : DbTable<ChapterInfo> {}

using System.ComponentModel;
using Saga.Database;

/// <summary>
/// This represents the quests given to you from the backend for a chapter
/// </summary>
[TypeConverter(typeof(JSONClassConverter<ChapterQuestsResponse>))]
public class ChapterQuestsResponse : DbBase {
	[Db("quests")]		public EncounterInfoList Quests { get; set; }		//all of the quests for this chapter

	public ChapterQuestsResponse() : base() {
		this.Quests = new EncounterInfoList();
	}
}

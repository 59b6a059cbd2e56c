using System.ComponentModel;
using Saga.Database;

/// <summary>
/// This represents the chapters of the world map given to you from the backend
/// </summary>
[TypeConverter(typeof(JSONClassConverter<MapChaptersResponse>))]
public class MapChaptersResponse : DbBase {
	[Db("chapters")]		public ChapterInfoList chapters { get; set; }		//all of the chapters of the map

	public MapChaptersResponse() : base() {
		this.chapters = new ChapterInfoList();
	}
}

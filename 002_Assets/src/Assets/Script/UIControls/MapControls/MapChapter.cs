using Saga.Common;

/// The status a map chapter had when the player last saw it on this device (kept by MapChaptersManager)
public class MapChapter
{
    public string chapterID { get; private set; }
    public QuestStatus status { get; set; }

    public MapChapter(string chapterID, QuestStatus status)
    {
        this.chapterID = chapterID;
        this.status = status;
    }
}

using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using Saga.Common;

/// Remembers, on this device, the status of every map chapter as the player last saw it.
/// SceneMap compares it with the statuses the backend sends and animates the chapters that changed.
public class MapChaptersManager
{
    static readonly string prefsKey = "map_chapters";

    static MapChaptersManager instance;

    List<MapChapter> chapters = new List<MapChapter>();

    MapChaptersManager()
    {
        Load();
    }

    public static MapChaptersManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new MapChaptersManager();
            }
            return instance;
        }
    }

    /// the chapters as they are saved: [{"id":chapterID,"st":status}, ...]
    public string Data
    {
        get
        {
            JSONArray array = new JSONArray();
            for (int i = 0; i < chapters.Count; i++)
            {
                JSONClass item = new JSONClass();
                item["id"] = chapters[i].chapterID;
                item["st"] = ((int)chapters[i].status).ToString();
                array.Add(item);
            }
            return array.ToString();
        }
    }

    public MapChapter FindByID(string chapterID)
    {
        return chapters.Find(obj => obj.chapterID.Equals(chapterID));
    }

    /// adds the chapter unless one with its id is already known (the known one keeps its status)
    public void AddChapterUnique(MapChapter chapter)
    {
        if (FindByID(chapter.chapterID) == null)
        {
            chapters.Add(chapter);
        }
    }

    public void Save()
    {
        PlayerPrefs.SetString(prefsKey, Data);
        PlayerPrefs.Save();
    }

    void Load()
    {
        chapters.Clear();
        if (!PlayerPrefs.HasKey(prefsKey))
            return;

        JSONArray array = JSON.Parse(PlayerPrefs.GetString(prefsKey)).AsArray;
        if (array == null)
            return;

        foreach (JSONNode item in array)
        {
            AddChapterUnique(new MapChapter(item["id"].Value, (QuestStatus)item["st"].AsInt));
        }
    }
}

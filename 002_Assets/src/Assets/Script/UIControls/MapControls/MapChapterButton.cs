/*
 * Draws one chapter node on the world map and turns a click on it into a zoom into that chapter's
 * quests. Assigning Info does all the layout. It picks the frame sprite from the chapter type and
 * places the node from the chapter's X and Y. It then shows or hides the icon, count panel, title,
 * swords and rings from the status that MapChaptersManager holds for that chapter ID. Every live
 * instance joins a static list in Awake and leaves it in OnDestroy, and FindByChapterID searches
 * that list. RefreshStatus replays the Info setter, either at once or after half a second, and
 * drops the swords into place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using AE;
using Saga.Common;

public class MapChapterButton : Button
{
    #region fields & properties

    public tk2dBaseSprite icon;
    public TextMeshPro lb_title;
    public TextMeshPro lb_count;
    public Transform sword_left;
    public Transform sword_right;
    public Transform panel_title;
    public Transform panel_count;

    public Material commonUIMat;
    public Material commonUIMatGrayscale;
    public Material[] matsIcon;
    public Material[] matsIconGrayscale;
    public GameObject ring_gray;
    public GameObject ring_red;

    /// <summary>
    /// Last assigned chapter data; Refresh feeds it back through the Info setter to redraw the
    /// node.
    /// </summary>
    ChapterInfo info;

    /// <summary>
    /// Sword start and end local positions for ToogleSwords: the swords slide from y 5 down to y
    /// 0.2, keeping z at -0.01.
    /// </summary>
    Vector3 swordPos1 = new Vector3(0,5,-0.01f);
    Vector3 swordPos2 = new Vector3(0, 0.2f, -0.01f);
    /// <summary>
    /// Status read from MapChaptersManager when Info is set; every visibility decision in the
    /// setter uses this, not info.status.
    /// </summary>
    QuestStatus statusOld;
    public QuestStatus __status;
    public ChapterType __type;

    /// <summary>
    /// Shared by all instances, so FindByChapterID only sees buttons that have run Awake and have
    /// not yet been destroyed.
    /// </summary>
    static List<MapChapterButton> bts = new List<MapChapterButton>();

    public enum ChapterType
    {
        Default = 1,
        Boss = 2,
        Dungeon = 3
    }

    public ChapterInfo Info
    {
        get 
        { 
            return info; 
        }
        set
        {
            info = value;
            // Any chapterType value outside 1 to 3 falls through to the Default sprite.
            switch ((ChapterType)info.chapterType)
            {
                case ChapterType.Default:
                default:                    SetDefaultSpriteName("a175");break;
                case ChapterType.Boss:      SetDefaultSpriteName("a187");break;
                case ChapterType.Dungeon:   SetDefaultSpriteName("a197");break;
            }

            Vector3 ptl = panel_title.transform.localPosition;
            ptl.z = info.chapterType == (int)ChapterType.Dungeon ? 0.001f : -0.001f;
            panel_title.transform.localPosition = ptl;

            // Dungeon nodes show no chapter icon.
            icon.gameObject.SetActive(!(info.chapterType == (int)ChapterType.Dungeon));

            // The FindByID result is dereferenced directly, so the chapter ID must be known to
            // MapChaptersManager.
            statusOld = MapChaptersManager.Instance.FindByID(info.chapterID).status;
            __status = info.status;
            __type = (ChapterType)info.chapterType;

            // The button itself turns grayscale only for a dungeon that is not available; other
            // unavailable chapters grey just their icon below.
            GetComponent<MeshRenderer>().sharedMaterial = (statusOld == QuestStatus.NOT_AVAILABLE && info.chapterType == (int)ChapterType.Dungeon) ? commonUIMatGrayscale : commonUIMat;
            // Map coordinates are scaled by MapQuestButton.posAmplifier and Y is negated, so a
            // larger Y places the node lower on screen.
            trans.localPosition = new Vector3(info.X * MapQuestButton.posAmplifier, -info.Y * MapQuestButton.posAmplifier, -0.2f);
            icon.SetSprite(info.chapterID.Equals(SceneMap.self.dataMapInfo.LastQuestID) ? "last_chapter" : info.icon);
            // Indexes by the sprite's atlas material id, so both arrays need an entry at every
            // materialId the icons use.
            icon.GetComponent<MeshRenderer>().sharedMaterial = (statusOld == QuestStatus.NOT_AVAILABLE ? matsIconGrayscale : matsIcon)[icon.GetCurrentSpriteDef().materialId];

            lb_title.text = LocalLang.findTextWithStringId(info.titleID);

            // The count panel shows only for chapters that are neither complete nor unavailable,
            // e.g. "3/10" when 3 of 10 quests are done.
            if (statusOld != QuestStatus.COMPLETE)
            {
                panel_count.gameObject.SetActive(!(statusOld == QuestStatus.NOT_AVAILABLE));
                lb_count.text = (statusOld == QuestStatus.NOT_AVAILABLE) ? string.Empty : info.questsComplete + "/" + info.questsTotal;
            }
            else
            { 
                panel_count.gameObject.SetActive(false); 
            }
            
            // With the count panel visible the title shifts left to x -0.4 to make room; otherwise
            // it is centred at x 0.
            panel_title.localPosition = panel_count.gameObject.activeSelf ? new Vector3(-0.4f, -3f, 0.001f) : new Vector3(0f, -3f, 0.001f);
            // Only Active or NEW chapters can be clicked.
            Active = statusOld == QuestStatus.Active || statusOld == QuestStatus.NEW;
            sword_left.gameObject.SetActive(statusOld == QuestStatus.COMPLETE || statusOld == QuestStatus.NEW);
            sword_right.gameObject.SetActive(statusOld == QuestStatus.COMPLETE || statusOld == QuestStatus.NEW);
            panel_title.gameObject.SetActive(statusOld != QuestStatus.NOT_AVAILABLE);

            ring_gray.SetActive(statusOld == QuestStatus.NOT_AVAILABLE);
            ring_red.SetActive(statusOld == QuestStatus.Active);

            // The flag is set before the tooltip shows, so later redraws of an Active reg_dungeon
            // node skip it.
            if (info.chapterID.Equals("reg_dungeon") && statusOld == QuestStatus.Active && !UserPrefs.GetBoolWithKey(UserPrefsKey.key_tooltip_dungeon))
            {
                UserPrefs.SetBoolWithKey(UserPrefsKey.key_tooltip_dungeon, true);
                TutorialBehaviour.self.ShowDungeonToolTip(trans.position + Vector3.up * 1.9f);
            }
        }
    }

    #endregion

    #region Subroutines

    /// <summary>
    /// Returns null when no registered button holds that chapter ID.
    /// </summary>
    public static MapChapterButton FindByChapterID(string id)
    {
        return bts.Find(obj => obj.info.chapterID.Equals(id));
    }

    #endregion

    #region Events

    protected override void Awake ()
    {
        base.Awake();
        bts.Add(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        bts.Remove(this);
    }

    protected override void OnClick()
    {
        base.OnClick();

        // The last chapter opens a popup instead of zooming, unless the player has stored the key
        // that disables it.
        if (!UserPrefs.HasKey(UserPrefsKey.key_disable_last_chapter_popup) &&            // 다시 보지 않기를 누르지 않았거나
            SceneMap.self.dataMapInfo.LastQuestID.Equals(info.chapterID))           // 마지막 스테이지
        {
            SceneMap.self.lastCampainPop.Show(info.titleID, "txt_t01_camp_trans_desc");  
            return;
        }
        Utils.print(" ====>>> ENTER CHAPTER : " + info.chapterID);
        UserPrefs.SetStringWithKey(UserPrefsKey.key_last_chapter_zoomed, info.chapterID);
        UserPrefs.SetStringWithKey(UserPrefsKey.key_last_chapter_zoomed_pos, Mathg.Vector3ToString(trans.localPosition));

        // The camera target passed on is this node's local position.
        SceneMap.self.chaptersControl.ZoomIn(info.chapterID, trans.localPosition);
    }

    #endregion

    #region Logic

    public void RefreshStatus()
    {
        // Branches on info.status, the data passed in, rather than the manager status the setter
        // uses; NOT_AVAILABLE and any other value do nothing.
        switch (info.status)
        {
            // Active and NEW redraw after 0.5 s through Invoke, while COMPLETE redraws
            // immediately.
            case QuestStatus.Active: Invoke("Refresh", 0.5f); break;
            case QuestStatus.NEW:       Invoke("Refresh", 0.5f); sword_left.gameObject.SetActive(true); sword_right.gameObject.SetActive(true); ToogleSwords(true); break;
            case QuestStatus.COMPLETE:  sword_left.gameObject.SetActive(true); sword_right.gameObject.SetActive(true); ToogleSwords(true); Refresh(); break;
        }
    }

    void Refresh() 
    { 
        Info = info; 
    }

    /// <summary>
    /// Slides both swords over 0.5 s between swordPos1 and swordPos2 with a slow start and runs
    /// Utils.Fade on each; true runs from the raised to the lowered position.
    /// </summary>
    void ToogleSwords(bool locked)
    {
        if (locked)
        {
            Tween.Create(sword_left, TweenParam.Position, 0.5f).Range(swordPos1, swordPos2).LerpMode(TweenMode.SlowStart).Start();
            Tween.Create(sword_right, TweenParam.Position, 0.5f).Range(swordPos1, swordPos2).LerpMode(TweenMode.SlowStart).Start();
            Utils.Fade(sword_left, true, 0.5f, 0f, true);
            Utils.Fade(sword_right, true, 0.5f, 0f, true);
        }
        else
        {
            Tween.Create(sword_left, TweenParam.Position, 0.5f).Range(swordPos2, swordPos1).LerpMode(TweenMode.SlowStart).Start();
            Tween.Create(sword_right, TweenParam.Position, 0.5f).Range(swordPos2, swordPos1).LerpMode(TweenMode.SlowStart).Start();
            Utils.Fade(sword_left, false, 0.5f, 0.1f, true);
            Utils.Fade(sword_right, false, 0.5f, 0.1f, true);
        }
    }

    IEnumerator coAnimateChapterComplete()
    {
        yield return null;
    }

    #endregion
}

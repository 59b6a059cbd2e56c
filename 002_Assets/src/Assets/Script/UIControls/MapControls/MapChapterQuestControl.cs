/*
 * Switches the world map between a layer of chapter nodes and a layer of one chapter's quests,
 * zooming the scroll camera between the two. InitChapters stores the chapter list and lays out
 * pooled chapter buttons and the trails joining them. ZoomIn clears the cached quests and asks
 * SceneMap for the chapter's encounters. It then runs a coroutine that animates the camera and
 * polls each frame until OnReceiveQuests fills the cache, and only then builds quest buttons and
 * chains. ZoomOut runs the reverse, and when OnDisable has dropped the chapter data it asks
 * SceneMap to show chapters again. Both zooms turn R.InputEnabled off at the start and back on
 * only when their coroutine ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using AE;
using Saga.Common;

public class MapChapterQuestControl : MonoBehaviour
{
    #region fields & properties

    public MapChapterButton bt_sample_chapter;
    public MapQuestButton bt_sample_quest;
    public ChainControl linkSample;
    public ChapterTrail trailSample;

    public Transform parentC; // chaptersParent
    public Transform parentQ; // questsParent

    public Transform bt_loading1;
    public Transform bt_loading2;
    public Transform bt_back_icon;

    /// <summary>
    /// Pools reused across layouts: grown with Instantiate when too small, with surplus entries
    /// deactivated; nothing here destroys them.
    /// </summary>
    List<MapChapterButton> btsc = new List<MapChapterButton>();
    List<MapQuestButton> btsq = new List<MapQuestButton>();
    List<ChainControl> links = new List<ChainControl>();
    List<ChapterTrail> trails = new List<ChapterTrail>();

    /// <summary>
    /// These are orthographic sizes, so the smaller camMaxZoom (10.24) is the close quest-level
    /// view and camMinZoom (20.48) the chapter overview.
    /// </summary>
    private readonly float camMinZoom = 20.48f;
    private readonly float camMaxZoom = 10.24f;

    public enum Mode
    {
        None = 0,
        Chapters,
        Quests
    }

    public Mode CurrentMode
    {
        get { return mode; }
    }

    public string CurrentChapterID { get; private set; }

    /// <summary>
    /// Searches the stored response, so it needs InitChapters to have run and OnDisable not to have
    /// cleared it; an unknown ID yields the default value.
    /// </summary>
    public ChapterInfo CurrentChapter { get { return chapters.chapters.Find(obj => obj.chapterID.Equals(CurrentChapterID)); } }

    public EncounterInfoList CurrentQuests { get; private set; }

    MapChaptersResponse chapters;
    EncounterInfoList quests;
    Mode mode;

    MapQuestButton mainQuesForUnlock;

    #endregion

    #region Events

    /// <summary>
    /// Dropping the response makes coZoomOut call SceneMap.ShowChapters instead of fading the old
    /// chapter layer back in.
    /// </summary>
    void OnDisable()
    {
        chapters = null;
    }

    #endregion

    #region Logic

    public void InitChapters(MapChaptersResponse data)
    {
        chapters = data;
        parentC.gameObject.SetActive(true);
        parentQ.gameObject.SetActive(false);
        initChapters();
    }

    /// <summary>
    /// Jumps the camera straight to the zoomed size over bt_pos, keeping its own z, and hides both
    /// layers without loading any quests.
    /// </summary>
    public void MakeZoomedAt(Vector3 bt_pos)
    {
        bt_pos.z = SceneMap.self.scrollCam.transform.localPosition.z;
        SceneMap.self.scrollCam.transform.localPosition = bt_pos;
        SceneMap.self.scrollCam.camera.orthographicSize = camMaxZoom;
        parentC.gameObject.SetActive(false);
        parentQ.gameObject.SetActive(false);
    }

    public void ZoomIn(string chapterID, Vector3 bt_pos, bool instantly = false)
    {
        CurrentChapterID = chapterID;
        R.InputEnabled = false;
        // Scrolling stays off until coZoomOut turns it back on.
        SceneMap.self.scrollCam.scrollEnabled = false;
        // Cleared before the request so the zoom coroutine waits for this chapter's reply, even if
        // the callback fires before the coroutine starts.
        quests = null;
        SceneMap.self.GetQuestsForChapter(chapterID, OnReceiveQuests);
        StartCoroutine(instantly ? coZoomInInstantly(bt_pos) : coZoomIn(bt_pos));
    }

    public void ZoomOut(bool instantly = false)
    {
        R.InputEnabled = false;
        // A duration of 0 jumps the camera, while 1 animates over one second.
        StartCoroutine(coZoomOut(instantly ? 0f : 1f));
    }

    #endregion

    #region Subroutines

    void OnReceiveQuests(EncounterInfoList quests)
    {
        // Setting this field is what releases the wait loops in both zoom coroutines.
        this.quests = quests;
        // Sorts in place by popupInfo.minLvl, lowest level first; equal levels compare as 0.
        quests.Sort((x, y) =>
        {
            if (x.popupInfo.minLvl < y.popupInfo.minLvl)
                return -1;
            else if (x.popupInfo.minLvl > y.popupInfo.minLvl)
                return 1;
            return 0;
        });
        CurrentQuests = quests;
    }

    void initChapters()
    {
        // This is the response's own list, so the loop below reorders the stored data.
        ChapterInfoList infoChapters = chapters.chapters;

        // Any chapter whose ID contains "dung" counts as a dungeon and is moved to the end.
        List<ChapterInfo> daily = infoChapters.FindAll(obj => obj.chapterID.Contains("dung"));
        bool haveDaily = daily.Count != 0;
        // Walking backwards and re-appending reverses the dungeons' order: [A, d1, B, d2] becomes
        // [A, B, d2, d1].
        for(int i=daily.Count-1;i>=0;i--)
        {
            ChapterInfo dungeon = daily[i];
            infoChapters.Remove(dungeon);
            infoChapters.Add(dungeon);
        }

        // One button per chapter; button i shows chapter i of the reordered list.
        while(btsc.Count < infoChapters.Count)
        {
            MapChapterButton bt = (MapChapterButton)Instantiate(bt_sample_chapter);
            bt.transform.parent = parentC;
            bt.transform.localPosition = Vector3.zero;
            btsc.Add(bt);
        }

        for (int i = 0; i < btsc.Count; i++)
        {
            MapChapterButton bt = btsc[i];
            if (i < infoChapters.Count)
            {
                bt.gameObject.SetActive(true);
                bt.Info = infoChapters[i];
            }
            else
            {
                bt.gameObject.SetActive(false);
            }
        }

        // One trail per non-dungeon chapter; since dungeons now sit at the end, trail i runs from
        // button i to button i+1 and never reaches a dungeon.
        int numStarsNeeded = infoChapters.Count - (haveDaily ? daily.Count : 0);
        while(trails.Count < numStarsNeeded)
        {
            ChapterTrail c = (ChapterTrail)Instantiate(trailSample);
            c.transform.parent = parentC;
            trails.Add(c);
        }

        for (int i = 0; i < trails.Count; i++)
        {
            if (i < numStarsNeeded)
            {
                bool lastStar = i == numStarsNeeded - 1;
                // Adding Vector3.back times the local z cancels the button's own -0.2 depth set by
                // MapChapterButton.Info.
                Vector3 _v1 = btsc[i].transform.position + Vector3.back * btsc[i].transform.localPosition.z;
                // The last trail has no next button, so it runs 15 units left and 15 up from its
                // start, about 21.2 units long.
                Vector3 _v2 = lastStar ? _v1 + new Vector3(-1, 1, 0) * 15f : btsc[i + 1].transform.position + Vector3.back * btsc[i + 1].transform.localPosition.z;
                float disStar = Vector3.Distance(_v1, _v2);
                // Always 0, so every trail starts with no offset.
                float densStar = 0f;

                trails[i].gameObject.SetActive(true);
                ChapterTrail _tr = trails[i];
                _tr.locationW = _v1;
                _tr.destinationW = _v2;
                _tr.density = 0.7f;
                _tr.offset = densStar;
                _tr.dotSample.SetSprite("a183");

                // A random true or false for each trail, chosen afresh on every layout.
                _tr.Init(UnityEngine.Random.value > 0.5f);

                // Shines only toward a next chapter that the manager already reports Active while
                // its chapter data still says NOT_AVAILABLE.
                bool shine = lastStar ? false : MapChaptersManager.Instance.FindByID(btsc[i + 1].Info.chapterID).status == QuestStatus.Active && btsc[i + 1].Info.status == QuestStatus.NOT_AVAILABLE;
                // The next chapter's data status picks the sprite: a NOT_AVAILABLE next chapter or
                // the last trail gets a183, and anything else gets a180.
                _tr.SetSprite(lastStar ? "a183" : btsc[i+1].Info.status == QuestStatus.NOT_AVAILABLE ? "a183" : "a180", shine);
            }
            else
            {
                trails[i].gameObject.SetActive(false);
            }
        }

        // Snaps the whole layer transparent first, then fades it in over 0.5 s.
        Utils.FadeRecursive(parentC, false, 0f, 0f, true);
        Utils.FadeRecursive(parentC, true, 0.5f, 0f);
    }

    void initQuests(EncounterInfoList encs)
    {
        // init quest buttons
        mainQuesForUnlock = null;
        while (btsq.Count < encs.Count)
        {
            MapQuestButton bt = (MapQuestButton)Instantiate(bt_sample_quest, Vector3.zero, Quaternion.identity);
            bt.transform.parent = parentQ;
            bt.transform.localPosition = Vector3.zero;
            btsq.Add(bt);
        }

        List<MapQuestButton> btsQuesSort = new List<MapQuestButton>();
        for (int i = 0; i < btsq.Count; i++)
        {
            MapQuestButton bt = btsq[i];
            if (i < encs.Count) // enought button for display
            {
                bt.gameObject.SetActive(true);

                // QuestIDs containing "main" in any case go to the front and are made inactive;
                // each later one is inserted ahead of earlier ones, while others keep the sorted
                // order.
                if(encs[i].QuestID.ToString().ToLower().Contains("main"))
                {
                    bt.Active = false;
                    btsQuesSort.Insert(0,bt);
                }
                else
                {
                    btsQuesSort.Add(bt);
                }

                bt.Quest = encs[i];
            }
            else // hide surplus button
            {
                bt.gameObject.SetActive(false);
            }
        }

        // hide all links
        for (int i = 0; i < links.Count; i++)
        {
            links[i].gameObject.SetActive(false);
        }

        // set up links positions
        if (btsQuesSort.Count > 0 && btsQuesSort[0].Quest.QuestID.ToString().ToLower().Contains("main"))
        {
            // Chains are drawn only when a main quest leads the list. This counts every quest not
            // COMPLETE, the main one included, so exactly one means the main quest is all that
            // remains (e.g. main open and three side quests done).
            int _started = btsQuesSort.FindAll(obj => !obj.Quest.Status.Equals(QuestStatus.COMPLETE)).Count;
            bool unlock = _started == 1;

            btsQuesSort[0].Active = false;

            // create links if need
            while (links.Count < btsQuesSort.Count - 1)
            {
                // Tops the pool up to one link per quest after the main one, so 4 quests need 3
                // links.
                ChainControl lk = (ChainControl)Instantiate(linkSample);
                lk.transform.parent = parentQ;
                lk.transform.localPosition = new Vector3(0f, 0f, 0.02f); // same depth as 'bt_main'  
                links.Add(lk);
            }

            // hide all links
            for (int i = 0; i < links.Count; i++)
            {
                links[i].gameObject.SetActive(false);
            }

            // set up links positions
            Vector3 prev = btsQuesSort[0].transform.position; prev.z = 0.1f;        // 'mainQuest' is first button
            int indexLink = 0;
            bool btMainNeedUnlock = false;
            for (int i = 1; i < btsQuesSort.Count; i++)
            {
                // True for the quest recorded as last finished whose chain break is not yet
                // recorded in the _chains key.
                bool newCompleteQuest = UserPrefs.HasKey(UserPrefsKey.key_last_finished_quest_id) &&
                                           UserPrefs.GetStringByKey(UserPrefsKey.key_last_finished_quest_id).Equals(btsQuesSort[i].Quest.QuestID.ToString()) &&
                                           !UserPrefs.GetStringByKey(UserPrefsKey.key_last_finished_quest_id_chains).Equals(btsQuesSort[i].Quest.QuestID.ToString());

                btMainNeedUnlock = btMainNeedUnlock || newCompleteQuest;
                // A chain runs from the main button to each Active quest and to a just-finished
                // one that still needs its break; links are filled in order through indexLink.
                if (btsQuesSort[i].Quest.Status == QuestStatus.Active || newCompleteQuest)
                {
                    ChainControl lk = links[indexLink];
                    lk.Clear();
                    lk.gameObject.SetActive(true);
                    lk.transform.position = prev;                                       // connect chain at previed quest button
                    Vector3 temp = lk.transform.localPosition; temp.z = 0.01f;
                    lk.transform.localPosition = temp;
                    Vector3 current = btsQuesSort[i].transform.position + Vector3.forward * 0.02f;  // 0.02 in depth for chain, for saving z of button
                    lk.anchor = Vector2.up * 0.2f;
                    lk.connectedAnchor = Vector2.down * 0.2f;
                    // The link count is the planar distance divided by 0.38 and truncated, so 3.8
                    // units gives 10 links.
                    lk.count = (int)(Vector2.Distance(prev, current) / 0.38f);
                    lk.lastPoint = current;
                    lk.Init();
                    indexLink++;
                    if (newCompleteQuest)
                    {
                        // Recording the quest here keeps the break from replaying on the next
                        // layout.
                        UserPrefs.SetStringWithKey(UserPrefsKey.key_last_finished_quest_id_chains, btsQuesSort[i].Quest.QuestID.ToString());
                        StartCoroutine(coBreakChains(lk));
                    }
                }
            }

            if(unlock)
            {
                // After a new completion the main quest waits 1.3 s, letting the 0.75 s chain
                // break play first; otherwise it becomes clickable at once.
                if(btMainNeedUnlock)
                {
                    StartCoroutine(coUnlockMainQuest(btsQuesSort[0]));
                }
                else
                {
                    btsQuesSort[0].Active = true;
                }
            }
        }
    }

    /// <summary>
    /// Same sequence as coZoomIn without the camera animation: position, size and chapter fade are
    /// all applied in the first frame.
    /// </summary>
    IEnumerator coZoomInInstantly(Vector3 bt_pos)
    {
        bt_pos.z = SceneMap.self.scrollCam.transform.localPosition.z;
        SceneMap.self.scrollCam.transform.localPosition = bt_pos;

        SceneMap.self.bt_quests_to_chapters.gameObject.SetActive(true);
        Utils.FadeRecursive(SceneMap.self.bt_quests_to_chapters.transform , true, 0.0f, 0f, true);
        // The two spinner rings loop in opposite directions, at 3 s and 4 s per turn, until the
        // quests arrive.
        Tween bt_rot1 = Tween.Create(bt_loading1, TweenParam.Rotation, 3f).Range(Vector3.zero, Vector3.forward * -360f)
                                                                          .WrapMode(TweenWrapMode.Loop);
        bt_rot1.Start();

        Tween bt_rot2 = Tween.Create(bt_loading2, TweenParam.Rotation, 4f).Range(Vector3.zero, Vector3.forward * 360f)
                                                                          .WrapMode(TweenWrapMode.Loop);
        bt_rot2.Start();

        bt_loading1.gameObject.SetActive(true);
        bt_loading2.gameObject.SetActive(true);
        bt_back_icon.gameObject.SetActive(false);

        SceneMap.self.bt_quests_to_chapters.Active = false;

        Utils.FadeRecursive(parentC, false, 0f, 0f, true);

        SceneMap.self.scrollCam.camera.orthographicSize = camMaxZoom;
        parentC.gameObject.SetActive(false);

        // Polls once per frame until OnReceiveQuests stores the reply; while no reply comes the
        // spinners keep turning and input stays off.
        while(quests == null)
        {
            yield return new WaitForEndOfFrame();
        }

        parentQ.gameObject.SetActive(true);
        initQuests(quests);
        bt_rot1.Stop();
        bt_rot2.Stop();

        SceneMap.self.bt_quests_to_chapters.Active = true;

        bt_loading1.gameObject.SetActive(false);
        bt_loading2.gameObject.SetActive(false);
        bt_back_icon.gameObject.SetActive(true);

        // Tutorial step State_06_06 is advanced here, once the quest layer is built and active.
        if (TutorialManager.Instance.CurrentStep == TutorialStep.State_06_06)
        {
            TutorialBehaviour.self.PerformTutorialStep(TutorialManager.Instance.CurrentStep);
        }
        Utils.FadeRecursive(parentQ, true);

        R.InputEnabled = true;
    }

    IEnumerator coZoomIn(Vector3 pos)
    {
        pos.z = SceneMap.self.scrollCam.transform.localPosition.z;
        // The scroll camera component stays off for the whole zoom and is turned back on only
        // after the quests are built.
        SceneMap.self.scrollCam.enabled = false;
        Tween.Create(SceneMap.self.scrollCam.transform, TweenParam.Position, 1.0f).RangeEnd(pos).LerpMode(TweenMode.SlowEnd).Start();

        SceneMap.self.bt_quests_to_chapters.gameObject.SetActive(true);
        Utils.FadeRecursive(SceneMap.self.bt_quests_to_chapters.transform, true);
        Tween bt_rot1 = Tween.Create(bt_loading1, TweenParam.Rotation, 3f).Range(Vector3.zero, Vector3.forward * -360f)
                                                                          .WrapMode(TweenWrapMode.Loop);
        bt_rot1.Start();

        Tween bt_rot2 = Tween.Create(bt_loading2, TweenParam.Rotation, 4f).Range(Vector3.zero, Vector3.forward * 360f)
                                                                          .WrapMode(TweenWrapMode.Loop);
        bt_rot2.Start();

        bt_loading1.gameObject.SetActive(true);
        bt_loading2.gameObject.SetActive(true);
        bt_back_icon.gameObject.SetActive(false);

        SceneMap.self.bt_quests_to_chapters.Active = false;

        // Chapters fade out over the same second as the zoom.
        Utils.FadeRecursive(parentC, false, 1.0f, 0f);

        float step = 0;
        // Step grows by frame time and is clamped to 1, so the loop ends after about one second,
        // easing the size from 20.48 to 10.24.
        while (step != 1)
        {
            step = Mathf.Clamp01(step + Time.deltaTime);
            SceneMap.self.scrollCam.camera.orthographicSize = Mathf.SmoothStep(camMinZoom, camMaxZoom, step);
            yield return new WaitForEndOfFrame();
        }

        parentC.gameObject.SetActive(false);

        while (quests == null)
        {
            yield return new WaitForEndOfFrame();
        }

        parentQ.gameObject.SetActive(true);
        initQuests(quests);
        bt_rot1.Stop();
        bt_rot2.Stop();

        SceneMap.self.bt_quests_to_chapters.Active = true;

        bt_loading1.gameObject.SetActive(false);
        bt_loading2.gameObject.SetActive(false);
        bt_back_icon.gameObject.SetActive(true);

        if (TutorialManager.Instance.CurrentStep == TutorialStep.State_06_06)
        {
            TutorialBehaviour.self.PerformTutorialStep(TutorialManager.Instance.CurrentStep);
        }
        SceneMap.self.scrollCam.enabled = true;
        Utils.FadeRecursive(parentQ, true);

        R.InputEnabled = true;
    }

    IEnumerator coZoomOut(float time)
    {
        float step = 0;
        parentC.gameObject.SetActive(true);

        // With no stored chapter data the old chapter layer is not faded back in; ShowChapters is
        // called below instead.
        if(chapters != null)
            Utils.FadeRecursive(parentC, true, time);

        Utils.FadeRecursive(parentQ, false, time);
        Utils.FadeRecursive(SceneMap.self.bt_quests_to_chapters.transform, false, time);

        // A duration of 0 jumps straight to 20.48, which also keeps step / time from dividing by
        // zero.
        if (time == 0)
        {
            SceneMap.self.scrollCam.camera.orthographicSize = camMinZoom;
        }
        else
        {
            do
            {
                // Clamping to time makes step land exactly on time, which ends the do-while.
                step = Mathf.Clamp(step + Time.deltaTime, 0f, time);
                SceneMap.self.scrollCam.camera.orthographicSize = Mathf.SmoothStep(camMaxZoom, camMinZoom, step / time);
                yield return new WaitForEndOfFrame();
            }
            while (step != time);
        }

        SceneMap.self.bt_quests_to_chapters.gameObject.SetActive(false);
        parentQ.gameObject.SetActive(false);
        // Re-enables the scrolling that ZoomIn turned off.
        SceneMap.self.scrollCam.scrollEnabled = true;

        Utils.printFormat("ZoomOut[{0}] : chapters null : {1}", time, chapters == null);

        if(chapters == null)
        {
            Utils.print("Show Chapters After Zoomout!");
            SceneMap.self.ShowChapters();
        }

        R.InputEnabled = true;
    }

    IEnumerator coBreakChains(ChainControl cc)
    {
        // Waits 0.75 s so the chain shows briefly before it breaks.
        yield return new WaitForSeconds(0.75f);
        cc.Break();
    }

    IEnumerator coUnlockMainQuest(MapQuestButton bt_qst)
    {
        yield return new WaitForSeconds(1.3f);
        bt_qst.Active = true;
    }

    #endregion
}

/*
 * Drives the Map scene end to end through the simulated engine: GameWorld and Engine run frames,
 * and a fake server answers each request key with a document registered by
 * GameWorld.ServerDocument. The string helpers build those documents as single-quoted JSON: a
 * squad, four chapters, four quests, and 4x4 adventure or dungeon floors. Start and Adventures
 * wrap PlayersMap. PlayersMap resets the world, then runs the caller's setup, then loads the scene
 * and waits for it to settle, so every setup step lands after the reset and before the scene
 * wakes. Sent and Calls look only at server calls made after callsBefore.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AE;
using UnityEngine;
using Xunit;

// The world map, the city, starting a quest and the adventures, through the map scene's own
// start (MapIScene syncs the player state and enters the map or the started quest).
public class MapTests
{
    /// <summary>
    /// Index into SagaServer.GameServer.Calls where the calls that Sent and Calls look at begin.
    /// Start sets it inside its setup, before the scene loads, so the calls made by the scene's own
    /// start still count. The rename test sets it itself after PlayersMap, so only the calls made
    /// by its taps count.
    /// </summary>
    static int callsBefore;

    /// <summary>
    /// Swaps every single quote for a double quote, so JSON can be written inline without escapes;
    /// "{'a':1}" becomes {"a":1}. As a result, no value written this way can contain an apostrophe.
    /// </summary>
    internal static string J(string json)
    {
        return json.Replace('\'', '"');
    }

    /// <summary>
    /// A skill with one empty action; the squad's unit is given three of them.
    /// </summary>
    const string Skill = "{'actions':[{}]}";
    /// <summary>
    /// One living unit in the Front slot at level 1; the adventure tests read its HP from the squad
    /// panel.
    /// </summary>
    static readonly string Squad = J("{'units':[{'uid':'u1','cid':'c1','slot':'Front','skin':'T013M-Gnome','fract':'Unit','vit':25,'hp':100,'cAHp':100,'lvl':1,'alive':true,'skills':[" + Skill + "," + Skill + "," + Skill + "]}]}");
    /// <summary>
    /// Four chapters with statuses 2, 1, 0, 0, and reg_04 alone of chapterType 2. The map test
    /// expects the first to show "2/3" from questsComplete/questsTotal with a red ring, the second
    /// active, the third gray and the fourth inactive.
    /// </summary>
    static readonly string Chapters = J("{'chapters':[{'chapterID':'reg_01','titleID':'ch1','status':2,'chapterType':1,'questsTotal':3,'questsComplete':2,'x':10,'y':10}," +
        "{'chapterID':'reg_02','titleID':'ch2','status':1,'chapterType':1,'questsTotal':2,'questsComplete':0,'x':40,'y':10}," +
        "{'chapterID':'reg_03','titleID':'ch3','status':0,'chapterType':1,'questsTotal':2,'questsComplete':0,'x':70,'y':10}," +
        "{'chapterID':'reg_04','titleID':'ch4','status':0,'chapterType':2,'questsTotal':1,'questsComplete':0,'x':100,'y':10}]}");
    /// <summary>
    /// The quests of chapter reg_01: the main quest (type 2), reg_01_qst_1 at status 3 (shown
    /// done), reg_01_qst_2 with one reward of count 2, and the dungeon (topo 2) with one reward of
    /// count 3 and one collection. The popup tests read those counts as the labels "2" and "3".
    /// </summary>
    static readonly string Quests = J("{'quests':[{'qid':'reg_01_qst_main','title':'q0','status':0,'type':2,'topo':1,'x':0,'y':0,'info':{'minLvl':3}}," +
        "{'qid':'reg_01_qst_1','title':'q1','status':3,'type':1,'topo':1,'dif':1,'x':100,'y':0,'info':{'minLvl':1}}," +
        "{'qid':'reg_01_qst_2','title':'q2','status':2,'type':1,'topo':1,'dif':1,'x':200,'y':0,'info':{'minLvl':2,'rewards':[{'itemId':'itm_sword','count':2,'type':'Equipment'}]}}," +
        "{'qid':'reg_dungeon_01','title':'dn','status':2,'type':1,'topo':2,'x':300,'y':0,'info':{'minLvl':3,'maxLvl':5,'rewards':[{'itemId':'itm_axe','count':3,'type':'Equipment'}],'cols':[{'iid':'col_1','name':'c1'}]}}]}");

    // a 4x4 floor: every tile fogged and empty but those given as "x y status etyp" (and " m" for a mandatory one)
    static string Floor(params string[] tiles)
    {
        // Tiles are added row by row, with y as the outer loop, so the order is (0,0), (1,0),
        // (2,0), (3,0), (0,1) and so on. Each id is "t" + x + y, so the tile at x 1, y 0 is t10,
        // the id that the explores in the tests point at.
        var all = new List<string>();
        for (int y = 0; y < 4; y++)
            for (int x = 0; x < 4; x++)
            {
                // The lookup key is "x y " with its trailing space, so the first given string for
                // that coordinate wins and later duplicates are ignored. A tile that is not given
                // defaults to "x y 0 0". For "1 0 3 3 m" the split gives five parts: status 3,
                // etyp 3, and the fifth part marks the tile mandatory.
                string[] t = (tiles.FirstOrDefault(s => s.StartsWith(x + " " + y + " ")) ?? x + " " + y + " 0 0").Split(' ');
                // Every tile is worth 5 experience; the max-level test relies on that 5 when it
                // uncovers one tile.
                all.Add("{'id':'t" + x + y + "','qx':" + x + ",'qy':" + y + ",'status':" + t[2] + ",'etyp':" + t[3] + ",'mandatory':" + (t.Length > 4 ? "true" : "false") + ",'exp':5}");
            }
        // Width and height are fixed at 4, which gives the 16 QuestEncounterUI objects the tests
        // count.
        return "{'w':4,'h':4,'quests':[" + string.Join(",", all) + "]}";
    }

    // EnterQuest's answer for the quest reg_01_qst_2 (2 stamina a tile), with the results of its tiles that open without a battle
    internal static string Adventure(string explores, params string[] tiles)
    {
        // The stamina_cost of 2 is the amount the stamina tests expect a tile to take. `explores`
        // is pasted raw inside the array, so it must be empty or single-quoted JSON objects
        // separated by commas.
        return J("{'adventure':{'questId':'reg_01_qst_2','name':'q2','type':1,'dif':1,'status':2,'stamina_cost':2,'mlvl':3," +
            "'adventureInfo':{'floor':" + Floor(tiles) + "},'explores':[" + explores + "]}}");
    }

    // EnterQuest's answer for the dungeon reg_dungeon_01 on its floor `current` of 3
    static string Dungeon(int current, params string[] tiles)
    {
        // `current` is zero-based: Dungeon(0) shows the floor label "1/3" and Dungeon(1) shows
        // "2/3". The teleportPrice of 10 takes the 50 gems to the 40 that the teleport test
        // expects.
        return J("{'dungeon':{'questId':'reg_dungeon_01','name':'dn','floorCount':3,'current':" + current + ",'status':2,'teleportPrice':10,'stamina_cost':2," +
            "'floor':" + Floor(tiles) + ",'explores':[]}}");
    }

    /// <summary>
    /// Finds the tile's UI by its encounter's coordinates among the active children of encsRoot;
    /// First throws if no tile matches, for example for a coordinate outside 0 to 3.
    /// </summary>
    internal static QuestEncounterUI Tile(int x, int y)
    {
        return SceneAdventures.self.encsRoot.GetComponentsInChildren<QuestEncounterUI>().First(e => e.Encounter.X == x && e.Encounter.Y == y);
    }

    // the Player's Map scene for a player whose server answers with the squad, chapters and quests above (and `data`),
    // until the map chamber is in (or `entered`)
    static void Start(Action data = null, Func<bool> entered = null)
    {
        // The default documents are registered before the caller's own data, and callsBefore is
        // taken after both.
        PlayersMap(() =>
        {
            GameWorld.ServerDocument("20", Squad);
            GameWorld.ServerDocument("56", Chapters);
            GameWorld.ServerDocument("57", Quests);
            // Runs after the defaults but still before the scene loads, so its prefs and documents
            // are in place when the scene wakes.
            data?.Invoke();
            // Taken before the scene loads, so the EnterQuest and sync calls of the scene's start
            // are included in Calls.
            callsBefore = SagaServer.GameServer.Calls.Count;
        }, entered);
    }

    // back in the quest that the player had started
    static void Adventures(string enterQuest, Action data = null)
    {
        // The kind of quest is read from the answer text itself: Dungeon answers contain
        // reg_dungeon_01, and Adventure answers do not unless their explores do.
        bool dungeon = enterQuest.Contains("reg_dungeon");
        Start(() =>
        {
            data?.Invoke();
            // These two prefs mark a quest as started, so the map scene's start enters that quest
            // instead of staying on the map.
            UserPrefs.SetStringWithKey(UserPrefsKey.key_started_quest_id, dungeon ? "reg_dungeon_01" : "reg_01_qst_2");
            UserPrefs.SetBoolWithKey(UserPrefsKey.key_started_quest_is_dungeon, dungeon);
            GameWorld.ServerDocument("7", enterQuest);
        }, () => SceneAdventures.self != null && SceneAdventures.self.Active);
        // Extra frames so the tiles' covers and states have settled before the test reads them.
        Engine.Run(15);
    }

    // whether a call since the start carried the mode (given the frames the server's answer takes)
    static bool Sent(RequestMode mode)
    {
        // RunUntil keeps running frames until the condition holds and reports whether it did, so a
        // call that never comes gives false rather than blocking.
        return GameWorld.RunUntil(() => Calls(mode).Length > 0);
    }

    // the calls since the start that carried the mode
    static SimpleJSON.JSONClass[] Calls(RequestMode mode)
    {
        // A call's "mode" can hold several modes separated by commas; the call matches if any of
        // them equals the enum's integer. A mode of "3,5" would match the modes whose values are 3
        // and 5.
        return SagaServer.GameServer.Calls.Skip(callsBefore).Select(c => c.Value).Where(c => c["mode"].Value.Split(',').Contains(((int)mode).ToString())).ToArray();
    }

    /// <summary>
    /// With the default GetComponentsInChildren, only active objects are returned (the root
    /// included), so hidden buttons and tiles are not counted.
    /// </summary>
    static T[] Shown<T>(Transform under) where T : Component
    {
        return under.GetComponentsInChildren<T>();
    }

    // a tap once the screen takes taps (no popup opening or closing), then the frames its animations take
    internal static void Tap(AE.Button bt)
    {
        // Frames are run after the tap so that any popup or animation it starts is finished before
        // the next step reads the screen.
        GameWorld.Tap(bt.uiItem);
        Engine.Run(15);
    }

    // The Player's own Map scene (its build settings) opened by a player past the tutorial, logged in (the player state
    // sync started; `data`: the server's answers), until the map chamber is in (or `entered`).
    internal static void PlayersMap(Action data = null, Func<bool> entered = null)
    {
        // Clears everything first; any prefs or documents set before this point would be lost.
        GameWorld.Reset();
        // Marks the tutorial as finished so the map opens instead of the first cutscene; the
        // new-player test removes this key again in its data.
        UserPrefs.SetIntWithKey(UserPrefsKey.key_tutorial_step, (int)TutorialStep.State_Finished);
        data?.Invoke();
        Program.AddScene("Map");
        Engine.LoadScene(0);
        // The default wait also requires 50 gems in the top bar, so the server's status answer has
        // arrived; the teleport test's 40 is 50 minus the price of 10.
        Assert.True(GameWorld.RunUntil(entered ?? (() => SceneMap.self != null && SceneMap.self.Active && AETopMenuGems.self.Gems == 50)));
    }

    // Its objects wake without an exception and the map chamber is entered with the top bar filled.
    [Fact]
    public void PlayersMapSceneWakesAndEntersTheMapChamberWithTheTopBarFilledForAPlayerPastTheTutorial()
    {
        // Exceptions returns those thrown while the action ran; the extra 60 frames let the
        // scene's later start-up steps throw too.
        Assert.Empty(GameWorld.Exceptions(() =>
        {
            PlayersMap();
            Engine.Run(60);
        }));
        Assert.Equal("Map", Chamber.CurrentChamberID);
        // Level 1 and 20/20 stamina come from the default server data, since this test registers
        // no documents of its own.
        Assert.EndsWith(" 1", AETopMenuLevel.self.lb_level.text);
        Assert.Equal("20/20", AETopMenuStamina.self.lb_stamina.text);
    }

    // The top menu's back button leaves a screen that set no way out of its own (the tournament) for the one before.
    [Fact]
    public void PlayersMapSceneBackButtonLeavesTheTournamentForTheMap()
    {
        PlayersMap();
        Utils.LoadLevelAsync("Tournament");
        Assert.True(GameWorld.RunUntil(() => Chamber.CurrentChamberID == "Tournament" && SceneTournament.self.Active));
        Tap(AETopMenu.self.bt_back.GetComponent<AETopMenuButton>());
        Assert.True(GameWorld.RunUntil(() => Chamber.CurrentChamberID == "Map" && SceneMap.self.Active && !SceneTournament.self.Active));
    }

    // Renamed from the profile (the top menu's profile button, change name, save): the name goes to the server with the
    // status bar request and the profile shows it.
    [Fact]
    public void PlayersMapSceneRenamesThePlayerFromTheProfile()
    {
        PlayersMap();
        // PlayersMap does not set callsBefore, so it is set here to leave out the calls of the
        // scene's start.
        callsBefore = SagaServer.GameServer.Calls.Count;
        Tap(AETopMenu.self.bt_player_info.GetComponent<AETopMenuButton>());
        Tap(PlayerProfilePopup.self.GetComponentsInChildren<PlayerProfilePopupButton>().First(b => b.action == PlayerProfilePopupButton.Action.ChangeNamePop));
        AEPopupSavePlayerName.self.input_name.text = "Hero";
        Tap(AEPopupSavePlayerName.self.bt_save);

        Assert.True(Sent(RequestMode.StatusBarInfo));
        // The name is read from the last call after the taps, which is expected to be the status
        // request carrying pname.
        Assert.Equal("Hero", SagaServer.GameServer.Calls.Skip(callsBefore).Last().Value["pname"].Value);
        Assert.True(GameWorld.RunUntil(() => PlayerProfilePopup.self.lb_plr_name.text == "Hero"));
    }

    // The chapters from the server fill the world map; the ones whose status changed since the device last saw them are
    // shown changing, and their statuses are saved on the device.
    [Fact]
    public void TheMapShowsTheChaptersFromTheServerAndSavesTheirStatuses()
    {
        Start();
        Transform chapters = SceneMap.self.chaptersControl.parentC;
        // The statuses are saved as strings in chapter order, matching the chapter statuses 2, 1,
        // 0, 0 above.
        Assert.True(GameWorld.RunUntil(() => PlayerPrefs.GetString("map_chapters") == J("[{'id':'reg_01','st':'2'},{'id':'reg_02','st':'1'},{'id':'reg_03','st':'0'},{'id':'reg_04','st':'0'}]")
            && Shown<MapChapterButton>(chapters)[1].Active));     // the last changed one shown changed
        MapChapterButton[] bts = Shown<MapChapterButton>(chapters);
        Assert.Equal(new[] { "reg_01", "reg_02", "reg_03", "reg_04" }, bts.Select(b => b.Info.chapterID));
        Assert.Equal("2/3", bts[0].lb_count.text);
        Assert.True(bts[0].ring_red.activeSelf);
        Assert.True(bts[1].Active);
        Assert.True(bts[2].ring_gray.activeSelf);
        Assert.False(bts[3].Active);
    }

    // A tapped chapter shows its quests from the server (the main one closed until the others are done); a tapped quest
    // opens its info popup.
    [Fact]
    public void ATappedChapterShowsItsQuestsAndATappedQuestItsInfo()
    {
        Start();
        Transform chapters = SceneMap.self.chaptersControl.parentC;
        // The first chapter's button must be active before it is tapped, or the tap could fall
        // before the map is ready.
        Assert.True(GameWorld.RunUntil(() => Shown<MapChapterButton>(chapters).Length == 4 && Shown<MapChapterButton>(chapters)[0].Active));
        Tap(Shown<MapChapterButton>(chapters)[0]);
        Transform quests = SceneMap.self.chaptersControl.parentQ;
        Assert.True(GameWorld.RunUntil(() => Shown<MapQuestButton>(quests).Length == 4));
        Assert.True(Sent(RequestMode.ChapterQuests));
        // Looks up a quest's button by its id, so the assertions do not depend on the order in
        // which the buttons are shown.
        Func<string, MapQuestButton> quest = id => Shown<MapQuestButton>(quests).First(b => b.Quest.QuestID.ToString() == id);
        Assert.True(quest("reg_01_qst_main").big.activeSelf);
        Assert.False(quest("reg_01_qst_main").Active);       // opens once the others are done
        Assert.False(quest("reg_01_qst_1").Active);          // done
        Assert.True(quest("reg_01_qst_2").Active);

        Tap(quest("reg_01_qst_2"));
        Assert.True(GameWorld.RunUntil(() => MapQuestInfoPopUp.self.pop.Visible));
        Assert.Equal("reg_01_qst_2", MapQuestInfoPopUp.self.quest.QuestID.ToString());
        // The single reward's label is the count 2 of reg_01_qst_2's reward in the quest list.
        Assert.Equal("2", Shown<MapQuestInfoPopUpRewardButton>(MapQuestInfoPopUp.self.scrollViewRewards.transform).Single().lb_count.text);
    }

    // A dungeon tapped on its chapter's map shows its info popup with its last rewards; its Go enters the dungeon's
    // first floor.
    [Fact]
    public void ATappedDungeonShowsItsInfoAndItsGoEntersItsFirstFloor()
    {
        // The EnterQuest answer for the first dungeon floor is registered before the tap, so the
        // popup's Go can use it.
        TapTheQuest("reg_dungeon_01", Dungeon(0, "0 0 3 0"));
        Assert.True(GameWorld.RunUntil(() => MapDungeonInfoPopUp.self.pop.Visible));
        // "3" is the count of the dungeon's only reward in the quest list, and its single
        // collection is col_1.
        Assert.Equal("3", Shown<MapQuestInfoPopUpRewardButton>(MapDungeonInfoPopUp.self.scrollViewLastRewards.transform).Single().lb_count.text);
        Assert.Single(Shown<MapQuestInfoPopUpCollectionButton>(MapDungeonInfoPopUp.self.scrollViewCollections.transform));

        Tap(MapButton.FindByAction(MapButton.Action.DungeonGo));
        Assert.True(GameWorld.RunUntil(() => SceneAdventures.self.Active));
        // Single also checks that exactly one EnterQuest call was made since the start.
        Assert.Equal("reg_dungeon_01", Calls(RequestMode.EnterQuest).Single()["qid"].Value);
        Assert.Equal("1/3", SceneAdventures.self.lb_quest_floor.text);
        Assert.Equal(16, Shown<QuestEncounterUI>(SceneAdventures.self.encsRoot).Length);
    }

    /// <summary>
    /// With a "tl" of 2000 in the document registered under "71", the fourth notify item's timer
    /// reads 00:00:02 and its red badge stays off until the timer empties.
    /// </summary>
    [Fact]
    public void TheGoblinChestsBadgeShowsOnceItsTimerRunsOut()
    {
        Start(() => GameWorld.ServerDocument("71", J("{'tl':2000}")));
        List<AETopMenuNotifyItemUI> items = AETopMenu.self.notifyHandler.items;
        // Waits for all four notify items, because items[3] does not exist until then.
        Assert.True(GameWorld.RunUntil(() => items.Count == 4 && items[3].lb_timer.text == "00:00:02"));
        AETopMenuNotifyItemUI chest = items[3];
        Assert.False(chest.red.gameObject.activeSelf);

        // An empty timer label marks the end of the countdown; the badge then shows "1".
        Assert.True(GameWorld.RunUntil(() => chest.lb_timer.text == ""));
        Assert.True(chest.red.gameObject.activeSelf);
        Assert.Equal("1", chest.red.label.text);
    }

    // the quest (or dungeon) tapped on the chapter last open, whose EnterQuest answers `enterQuest`
    static void TapTheQuest(string qid, string enterQuest, Action data = null)
    {
        Start(() =>
        {
            // With reg_01 saved as the last chapter zoomed, at the zero position, the map opens
            // straight on that chapter's quests, so no chapter tap is needed.
            UserPrefs.SetStringWithKey(UserPrefsKey.key_last_chapter_zoomed, "reg_01");
            UserPrefs.SetStringWithKey(UserPrefsKey.key_last_chapter_zoomed_pos, Mathg.Vector3ToString(Vector3.zero));
            // Registered before the tap, so the info popup's Go finds its answer.
            GameWorld.ServerDocument("7", enterQuest);
            data?.Invoke();
        });
        Assert.True(GameWorld.RunUntil(() => Shown<MapQuestButton>(SceneMap.self.chaptersControl.parentQ).Length == 4));
        Tap(Shown<MapQuestButton>(SceneMap.self.chaptersControl.parentQ).First(b => b.Quest.QuestID.ToString() == qid));
    }

    // the Go of the quest reg_01_qst_2's info popup, on the chapter last open
    static void GoOnTheQuest(Action data = null)
    {
        // Only (0,0) is explored (status 3) and there are no explores, so the adventure opens on a
        // floor that is fogged apart from one corner.
        TapTheQuest("reg_01_qst_2", Adventure("", "0 0 3 0"), data);
        Tap(MapButton.FindByAction(MapButton.Action.GoQuest));
    }

    [Fact]
    public void GoingOnAQuestOfTheChapterLastOpenEntersTheAdventureWithItsFoggedFloor()
    {
        GoOnTheQuest();
        Assert.True(GameWorld.RunUntil(() => SceneAdventures.self.Active));
        Assert.Equal("reg_01_qst_2", UserPrefs.GetStringByKey(UserPrefsKey.key_started_quest_id));
        Assert.True(Sent(RequestMode.EnterQuest));
        Assert.Equal(16, Shown<QuestEncounterUI>(SceneAdventures.self.encsRoot).Length);
        Engine.Run(15);
        // (0,0) has status 3, so its cover is hidden. (1,0) is next to it and can be clicked.
        // (2,0) is two steps away and stays Default.
        Assert.False(Tile(0, 0).bt_cover.gameObject.activeSelf);     // explored
        Assert.Equal(QuestEncounterCoverButton.Status.Clickable, Tile(1, 0).bt_cover.State);
        Assert.Equal(QuestEncounterCoverButton.Status.Default, Tile(2, 0).bt_cover.State);
    }

    // With an ad ready, going on a quest first asks whether to watch it for double rewards; Yes shows it, and the quest is
    // entered with the video's reward asked for.
    [Fact]
    public void GoingOnAQuestWithAnAdReadyAsksForTheDoubleRewardsVideo()
    {
        // Loading a rewarded ad before the scene starts makes the Go ask about the video first.
        GoOnTheQuest(() => UnityEngine.Advertisements.Advertisement.LoadAd(AdsManager.RewardedPlacement));
        Assert.True(GameWorld.RunUntil(() => AEPopup.GetPopUpByID("quest_double_rewards").Visible));
        Assert.False(SceneAdventures.self.Active);

        Tap(MapButton.FindByAction(MapButton.Action.MapQuestDoubleRewardVideoYes));
        Assert.False(AEPopup.GetPopUpByID("quest_double_rewards").Visible);
        Assert.True(GameWorld.RunUntil(() => SceneAdventures.self.Active));
        Assert.True(Sent(RequestMode.EnterQuest));
        // The EnterQuest call sent after Yes carries rvp "1".
        Assert.Equal("1", Calls(RequestMode.EnterQuest).Last()["rvp"].Value);
    }

    [Fact]
    public void AChestTileCostsStaminaToUncoverAndPutsItsLootInTheInventory()
    {
        // The explore with questId t10 is the result for tile (1,0). That tile has etyp 1 and
        // status 0, and it opens next to the explored (0,0).
        Adventures(Adventure("{'questId':'t10','encounterType':1,'loot':[{'itemId':'itm_potion','count':2,'type':'Consumable'}]}", "0 0 3 0", "1 0 0 1"));
        float stamina = StaminaManager.Instance.Stamina;

        Tap(Tile(1, 0).bt_cover);
        // The last argument is the precision in decimal places; the drop of 2 is the answer's
        // stamina_cost.
        Assert.Equal(stamina - 2, StaminaManager.Instance.Stamina, 1);
        Assert.False(Tile(1, 0).bt_cover.gameObject.activeSelf);

        // Once uncovered, the tile itself is tapped to open its loot; the 2 potions land in the
        // inventory and the encounter is Finished.
        Tap(Tile(1, 0));
        Assert.True(GameWorld.RunUntil(() => LootPopup.self.Pop.Visible));
        Assert.Equal(2, PlayerData.Inventory.items.Single(i => i.itemID == "itm_potion").itemCount);
        Assert.Equal(Saga.Common.QuestStatus.Finished, Tile(1, 0).Encounter.status);
        Tap(LootPopup.self.GetComponentInChildren<LootPopupButton>(true));
        Assert.False(LootPopup.self.Pop.Visible);
    }

    [Fact]
    public void ATileUncoveredAtTheHighestLevelGivesNoLevelUp()
    {
        // Each Replace must match the text of the status file exactly, spaces included; if one
        // does not match, that value is left unchanged. The result is a player at level 3 with 448
        // experience, where 3 is also the highest level.
        Adventures(Adventure("", "0 0 3 0", "1 0 0 1"), () => GameWorld.ServerDocument("1",
            File.ReadAllText(Path.Combine(GameWorld.ServerData, "1.StatusBarInfo.json"))
                .Replace("\"exp\": 0,", "\"exp\": 448,").Replace("\"level\": 1,", "\"level\": 3,").Replace("\"level_max\": 50,", "\"level_max\": 3,")));

        Tap(Tile(1, 0).bt_cover);     // its 5 experience fill the last level
        // Frames for the experience animation, so any level-up would have happened before the
        // level is read.
        Engine.Run(30);
        Assert.Equal(3, AETopMenu.self.Info.level);
        Assert.Equal(0, AETopMenu.self.Info.experienceCurrent);
    }

    [Fact]
    public void ANewPlayersMapStartPlaysTheFirstCutsceneWhoseSkipEntersTheFirstTutorialBattle()
    {
        // Set by the wait condition, so that the cutscene found there is the one the test clicks.
        CutSceneHandler handler = null;
        PlayersMap(() =>
        {
            // Removing the step makes the player count as new, and the map start then plays the
            // cutscene. The document under "8" names the first tutorial encounter.
            UserPrefs.RemoveKey(UserPrefsKey.key_tutorial_step);
            GameWorld.ServerDocument("8", J("{'battleInfo':{'subQuestId':'tutor_encounter_01'}}"));
        }, () => (handler = UnityEngine.Object.FindObjectOfType<CutSceneHandler>()) != null && handler.cutscenes[0].activeSelf);
        Assert.False(SceneMap.self.Active);

        // This click goes through tk2dUIManager directly, without running frames, so the
        // assertions after it show that the battle is entered within the click itself.
        tk2dUIManager.Instance.Click(handler.cutscenes[0].GetComponent<tk2dUIItem>());
        Assert.False(handler.cutscenes[0].activeSelf);
        Assert.Equal(TutorialStep.State_01_00, TutorialManager.Instance.CurrentStep);
        Assert.True(SceneBattle.self.Active);
        Assert.True(Sent(RequestMode.EnterQuest));
        Assert.True(GameWorld.RunUntil(() => BattleScene.self != null && BattleScene.self.battleInfo != null));
        Assert.Equal("tutor_encounter_01", BattleScene.self.battleInfo.SubQuestId);
    }

    [Fact]
    public void ATrapTileHurtsTheSquadWithItsDebuff()
    {
        // A trap (etyp 2) whose debuff deals a fixed 10 damage to all; the unit's 50/50 becomes
        // 40/50.
        Adventures(Adventure("{'questId':'t10','encounterType':2,'debuff':{'sid':'trp_spikes','actions':[{'eff':'Damage','sta':'HP','target':'All','relation':'Hostile','rate':0,'power':{'fix':true,'val':10}}]}}",
            "0 0 3 0", "1 0 0 2"));
        Assert.Equal("50/50", SceneAdventures.self.squadUnits[0].lb_hp.text);

        Tap(Tile(1, 0).bt_cover);
        Assert.True(GameWorld.RunUntil(() => Tile(1, 0).Encounter.status == Saga.Common.QuestStatus.Finished));
        // trapApplied is read as soon as the encounter is Finished; the 60 frames after that let
        // the HP label catch up.
        Assert.True(SceneAdventures.self.trapApplied);
        Engine.Run(60);
        Assert.Equal("40/50", SceneAdventures.self.squadUnits[0].lb_hp.text);
    }

    [Fact]
    public void ATrapWithoutADebuffHurtsNoOneAndThrowsNothing()
    {
        // The trap result has no debuff at all; the exceptions check covers both the uncover and
        // the frames after it.
        Adventures(Adventure("{'questId':'t10','encounterType':2}", "0 0 3 0", "1 0 0 2"));
        Assert.Empty(GameWorld.Exceptions(() =>
        {
            Tap(Tile(1, 0).bt_cover);
            Assert.True(GameWorld.RunUntil(() => Tile(1, 0).Encounter.status == Saga.Common.QuestStatus.Finished));
            Engine.Run(60);
        }));
        Assert.Equal("50/50", SceneAdventures.self.squadUnits[0].lb_hp.text);
    }

    [Fact]
    public void ATrapsLastingDebuffStaysThroughTheSquadRefreshes()
    {
        // A Realtime DeBuff on STR, so it stays on the unit as a lasting effect rather than being
        // applied once.
        Adventures(Adventure("{'questId':'t10','encounterType':2,'debuff':{'sid':'trp_weak','actions':[{'type':'DeBuff','eff':'Damage','sta':'STR','target':'All','relation':'Hostile','rate':0,'duration':'Realtime','ticks':36000000000,'power':{'fix':true,'val':10}}]}}",
            "0 0 3 0", "1 0 0 2"));
        Tap(Tile(1, 0).bt_cover);
        Assert.True(GameWorld.RunUntil(() => Tile(1, 0).Encounter.status == Saga.Common.QuestStatus.Finished));
        Engine.Run(130);

        // Counts the Persistent effects on the first battle slot, where the trap's debuff ends up.
        Func<int> lasting = () => BattleHandlerGenerator.self.BattleCalc.Slots[0].effects.Count(e => e.effectType == ActionType.Persistent);
        Assert.Equal(1, lasting());
        // Two refreshes in a row: the count staying at 1 shows that a refresh neither adds a copy
        // of the debuff nor drops it, and the unit keeps a single action.
        SceneAdventures.self.UpdateSquadUI();
        SceneAdventures.self.UpdateSquadUI();
        Assert.Equal(1, lasting());
        Assert.Single(SceneAdventures.self.party.units[0].Actions);
    }

    [Fact]
    public void TheExitOfAClearedDungeonFloorLeadsDownToTheNextFloor()
    {
        // The exit at (1,0) is mandatory, already explored (status 3) and of etyp 3. The rest of
        // the floor is fogged, so tapping it opens the descend popup.
        Adventures(Dungeon(0, "0 0 3 0", "1 0 3 3 m"));
        Assert.Equal("1/3", SceneAdventures.self.lb_quest_floor.text);
        Tap(Tile(1, 0));
        Assert.True(AEPopup.GetPopUpByID("descend").Visible);     // not all of the floor explored yet

        // The answer for the next floor is registered before the Descend tap, and it has current
        // 1, so the label becomes "2/3".
        GameWorld.ServerDocument("7", Dungeon(1, "0 0 3 0"));
        Tap(AdventuresButton.FindByAction(AdventuresButton.Action.Descend));
        Assert.True(Sent(RequestMode.DungeonGoNextFloor));
        Assert.True(GameWorld.RunUntil(() => SceneAdventures.self.lb_quest_floor.text == "2/3"));
        Assert.Equal(16, Shown<QuestEncounterUI>(SceneAdventures.self.encsRoot).Length);
    }

    // A dungeon's teleport (the fast menu's, then the popup's) takes its price in gems and leaves for the map, keeping
    // the floor for a way back.
    [Fact]
    public void ADungeonsTeleportTakesItsPriceAndLeavesForTheMapKeepingTheFloor()
    {
        // Floor index 1 is the floor that is expected to be saved as the teleported floor.
        Adventures(Dungeon(1, "0 0 3 0"));
        Tap(FastMenuButton.GetByAction(FastMenuButton.Action.Teleport));
        Assert.Equal("10", AdventureTeleportPopup.self.lb_price.text);

        Tap(AdventuresButton.FindByAction(AdventuresButton.Action.DoTeleport));
        Assert.True(Sent(RequestMode.Teleport));
        Assert.True(GameWorld.RunUntil(() => SceneMap.self.Active && !SceneAdventures.self.Active));
        // The 50 gems that the start waits for, minus the teleportPrice of 10.
        Assert.Equal(40, AETopMenuGems.self.Gems);
        Assert.Equal("reg_dungeon_01", UserPrefs.GetStringByKey(UserPrefsKey.key_dungeon_teleported_id));
        Assert.Equal(1, UserPrefs.GetIntByKey(UserPrefsKey.key_dungeon_teleported_floor));
    }

    [Fact]
    public void AQuestWhoseMandatoryTilesAreDoneClaimsItsRewardsRanksUpAndIsCompletedOnLeaving()
    {
        // The mandatory exit (1,0) is already explored, so the claim is sent as soon as the quest
        // is entered. The edited status file puts the player at level 10; the reward answer gives
        // 150 experience and a sword.
        Adventures(Adventure("", "0 0 3 0", "1 0 3 3 m"), () =>
        {
            GameWorld.ServerDocument("11", J("{'rewards':[{'itemId':'itm_sword','count':1,'type':'Equipment'}],'unit':[],'earned_exp':150}"));
            GameWorld.ServerDocument("1", File.ReadAllText(Path.Combine(GameWorld.ServerData, "1.StatusBarInfo.json"))
                .Replace("\"level\": 1,", "\"level\": 10,").Replace("\"lvl\": 1,", "\"lvl\": 10,").Replace("\"lvl\": 2,", "\"lvl\": 11,"));
        });
        Assert.True(Sent(RequestMode.ClaimRewards));
        Assert.True(GameWorld.RunUntil(() => AdventureQuestCompletePopUp.self.pop.Visible));
        Assert.Contains(PlayerData.Inventory.items, i => i.itemID == "itm_sword");

        // its experience takes the level-10 player to level 11: the level-up popup, then the rank-up animation
        Tap(AdventuresButton.FindByAction(AdventuresButton.Action.DismissCompleteQuest));
        Assert.True(GameWorld.RunUntil(() => PlayerLevelUpPopup.self.pop.Visible));
        Assert.Equal(11, AETopMenu.self.Info.level);
        // The rank-up animation waits until the level-up popup is dismissed.
        Assert.Null(UnityEngine.Object.FindObjectOfType<RankUpAnimHandler>());
        Tap(PlayerLevelUpPopup.self.GetComponentsInChildren<PlayerLevelUpPopupButton>(true).First(b => b.action == PlayerLevelUpPopupButton.Action.Dismiss));
        Assert.True(GameWorld.RunUntil(() => RankUpAnimHandler.Instance.lb_rank.gameObject.activeSelf));
        // The rank shown here is "2", and the profile icon at the end is rank_002.
        Assert.Equal("2", RankUpAnimHandler.Instance.lb_rank.text);
        Assert.True(GameWorld.RunUntil(() => AEPopup.GetPopUpByID("quest_complete_not_clear").Visible));   // the quest goes on once it ends

        Tap(AdventuresButton.FindByAction(AdventuresButton.Action.QuestCompleteNotClear_Leave));
        Assert.True(Sent(RequestMode.CompleteQuest));
        Assert.True(GameWorld.RunUntil(() => SceneMap.self.Active));
        // On leaving, the quest is saved as the last one finished and the started-quest key is
        // removed, so a restart opens the map.
        Assert.Equal("reg_01_qst_2", UserPrefs.GetStringByKey(UserPrefsKey.key_last_finished_quest_id));
        Assert.False(UserPrefs.HasKey(UserPrefsKey.key_started_quest_id));
        Tap(AETopMenuButton.FindByAction(AETopMenuButton.Action.ShowPopupPlayerInfo));
        Assert.Equal("rank_002", PlayerProfilePopup.self.icon.CurrentSprite.name);
    }

    [Fact]
    public void FinishingAQuestThatOpensARoomUnlocksItOnceWithAPopup()
    {
        // Saving reg_08_qst_1 as the last finished quest makes the map start unlock what that
        // quest opens: Mercenaries tier 2 and not tier 1.
        Start(() => UserPrefs.SetStringWithKey(UserPrefsKey.key_last_finished_quest_id, "reg_08_qst_1"));
        Assert.True(GameWorld.RunUntil(() => UnlockHanlder.self != null && UnlockHanlder.self.pop.Visible));
        Assert.True(AchievementsManager.Instance.IsUnlocked(AchievementIndex.UnlockMercenariesTier2));
        Assert.False(AchievementsManager.Instance.IsUnlocked(AchievementIndex.UnlockMercenaries));   // that quest's tier only

        tk2dUIManager.Instance.Click(UnlockHanlder.self.bt_dismiss);
        Assert.True(GameWorld.RunUntil(() => !UnlockHanlder.self.pop.Visible));
        // Entering the map again and running frames does not show the popup again, so each unlock
        // pops up only once.
        Chamber.EnterChamber("Map");
        Engine.Run(120);
        Assert.False(UnlockHanlder.self.pop.Visible);
    }

    [Fact]
    public void OnlyTilesNextToExploredOnesOpenAndAnUncoveredMonsterBlocksItsNeighbours()
    {
        // (0,1) holds a monster (etyp 3) next to the explored (0,0). (3,3) touches no explored
        // tile, so tapping it neither opens it nor costs stamina.
        Adventures(Adventure("", "0 0 3 0", "0 1 0 3"));
        float stamina = StaminaManager.Instance.Stamina;
        Tap(Tile(3, 3).bt_cover);
        Assert.Equal(QuestEncounterCoverButton.Status.Default, Tile(3, 3).bt_cover.State);
        Assert.Equal(stamina, StaminaManager.Instance.Stamina, 1);

        Tap(Tile(0, 1).bt_cover);
        // Once the monster is uncovered, the tiles beside it are Blocked, even (1,0), which is
        // also next to the explored corner.
        Assert.Equal(QuestEncounterCoverButton.Status.Blocked, Tile(1, 0).bt_cover.State);
        Assert.Equal(QuestEncounterCoverButton.Status.Blocked, Tile(0, 2).bt_cover.State);
        Assert.True(Tile(1, 1).bt_cover.icon_blocked.activeSelf);
        Tap(Tile(1, 0).bt_cover);
        Assert.Equal(stamina - 2, StaminaManager.Instance.Stamina, 1);    // only the monster's tile was paid
    }

    [Fact]
    public void ATileIsRefusedWhenTheStaminaIsShortOfItsCost()
    {
        Adventures(Adventure("", "0 0 3 0"));
        // 1 is below the tile cost of 2, so the uncover is refused with the refill popup and
        // nothing is taken.
        StaminaManager.Instance.Stamina = 1f;
        Tap(Tile(1, 0).bt_cover);
        Assert.True(AEPopup.GetPopUpByID("stamina_refill").Visible);
        Assert.True(Tile(1, 0).bt_cover.gameObject.activeSelf);
        Assert.Equal(Saga.Common.QuestStatus.NotReady, Tile(1, 0).Encounter.status);
        Assert.Equal(1f, StaminaManager.Instance.Stamina, 1);
    }

    [Fact]
    public void AClearedDungeonFloorGivesItsKeyOnlyOnce()
    {
        // All 16 tiles are explored: i % 4 is x and i / 4 is y, so i = 6 gives "2 1 3 0".
        var done = Enumerable.Range(0, 16).Select(i => i % 4 + " " + i / 4 + " 3 0").ToArray();
        // The document under "48" is the key reward; a fully explored floor claims it as soon as
        // the scene starts.
        Adventures(Dungeon(0, done), () => GameWorld.ServerDocument("48", J("{'keys':[{'itemId':'key_class','count':1,'type':'Token'}]}")));
        Assert.True(GameWorld.RunUntil(() => AEPopup.GetPopUpByID("receive_item").Visible));
        Assert.Single(Calls(RequestMode.ClaimKeyRewards));

        // Entering the chamber again makes no second claim, so the count of ClaimKeyRewards calls
        // stays at one.
        Chamber.EnterChamber("Adventures");
        Engine.Run(60);
        Assert.Single(Calls(RequestMode.ClaimKeyRewards));
    }

    // The city popup (the fast menu's City): a locked room's Go stays off and does nothing; an unlocked room's Go leaves the
    // map for it (the map kept as the way back).
    [Fact]
    public void TheCityMenuOpensAnUnlockedRoomAndKeepsALockedOneShut()
    {
        // Unlocked in the setup, before the scene wakes, so the city popup already shows the
        // temple as open.
        Start(() => AchievementsManager.Instance.MarkAsUnlocked(AchievementIndex.UnlockTemple));
        Assert.True(GameWorld.RunUntil(() => FastMenuButton.GetByAction(FastMenuButton.Action.City) != null));

        Tap(FastMenuButton.GetByAction(FastMenuButton.Action.City));
        Assert.True(MapCityPopup.self.pop.Visible);
        Tap(MapCityItemUI.FindByAction(MapCityItemUI.Action.Blacksmith));
        // The blacksmith is locked: its Go is inactive, and tapping it keeps the popup open.
        Assert.False(MapCityPopupButton.bt_go.Active);
        Tap(MapCityPopupButton.bt_go);
        Assert.True(MapCityPopup.self.pop.Visible);
        Tap(MapCityItemUI.FindByAction(MapCityItemUI.Action.Temple));
        Assert.True(MapCityPopupButton.bt_go.Active);

        Tap(MapCityPopupButton.bt_go);
        Assert.False(MapCityPopup.self.pop.Visible);
        Assert.True(GameWorld.RunUntil(() => Chamber.CurrentChamberID == "Temple" && Chamber.FindByType(typeof(SceneTemple)).Active));
        // The map is kept as the scene to go back to from the temple.
        Assert.Equal("Map", Utils.BackScene());
    }

    static MapCloudsControl MakeClouds()
    {
        // The object is kept inactive while the material and textures are set, so the component's
        // Awake and OnEnable only run once they are in place.
        Engine.Reset();
        var go = new GameObject("clouds");
        go.SetActive(false);
        var clouds = go.AddComponent<MapCloudsControl>();
        clouds.workingMat = new Material(Shader.Find("clouds"));
        // Three 2x2 region textures; only region 1 has a white pixel set.
        clouds.regions2D = new Texture2D[] { new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2) };
        clouds.regions2D[1].SetPixel(1, 1, Color.white);
        go.SetActive(true);
        return clouds;
    }

    [Fact]
    public void CloudsMoveToTheNextRegionAndIgnoreANewTargetWhileMoving()
    {
        MapCloudsControl clouds = MakeClouds();

        // AnimateTo(2) arrives while the move to 1 is still running: the current index is still 0,
        // and once the move ends both the current and target index are 1, so the second request
        // was dropped.
        clouds.AnimateTo(1);
        Engine.Run(5);
        clouds.AnimateTo(2);
        Assert.Equal(0, clouds.currentIndex);

        Engine.Run(40);
        Assert.Equal(1, clouds.currentIndex);
        Assert.Equal(1, clouds.targetIndex);
    }

    [Fact]
    public void UnlocksOutliveARestartAndTheCityGlowsUntilTheUnlockedRoomWasAnimated()
    {
        // Starts from a cleared world with no scene loaded. None counts as always unlocked, and
        // the temple starts locked.
        GameWorld.Reset();
        AchievementsManager am = AchievementsManager.Instance;
        Assert.True(am.IsUnlocked(AchievementIndex.None));
        Assert.False(am.IsUnlocked(AchievementIndex.UnlockTemple));

        am.MarkAsUnlocked(AchievementIndex.UnlockLottery);
        Assert.False(am.HasAnyNonAnimatedCityScreens);     // the lottery is no room of the city popup

        am.MarkAsUnlocked(AchievementIndex.UnlockTemple);
        // Reloading the prefs stands in for a restart: the temple's unlock is read back from
        // storage.
        PlayerPrefs.Reload();
        Assert.True(am.IsUnlocked(AchievementIndex.UnlockTemple));
        Assert.True(am.HasAnyNonAnimatedCityScreens);

        // Once the temple is marked animated, no city room is left to glow.
        am.MarkAsAnimated(AchievementIndex.UnlockTemple);
        Assert.False(am.HasAnyNonAnimatedCityScreens);
    }
}

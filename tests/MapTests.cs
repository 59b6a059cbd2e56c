using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AE;
using UnityEngine;
using Xunit;

// Issue 9: the world map (B1), the city (B2), starting a quest (B3) and the adventures (C1), through the map scene's own
// start (MapIScene syncs the player state and enters the map or the started quest).
public class MapTests
{
    static readonly List<GameObject> built = new List<GameObject>();
    static int callsBefore;

    // an object carrying the scripts in their plainest view, still asleep (the scene wakes it)
    static GameObject Obj(string name, params Type[] scripts)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        foreach (Type t in scripts)
            go.AddComponent(t);
        return View(go);
    }

    // its view children, with the parts that the widgets among them need
    static GameObject View(GameObject go)
    {
        Engine.AddViewChildren(go, 0);
        GamePrefabs.Dress(go);
        return go;
    }

    static T Child<T>(Component parent, string name, params Type[] more) where T : Component
    {
        GameObject go = Obj(name, new[] { typeof(T) }.Concat(more).ToArray());
        go.transform.SetParent(parent.transform, false);
        go.SetActive(true);
        return go.GetComponent<T>();
    }

    static T Add<T>(params Type[] more) where T : Component
    {
        GameObject go = Obj(typeof(T).Name, new[] { typeof(T) }.Concat(more).ToArray());
        built.Add(go);
        return go.GetComponent<T>();
    }

    static T Popup<T>(string id) where T : Component
    {
        var go = new GameObject(id);
        go.SetActive(false);
        go.AddComponent<AEPopup>().id = id;
        T script = go.GetComponent<T>() ?? go.AddComponent<T>();
        built.Add(View(go));
        return script;
    }

    // the map scene: shell (top and fast menus, popups), the map and adventure chambers, and MapIScene that starts them
    static void MapScene()
    {
        UILoadPanel.CreateSelf();       // left by the login scene
        built.Clear();
        AETopMenu top = Add<AETopMenu>();
        top.notifyHandler.items = new List<AETopMenuNotifyItemUI> { Child<AETopMenuNotifyItemUI>(top.notifyHandler, "item", typeof(GCBehaviour)) };
        foreach (AETopMenuButton.Action a in Enum.GetValues(typeof(AETopMenuButton.Action)))
            Child<AETopMenuButton>(top, "bt").action = a;
        Add<AETopMenuStamina>(); Add<AETopMenuLevel>(); Add<AETopMenuGems>();
        GameObject fastItem = GamePrefabs.Row<FastMenuButton>(Add<FastMenu>().scrollView).gameObject;
        Child<tk2dSprite>(fastItem.transform, "icon");
        Child<TMPro.TextMeshPro>(fastItem.transform, "txt");
        Add<CameraManager>(); Add<AEUnitInfo>(); Add<SceneBackgroundController>(); Add<SplashOverlay>();
        Add<SceneTournament>(); Add<BattleHandlerGenerator>(); Add<SceneBattle>(); Add<EventSystemHelper>();
        StaminaRefillPopup refill = Popup<StaminaRefillPopup>("stamina_refill");
        GamePrefabs.Row<LootPopupItemUI>(Popup<LootPopup>("loot").scroll);

        SceneMap map = Add<SceneMap>();
        map.bt_quests_to_chapters.action = MapButton.Action.QuestsToChapters;
        MapChapterQuestControl cc = map.chaptersControl;
        foreach (Component sample in new Component[] { cc.bt_sample_chapter, cc.bt_sample_quest, cc.linkSample, cc.trailSample })
            sample.gameObject.SetActive(false);
        cc.bt_sample_chapter.gameObject.AddComponent<tk2dSprite>();
        cc.bt_sample_chapter.matsIcon = cc.bt_sample_chapter.matsIconGrayscale = new Material[1];
        MapQuestButton q = cc.bt_sample_quest;
        q.gameObject.AddComponent<BoxCollider2D>();
        for (int i = 0; i < 4; i++)
            Child<tk2dSprite>(Child<Transform>(q.n_rotor, "arm"), "dot");
        q.b_crystals = new GameObject[3];
        for (int i = 0; i < 3; i++)
            Child<tk2dSprite>(Child<tk2dSprite>(Child<Transform>(q.big.transform, "crystal"), "gem"), "done");
        for (int i = 0; i < 3; i++)
            q.b_crystals[i] = q.big.transform.GetChild(i).gameObject;

        SceneAdventures adv = Add<SceneAdventures>();
        QuestEncounterUI tile = adv.encounterSample;
        tile.gameObject.SetActive(false);
        tile.gameObject.AddComponent<tk2dSprite>();
        UnityEngine.Object.DestroyImmediate(tile.bt_cover.encUI.gameObject);
        tile.bt_cover.encUI = tile;
        tile.bt_cover.gameObject.AddComponent<tk2dSprite>();
        tile.bt_cover.icon_blocked.AddComponent<tk2dSprite>();
        GameObject crack = Engine.AddPrefab("test/crack");
        new GameObject("ps").transform.SetParent(crack.transform, false);
        crack.transform.GetChild(0).gameObject.AddComponent<ParticleSystem>();
        tile.bt_cover.crack_samples = new[] { crack };
        adv.squadUnits = new AdventureSquadUnit[4];
        for (int i = 0; i < 4; i++)
            adv.squadUnits[i] = Child<AdventureSquadUnit>(adv.squad.transform, "unit");

        MapCityPopup city = Popup<MapCityPopup>("city");
        GamePrefabs.Row<BlacksmithCollectionUI>(Add<SceneBlacksmith>().scrollViewLearnedSchematics);
        MapQuestInfoPopUp info = Popup<MapQuestInfoPopUp>("quest_info");
        Popup<UnlockHanlder>("unlock"); Popup<MapDungeonInfoPopUp>("dungeon_info"); Popup<AdventureTeleportPopup>("teleport"); Popup<SquadUsePotionPopUp>("potion");
        GamePrefabs.Row<AdventureQuestCompleteUIItem>(Popup<AdventureQuestCompletePopUp>("quest_complete").scrollView);
        foreach (string id in new[] { "alarm_end", "alarm_start", "trap", "defeat", "leave", "inv_full", "floor_cleared", "quest_complete_not_clear" })
            Popup<AEPopup>(id);
        AEPopup descend = Popup<AEPopup>("descend"), received = Popup<AEPopup>("receive_item");
        PlayerLevelUpPopup levelUp = Popup<PlayerLevelUpPopup>("level_up");
        for (int i = 0; i < 10; i++)
            Child<PlayerLevelUpPopupItemUI>(levelUp.scrollView.scrollViewItemSample.transform, "lvl").mat_icon = new Material((Shader)null);
        Popup<PlayerProfilePopup>("profile").xpBar.foreground.SetSprite("a150");
        Popup<AEPopupSavePlayerName>("save_name");
        Add<MapIScene>();
        info.bt_temple.action = MapButton.Action.MapQuestTemple;
        info.bt_shop.action = MapButton.Action.MapQuestPotions;
        Child<MapButton>(info, "bt_go").action = MapButton.Action.GoQuest;
        Child<MapCityPopupButton>(city, "bt_go").action = MapCityPopupButton.Action.Go;
        Child<AdventuresButton>(descend, "bt_descend").action = AdventuresButton.Action.Descend;
        Child<LootPopupItemUI>(received, "item");
        foreach (StaminaRefillPopupButton.Action a in Enum.GetValues(typeof(StaminaRefillPopupButton.Action)))
            Child<StaminaRefillPopupButton>(refill, "bt").action = a;
        foreach (GameObject go in built)
            go.SetActive(true);
    }

    static string J(string json)
    {
        return json.Replace('\'', '"');
    }

    const string Skill = "{'actions':[{}]}";
    static readonly string Squad = J("{'units':[{'uid':'u1','cid':'c1','slot':'Front','skin':'T013M-Gnome','fract':'Unit','vit':25,'hp':100,'cAHp':100,'lvl':1,'alive':true,'skills':[" + Skill + "," + Skill + "," + Skill + "]}]}");
    static readonly string Chapters = J("{'chapters':[{'chapterID':'reg_01','titleID':'ch1','status':2,'chapterType':1,'questsTotal':3,'questsComplete':2,'x':10,'y':10}," +
        "{'chapterID':'reg_02','titleID':'ch2','status':0,'chapterType':1,'questsTotal':2,'questsComplete':0,'x':40,'y':10}]}");
    static readonly string Quests = J("{'quests':[{'qid':'reg_01_qst_main','title':'q0','status':0,'type':2,'topo':1,'x':0,'y':0,'info':{'minLvl':3}}," +
        "{'qid':'reg_01_qst_1','title':'q1','status':3,'type':1,'topo':1,'dif':1,'x':100,'y':0,'info':{'minLvl':1}}," +
        "{'qid':'reg_01_qst_2','title':'q2','status':2,'type':1,'topo':1,'dif':1,'x':200,'y':0,'info':{'minLvl':2}}]}");

    // a 4x4 floor: every tile fogged and empty but those given as "x y status etyp" (and " m" for a mandatory one)
    static string Floor(params string[] tiles)
    {
        var all = new List<string>();
        for (int y = 0; y < 4; y++)
            for (int x = 0; x < 4; x++)
            {
                string[] t = (tiles.FirstOrDefault(s => s.StartsWith(x + " " + y + " ")) ?? x + " " + y + " 0 0").Split(' ');
                all.Add("{'id':'t" + x + y + "','qx':" + x + ",'qy':" + y + ",'status':" + t[2] + ",'etyp':" + t[3] + ",'mandatory':" + (t.Length > 4 ? "true" : "false") + ",'exp':5}");
            }
        return "{'w':4,'h':4,'quests':[" + string.Join(",", all) + "]}";
    }

    // EnterQuest's answer for the quest reg_01_qst_2 (2 stamina a tile), with the results of its tiles that open without a battle
    internal static string Adventure(string explores, params string[] tiles)
    {
        return J("{'adventure':{'questId':'reg_01_qst_2','name':'q2','type':1,'dif':1,'status':2,'stamina_cost':2,'mlvl':3," +
            "'adventureInfo':{'floor':" + Floor(tiles) + "},'explores':[" + explores + "]}}");
    }

    // EnterQuest's answer for the dungeon reg_dungeon_01 on its floor `current` of 3
    static string Dungeon(int current, params string[] tiles)
    {
        return J("{'dungeon':{'questId':'reg_dungeon_01','name':'dn','floorCount':3,'current':" + current + ",'status':2,'stamina_cost':2," +
            "'floor':" + Floor(tiles) + ",'explores':[]}}");
    }

    internal static QuestEncounterUI Tile(int x, int y)
    {
        return SceneAdventures.self.encsRoot.GetComponentsInChildren<QuestEncounterUI>().First(e => e.Encounter.X == x && e.Encounter.Y == y);
    }

    // a fresh device whose player finished the tutorial, logged in (the player state sync started) and opens the map scene
    static void Start(Action data = null)
    {
        GameWorld.Reset();
        UserPrefs.SetIntWithKey(UserPrefsKey.key_tutorial_step, (int)TutorialStep.State_Finished);
        GameWorld.ServerDocument("20", Squad);
        GameWorld.ServerDocument("56", Chapters);
        GameWorld.ServerDocument("57", Quests);
        if (data != null)
            data();
        callsBefore = SagaServer.GameServer.Calls.Count;
        PlayerData.Init();
        Engine.AddScene("Map", MapScene);
        Engine.LoadScene(0);
        GameWorld.Scene();
    }

    // back in the quest that the player had started
    static void Adventures(string enterQuest, Action data = null)
    {
        bool dungeon = enterQuest.Contains("reg_dungeon");
        Start(() =>
        {
            data?.Invoke();
            UserPrefs.SetStringWithKey(UserPrefsKey.key_started_quest_id, dungeon ? "reg_dungeon_01" : "reg_01_qst_2");
            UserPrefs.SetBoolWithKey(UserPrefsKey.key_started_quest_is_dungeon, dungeon);
            GameWorld.ServerDocument("7", enterQuest);
        });
        Assert.True(GameWorld.RunUntil(() => SceneAdventures.self != null && SceneAdventures.self.Active));
        Engine.Run(15);
    }

    // whether a call since the start carried the mode (given the frames the server's answer takes)
    static bool Sent(RequestMode mode)
    {
        return GameWorld.RunUntil(() => Calls(mode) > 0);
    }

    static int Calls(RequestMode mode)
    {
        return SagaServer.GameServer.Calls.Skip(callsBefore).Count(c => c.Value["mode"].Value.Split(',').Contains(((int)mode).ToString()));
    }

    static T[] Shown<T>(Transform under) where T : Component
    {
        return under.GetComponentsInChildren<T>();
    }

    // a tap, then the frames its animations take
    internal static void Tap(AE.Button bt)
    {
        tk2dUIManager.Instance.Click(bt.uiItem);
        Engine.Run(15);
    }

    // The Player's own Map scene (its build settings) opened by a player past the tutorial, logged in (the player state
    // sync started; `data`: the server's answers), until the map chamber is in (or `entered`).
    internal static void PlayersMap(Action data = null, Func<bool> entered = null)
    {
        GameWorld.Reset();
        UserPrefs.SetIntWithKey(UserPrefsKey.key_tutorial_step, (int)TutorialStep.State_Finished);
        data?.Invoke();
        PlayerData.Init();
        Program.AddScene("Map");
        Engine.LoadScene(0);
        Assert.True(GameWorld.RunUntil(entered ?? (() => SceneMap.self != null && SceneMap.self.Active && AETopMenuGems.self.Gems == 50)));
    }

    // Its objects wake without an exception and the map chamber is entered with the top bar filled.
    [Fact]
    public void PlayersMapSceneWakesAndEntersTheMapChamberWithTheTopBarFilledForAPlayerPastTheTutorial()
    {
        var exceptions = new List<string>();
        Action<string, string, LogType> listen = (message, stack, type) => { if (type == LogType.Exception) exceptions.Add(message); };
        Application.logMessageReceived += listen;
        try
        {
            PlayersMap();
            Engine.Run(60);
        }
        finally
        {
            Application.logMessageReceived -= listen;
        }
        Assert.Empty(exceptions);
        Assert.Equal("Map", Chamber.CurrentChamberID);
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
        Assert.True(GameWorld.RunUntil(() => tk2dUIManager.Instance.InputEnabled));
        tk2dUIManager.Instance.Click(AETopMenu.self.bt_back.GetComponent<tk2dUIItem>());
        Assert.True(GameWorld.RunUntil(() => Chamber.CurrentChamberID == "Map" && SceneMap.self.Active && !SceneTournament.self.Active));
    }

    // Renamed from the profile (the top menu's profile button, change name, save): the name goes to the server with the
    // status bar request and the profile shows it.
    [Fact]
    public void PlayersMapSceneRenamesThePlayerFromTheProfile()
    {
        PlayersMap();
        callsBefore = SagaServer.GameServer.Calls.Count;
        Assert.True(GameWorld.RunUntil(() => tk2dUIManager.Instance.InputEnabled));
        Tap(AETopMenu.self.bt_player_info.GetComponent<AETopMenuButton>());
        Tap(PlayerProfilePopup.self.GetComponentsInChildren<PlayerProfilePopupButton>().First(b => b.action == PlayerProfilePopupButton.Action.ChangeNamePop));
        AEPopupSavePlayerName.self.input_name.text = "Hero";
        Tap(AEPopupSavePlayerName.self.bt_save);

        Assert.True(Sent(RequestMode.StatusBarInfo));
        Assert.Equal("Hero", SagaServer.GameServer.Calls.Skip(callsBefore).Last().Value["pname"].Value);
        Assert.True(GameWorld.RunUntil(() => PlayerProfilePopup.self.lb_plr_name.text == "Hero"));
    }

    [Fact]
    public void TheMapShowsTheChaptersFromTheServerAndTheQuestsOfATappedChapter()
    {
        Start();
        Transform chapters = null;
        Assert.True(GameWorld.RunUntil(() => SceneMap.self != null && (chapters = SceneMap.self.chaptersControl.parentC) != null
            && Shown<MapChapterButton>(chapters).Length == 2 && Shown<MapChapterButton>(chapters)[0].lb_count.text == "2/3"));
        MapChapterButton[] bts = Shown<MapChapterButton>(chapters);
        Assert.True(bts[0].ring_red.activeSelf);
        Assert.True(bts[1].ring_gray.activeSelf);
        Assert.False(bts[1].Active);

        Tap(bts[0]);
        Transform quests = SceneMap.self.chaptersControl.parentQ;
        Assert.True(GameWorld.RunUntil(() => Shown<MapQuestButton>(quests).Length == 3));
        Assert.True(Sent(RequestMode.ChapterQuests));
        Func<string, MapQuestButton> quest = id => Shown<MapQuestButton>(quests).First(b => b.Quest.QuestID.ToString() == id);
        Assert.True(quest("reg_01_qst_main").big.activeSelf);
        Assert.False(quest("reg_01_qst_main").Active);       // opens once the others are done
        Assert.False(quest("reg_01_qst_1").Active);          // done
        Assert.True(quest("reg_01_qst_2").Active);

        Tap(quest("reg_01_qst_2"));
        Assert.True(GameWorld.RunUntil(() => MapQuestInfoPopUp.self.pop.Visible));
        Assert.Equal("reg_01_qst_2", MapQuestInfoPopUp.self.quest.QuestID.ToString());
    }

    [Fact]
    public void TheGoblinChestsBadgeShowsOnceItsTimerRunsOut()
    {
        Start(() => GameWorld.ServerDocument("71", J("{'tl':2000}")));
        List<AETopMenuNotifyItemUI> items = AETopMenu.self.notifyHandler.items;
        Assert.True(GameWorld.RunUntil(() => items.Count == 4 && items[3].lb_timer.text == "00:00:02"));
        AETopMenuNotifyItemUI chest = items[3];
        Assert.False(chest.red.gameObject.activeSelf);

        Assert.True(GameWorld.RunUntil(() => chest.lb_timer.text == ""));
        Assert.True(chest.red.gameObject.activeSelf);
        Assert.Equal("1", chest.red.label.text);
    }

    [Fact]
    public void GoingOnAQuestOfTheChapterLastOpenEntersTheAdventureWithItsFoggedFloor()
    {
        Start(() =>
        {
            UserPrefs.SetStringWithKey(UserPrefsKey.key_last_chapter_zoomed, "reg_01");
            UserPrefs.SetStringWithKey(UserPrefsKey.key_last_chapter_zoomed_pos, Mathg.Vector3ToString(Vector3.zero));
            GameWorld.ServerDocument("7", Adventure("", "0 0 3 0"));
        });
        Assert.True(GameWorld.RunUntil(() => SceneMap.self != null && Shown<MapQuestButton>(SceneMap.self.chaptersControl.parentQ).Length == 3));
        Tap(Shown<MapQuestButton>(SceneMap.self.chaptersControl.parentQ).First(b => b.Quest.QuestID.ToString() == "reg_01_qst_2"));
        Tap(MapButton.FindByAction(MapButton.Action.GoQuest));

        Assert.True(GameWorld.RunUntil(() => SceneAdventures.self.Active));
        Assert.Equal("reg_01_qst_2", UserPrefs.GetStringByKey(UserPrefsKey.key_started_quest_id));
        Assert.True(Sent(RequestMode.EnterQuest));
        Assert.Equal(16, Shown<QuestEncounterUI>(SceneAdventures.self.encsRoot).Length);
        Engine.Run(15);
        Assert.False(Tile(0, 0).bt_cover.gameObject.activeSelf);     // explored
        Assert.Equal(QuestEncounterCoverButton.Status.Clickable, Tile(1, 0).bt_cover.State);
        Assert.Equal(QuestEncounterCoverButton.Status.Default, Tile(2, 0).bt_cover.State);
    }

    [Fact]
    public void AChestTileCostsStaminaToUncoverAndPutsItsLootInTheInventory()
    {
        Adventures(Adventure("{'questId':'t10','encounterType':1,'loot':[{'itemId':'itm_potion','count':2,'type':'Consumable'}]}", "0 0 3 0", "1 0 0 1"));
        float stamina = StaminaManager.Instance.Stamina;

        Tap(Tile(1, 0).bt_cover);
        Assert.Equal(stamina - 2, StaminaManager.Instance.Stamina, 1);
        Assert.False(Tile(1, 0).bt_cover.gameObject.activeSelf);

        Tap(Tile(1, 0));
        Assert.True(GameWorld.RunUntil(() => LootPopup.self.Pop.Visible));
        Assert.Equal(2, PlayerData.Inventory.items.Single(i => i.itemID == "itm_potion").itemCount);
        Assert.Equal(Saga.Common.QuestStatus.Finished, Tile(1, 0).Encounter.status);
    }

    [Fact]
    public void AMonsterTileExploresItAndLeavesTheAdventureForTheBattle()
    {
        Adventures(Adventure("", "0 0 3 0", "0 1 0 3"));
        Tap(Tile(0, 1).bt_cover);
        Assert.True(GameWorld.RunUntil(() => Tile(0, 1).Active));

        Tap(Tile(0, 1));
        Assert.True(Sent(RequestMode.Explore));
        Assert.True(SceneBattle.self.Active);
        Assert.True(GameWorld.RunUntil(() => !MapIScene.self.enabled));
        Assert.False(SceneAdventures.self.Active);
        Assert.Equal("t01", QuestEncounterUI.lastEncounterID);
        Assert.True(GameWorld.RunUntil(() => SceneBattle.self.transform.Find("battleRootSample(Clone)") != null));   // the bundles reloaded
    }

    [Fact]
    public void ANewPlayersMapStartPlaysTheFirstCutsceneWhoseSkipEntersTheFirstTutorialBattle()
    {
        CutSceneHandler handler = null;
        PlayersMap(() =>
        {
            UserPrefs.RemoveKey(UserPrefsKey.key_tutorial_step);
            GameWorld.ServerDocument("8", J("{'battleInfo':{'subQuestId':'tutor_encounter_01'}}"));
        }, () => (handler = UnityEngine.Object.FindObjectOfType<CutSceneHandler>()) != null && handler.cutscenes[0].activeSelf);
        Assert.False(SceneMap.self.Active);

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
        Adventures(Adventure("{'questId':'t10','encounterType':2,'debuff':{'sid':'trp_spikes','actions':[{'eff':'Damage','sta':'HP','target':'All','relation':'Hostile','rate':0,'power':{'fix':true,'val':10}}]}}",
            "0 0 3 0", "1 0 0 2"));
        Assert.Equal("50/50", SceneAdventures.self.squadUnits[0].lb_hp.text);

        Tap(Tile(1, 0).bt_cover);
        Assert.True(GameWorld.RunUntil(() => Tile(1, 0).Encounter.status == Saga.Common.QuestStatus.Finished));
        Assert.True(SceneAdventures.self.trapApplied);
        Engine.Run(60);
        Assert.Equal("40/50", SceneAdventures.self.squadUnits[0].lb_hp.text);
    }

    [Fact]
    public void ATrapsLastingDebuffStaysThroughTheSquadRefreshes()
    {
        Adventures(Adventure("{'questId':'t10','encounterType':2,'debuff':{'sid':'trp_weak','actions':[{'type':'DeBuff','eff':'Damage','sta':'STR','target':'All','relation':'Hostile','rate':0,'duration':'Realtime','ticks':36000000000,'power':{'fix':true,'val':10}}]}}",
            "0 0 3 0", "1 0 0 2"));
        Tap(Tile(1, 0).bt_cover);
        Assert.True(GameWorld.RunUntil(() => Tile(1, 0).Encounter.status == Saga.Common.QuestStatus.Finished));
        Engine.Run(130);

        Func<int> lasting = () => BattleHandlerGenerator.self.BattleCalc.Slots[0].effects.Count(e => e.effectType == ActionType.Persistent);
        Assert.Equal(1, lasting());
        SceneAdventures.self.UpdateSquadUI();
        SceneAdventures.self.UpdateSquadUI();
        Assert.Equal(1, lasting());
        Assert.Single(SceneAdventures.self.party.units[0].Actions);
    }

    [Fact]
    public void TheExitOfAClearedDungeonFloorLeadsDownToTheNextFloor()
    {
        Adventures(Dungeon(0, "0 0 3 0", "1 0 3 3 m"));
        Assert.Equal("1/3", SceneAdventures.self.lb_quest_floor.text);
        Tap(Tile(1, 0));
        Assert.True(AEPopup.GetPopUpByID("descend").Visible);     // not all of the floor explored yet

        GameWorld.ServerDocument("7", Dungeon(1, "0 0 3 0"));
        Tap(AdventuresButton.FindByAction(AdventuresButton.Action.Descend));
        Assert.True(Sent(RequestMode.DungeonGoNextFloor));
        Assert.True(GameWorld.RunUntil(() => SceneAdventures.self.lb_quest_floor.text == "2/3"));
        Assert.Equal(16, Shown<QuestEncounterUI>(SceneAdventures.self.encsRoot).Length);
    }

    [Fact]
    public void AQuestWhoseMandatoryTilesAreDoneClaimsItsRewardsRanksUpAndIsCompletedOnLeaving()
    {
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
        SceneAdventures.self.ButtonClick(AdventuresButton.Action.DismissCompleteQuest);
        Assert.True(GameWorld.RunUntil(() => PlayerLevelUpPopup.self.pop.Visible));
        Assert.Equal(11, AETopMenu.self.Info.level);
        Assert.Null(UnityEngine.Object.FindObjectOfType<RankUpAnimHandler>());
        PlayerLevelUpPopup.self.ButtonClick(PlayerLevelUpPopupButton.Action.Dismiss);
        Assert.True(GameWorld.RunUntil(() => RankUpAnimHandler.Instance.lb_rank.gameObject.activeSelf));
        Assert.Equal("2", RankUpAnimHandler.Instance.lb_rank.text);
        Assert.True(GameWorld.RunUntil(() => AEPopup.GetPopUpByID("quest_complete_not_clear").Visible));   // the quest goes on once it ends

        SceneAdventures.self.ButtonClick(AdventuresButton.Action.QuestCompleteNotClear_Leave);
        Assert.True(Sent(RequestMode.CompleteQuest));
        Assert.True(GameWorld.RunUntil(() => SceneMap.self.Active));
        Assert.Equal("reg_01_qst_2", UserPrefs.GetStringByKey(UserPrefsKey.key_last_finished_quest_id));
        Assert.False(UserPrefs.HasKey(UserPrefsKey.key_started_quest_id));
        Tap(AETopMenuButton.FindByAction(AETopMenuButton.Action.ShowPopupPlayerInfo));
        Assert.Equal("rank_002", PlayerProfilePopup.self.icon.CurrentSprite.name);
    }

    [Fact]
    public void FinishingAQuestThatOpensARoomUnlocksItOnceWithAPopup()
    {
        Start(() => UserPrefs.SetStringWithKey(UserPrefsKey.key_last_finished_quest_id, "reg_08_qst_1"));
        Assert.True(GameWorld.RunUntil(() => UnlockHanlder.self != null && UnlockHanlder.self.pop.Visible));
        Assert.True(AchievementsManager.Instance.IsUnlocked(AchievementIndex.UnlockMercenariesTier2));
        Assert.False(AchievementsManager.Instance.IsUnlocked(AchievementIndex.UnlockMercenaries));   // that quest's tier only

        tk2dUIManager.Instance.Click(UnlockHanlder.self.bt_dismiss);
        Assert.True(GameWorld.RunUntil(() => !UnlockHanlder.self.pop.Visible));
        Chamber.EnterChamber("Map");
        Engine.Run(120);
        Assert.False(UnlockHanlder.self.pop.Visible);
    }

    [Fact]
    public void OnlyTilesNextToExploredOnesOpenAndAnUncoveredMonsterBlocksItsNeighbours()
    {
        Adventures(Adventure("", "0 0 3 0", "0 1 0 3"));
        float stamina = StaminaManager.Instance.Stamina;
        Tap(Tile(3, 3).bt_cover);
        Assert.Equal(QuestEncounterCoverButton.Status.Default, Tile(3, 3).bt_cover.State);
        Assert.Equal(stamina, StaminaManager.Instance.Stamina, 1);

        Tap(Tile(0, 1).bt_cover);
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
        var done = Enumerable.Range(0, 16).Select(i => i % 4 + " " + i / 4 + " 3 0").ToArray();
        Adventures(Dungeon(0, done), () => GameWorld.ServerDocument("48", J("{'keys':[{'itemId':'key_class','count':1,'type':'Token'}]}")));
        Assert.True(GameWorld.RunUntil(() => AEPopup.GetPopUpByID("receive_item").Visible));
        Assert.Equal(1, Calls(RequestMode.ClaimKeyRewards));

        Chamber.EnterChamber("Adventures");
        Engine.Run(60);
        Assert.Equal(1, Calls(RequestMode.ClaimKeyRewards));
    }

    [Fact]
    public void TheCityMenuOpensAnUnlockedRoomAndKeepsALockedOneShut()
    {
        Start(() => AchievementsManager.Instance.MarkAsUnlocked(AchievementIndex.UnlockBlacksmith));
        Assert.True(GameWorld.RunUntil(() => SceneMap.self != null && SceneMap.self.Active && FastMenuButton.GetByAction(FastMenuButton.Action.City) != null));

        Tap(FastMenuButton.GetByAction(FastMenuButton.Action.City));
        Assert.True(MapCityPopup.self.pop.Visible);
        Tap(MapCityItemUI.FindByAction(MapCityItemUI.Action.Temple));
        Assert.False(MapCityPopupButton.bt_go.Active);
        Tap(MapCityItemUI.FindByAction(MapCityItemUI.Action.Blacksmith));
        Assert.True(MapCityPopupButton.bt_go.Active);

        Tap(MapCityPopupButton.bt_go);
        Assert.True(GameWorld.RunUntil(() => Chamber.CurrentChamberID == "Blacksmith"));
        Assert.False(MapCityPopup.self.pop.Visible);
        Assert.Equal("Map", Utils.BackScene());
    }

    static MapCloudsControl MakeClouds()
    {
        Engine.Reset();
        var go = new GameObject("clouds");
        go.SetActive(false);
        var clouds = go.AddComponent<MapCloudsControl>();
        clouds.workingMat = new Material(Shader.Find("clouds"));
        clouds.regions2D = new Texture2D[] { new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2) };
        clouds.regions2D[1].SetPixel(1, 1, Color.white);
        go.SetActive(true);
        return clouds;
    }

    [Fact]
    public void CloudsMoveToTheNextRegionAndIgnoreANewTargetWhileMoving()
    {
        MapCloudsControl clouds = MakeClouds();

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
        GameWorld.Reset();
        AchievementsManager am = AchievementsManager.Instance;
        Assert.True(am.IsUnlocked(AchievementIndex.None));
        Assert.False(am.IsUnlocked(AchievementIndex.UnlockTemple));

        am.MarkAsUnlocked(AchievementIndex.UnlockLottery);
        Assert.False(am.HasAnyNonAnimatedCityScreens);     // the lottery is no room of the city popup

        am.MarkAsUnlocked(AchievementIndex.UnlockTemple);
        PlayerPrefs.Reload();
        Assert.True(am.IsUnlocked(AchievementIndex.UnlockTemple));
        Assert.True(am.HasAnyNonAnimatedCityScreens);

        am.MarkAsAnimated(AchievementIndex.UnlockTemple);
        Assert.False(am.HasAnyNonAnimatedCityScreens);
    }
}

// The start, doing Unity's part: registers the build's scene list and the game's prefabs, loads scene 0 or the scene
// named on the command line, and runs the frame loop for the frames asked.   dotnet run --project Player [scene] [frames]
// A scene is its root objects, each carrying one of the scene's scripts in its plainest form (Engine.AddViewChildren),
// dressed with what its widgets need (GamePrefabs.Dress) and the few parts below; there is no other scene content.
using System;
using System.Collections.Generic;
using System.Linq;
using flowgraph.nodes.cloud;
using flowgraph.nodes.common;
using flowgraph.nodes.data;
using flowgraph.nodes.saga.battle.ui;
using flowgraph.nodes.saga.cloud;
using flowgraph.nodes.saga.data;
using flowgraph.nodes.saga.scene;
using flowgraph.nodes.saga.tutorial;
using UnityEngine;

public static class Program
{
    // build settings: scene name, then its root objects: a script, the scripts that one object carries, an empty object's name,
    // or a name and the scripts of the object so named (a popup's name is its id)
    static readonly object[][] Scenes =
    {
        new object[] { "Init", typeof(SceneInit) },
        new object[] { "scene_intro", typeof(SceneIntro) },
        new object[] { "Login", typeof(LoginScene) },
        new object[] { "Map", "ROOT", typeof(IScene), typeof(MapIScene), typeof(AETopMenu), typeof(AETopMenuStamina), typeof(AETopMenuGems), typeof(AETopMenuLevel),
            typeof(FastMenu), typeof(AEUnitInfo), typeof(SceneBackgroundController), typeof(CameraManager), typeof(UILoadPanel),
            typeof(SplashOverlay), typeof(SceneBattle), typeof(BattleHandlerGenerator), typeof(EventSystemHelper),
            typeof(AETopMenuGold),
            new[] { typeof(AEPopup), typeof(MapCityPopup) }, new object[] { "stamina_refill", typeof(AEPopup), typeof(StaminaRefillPopup) }, new[] { typeof(AEPopup), typeof(UnlockHanlder) },
            // the popups that the map, the chambers and the tutorial show (named by id where the code finds them so)
            new object[] { "level_up", typeof(AEPopup), typeof(PlayerLevelUpPopup) }, new[] { typeof(AEPopup), typeof(PlayerProfilePopup) }, new[] { typeof(AEPopup), typeof(AEPopupSavePlayerName) },
            new object[] { "loot", typeof(AEPopup), typeof(LootPopup) }, new[] { typeof(AEPopup), typeof(AENoFunds) }, new[] { typeof(AEPopup), typeof(SettingsPopUp) },
            new[] { typeof(AEPopup), typeof(RankedPlayerPopup) }, new[] { typeof(AEPopup), typeof(DailyRewardsPopup) }, new[] { typeof(AEPopup), typeof(TutorialPopup) },
            new object[] { "quest_info", typeof(AEPopup), typeof(MapQuestInfoPopUp) }, new object[] { "dungeon_info", typeof(AEPopup), typeof(MapDungeonInfoPopUp) }, new[] { typeof(AEPopup), typeof(PopupCharFullSkin) },
            new object[] { "quest_complete", typeof(AEPopup), typeof(AdventureQuestCompletePopUp) }, new[] { typeof(AEPopup), typeof(AdventureTeleportPopup) }, new object[] { "potion", typeof(AEPopup), typeof(SquadUsePotionPopUp) },
            new object[] { "buy_item", typeof(AEPopup), typeof(ShopBuyItemPopup) }, new[] { typeof(AEPopup), typeof(PurchaseConfirmPopup) }, new[] { typeof(AEPopup), typeof(BlacksmithPopupCraft) },
            new[] { typeof(AEPopup), typeof(BlacksmithPopupNoEssences) }, new[] { typeof(AEPopup), typeof(BlacksmithPopupAddSchematic) }, new[] { typeof(AEPopup), typeof(InventorySellPopUp) },
            new[] { typeof(AEPopup), typeof(InventoryBreakPopUp) }, new[] { typeof(AEPopup), typeof(InventoryUsePopUp) }, new[] { typeof(AEPopup), typeof(VaultDropMultiplePopup) },
            new[] { typeof(AEPopup), typeof(TemplePopupEffectApplied) }, new[] { typeof(AEPopup), typeof(TournamentPopup) },
            // the adventure's plain popups
            new object[] { "alarm_end", typeof(AEPopup) }, new object[] { "alarm_start", typeof(AEPopup) }, new object[] { "trap", typeof(AEPopup) },
            new object[] { "defeat", typeof(AEPopup) }, new object[] { "leave", typeof(AEPopup) }, new object[] { "inv_full", typeof(AEPopup) },
            // the chambers that Chamber switches
            typeof(SceneMap), typeof(SceneAdventures), typeof(SceneSquad), typeof(SceneInventory), typeof(SceneBlacksmith), typeof(SceneShop),
            typeof(SceneMercenaries), typeof(SceneTavern), typeof(SceneTemple), typeof(SceneTraining), typeof(SceneVault), typeof(SceneLottery),
            typeof(SceneTournament) },
        new object[] { "scene_pve", typeof(BattleScene) },
        new object[] { "scene_cutscene", typeof(SceneCutscene) },
    };

    // the parts a root's scripts find beyond their fields
    static readonly Dictionary<Type, Action<GameObject>> Parts = new Dictionary<Type, Action<GameObject>>
    {
        { typeof(AEPopup), go => go.GetComponent<AEPopup>().id = go.name },
        { typeof(LoginScene), go => go.GetComponent<LoginScene>().graph = LoginGraph() },
        // one blank frame for the intro to show
        { typeof(SceneIntro), go => { go.GetComponent<SceneIntro>().frames = new[] { GamePrefabs.Child(go, "frame").AddComponent<CanvasGroup>() }; go.GetComponent<SceneIntro>().timePerFrame = 1f; } },
        { typeof(AETopMenu), go =>
            {
                AETopMenu top = go.GetComponent<AETopMenu>();
                top.bt_back.AddComponent<AETopMenuButton>().action = AETopMenuButton.Action.Back;
                top.bt_player_info.AddComponent<AETopMenuButton>().action = AETopMenuButton.Action.ShowPopupPlayerInfo;
                top.bt_player_stamina.AddComponent<AETopMenuButton>().action = AETopMenuButton.Action.ShowPopupStaminaRefill;
                GamePrefabs.Child(go, "bt_gems").AddComponent<AETopMenuButton>().action = AETopMenuButton.Action.ShowPopupPremiumCurrency;
                // one notification row, copied for the others (the goblin chest's row keeps its timer)
                GameObject item = GamePrefabs.Child(top.notifyHandler.gameObject, "item");
                item.AddComponent<GCBehaviour>();
                top.notifyHandler.items.Add(item.AddComponent<AETopMenuNotifyItemUI>());
                item.GetComponent<AETopMenuNotifyItemUI>().handler = top.notifyHandler;
                Engine.AddViewChildren(item, 0);
            } },
        { typeof(FastMenu), go =>
            {
                GameObject bt = GamePrefabs.Row<FastMenuButton>(go.GetComponent<FastMenu>().scrollView).gameObject;
                GamePrefabs.Child(bt, "icon").AddComponent<tk2dSprite>();
                GamePrefabs.Child(bt, "txt").AddComponent<TMPro.TextMeshPro>();
            } },
        // the floor's tile sample (copied for each tile, with its sprites): its cover points back at it and cracks open
        // with a particle effect (a prefab); the squad's four places
        { typeof(SceneAdventures), go =>
            {
                SceneAdventures adv = go.GetComponent<SceneAdventures>();
                QuestEncounterUI tile = adv.encounterSample;
                UnityEngine.Object.DestroyImmediate(tile.bt_cover.encUI.gameObject);
                tile.bt_cover.encUI = tile;
                tile.gameObject.SetActive(false);
                foreach (GameObject sprite in new[] { tile.gameObject, tile.bt_cover.gameObject, tile.bt_cover.icon_blocked })
                    sprite.AddComponent<tk2dSprite>();
                tile.bt_cover.crack_samples = new[] { Engine.AddPrefab("crack") };
                GamePrefabs.Child(tile.bt_cover.crack_samples[0], "ps").AddComponent<ParticleSystem>();
                adv.squadUnits = new AdventureSquadUnit[4];
                for (int i = 0; i < 4; i++)
                {
                    adv.squadUnits[i] = GamePrefabs.Child(adv.squad, "unit" + i).AddComponent<AdventureSquadUnit>();
                    Engine.AddViewChildren(adv.squadUnits[i].gameObject, 0);
                }
            } },
        // the rows and buttons the popups' scripts read
        { typeof(StaminaRefillPopup), go =>
            {
                foreach (StaminaRefillPopupButton.Action a in Enum.GetValues(typeof(StaminaRefillPopupButton.Action)))
                {
                    StaminaRefillPopupButton bt = GamePrefabs.Child(go, "bt_" + a).AddComponent<StaminaRefillPopupButton>();
                    bt.action = a;
                    Engine.AddViewChildren(bt.gameObject, 0);
                }
            } },
        { typeof(MapQuestInfoPopUp), go =>
            {
                MapQuestInfoPopUp info = go.GetComponent<MapQuestInfoPopUp>();
                info.bt_temple.action = MapButton.Action.MapQuestTemple;
                info.bt_shop.action = MapButton.Action.MapQuestPotions;
                GamePrefabs.Child(go, "bt_go").AddComponent<MapButton>().action = MapButton.Action.GoQuest;
            } },
        { typeof(LootPopup), go => GamePrefabs.Row<LootPopupItemUI>(go.GetComponent<LootPopup>().scroll) },
        // a row of ten levels
        { typeof(PlayerLevelUpPopup), go =>
            {
                PlayerLevelUpPopup levelUp = go.GetComponent<PlayerLevelUpPopup>();
                levelUp.bt_claim.action = PlayerLevelUpPopupButton.Action.Claim;
                for (int i = 0; i < 10; i++)
                {
                    PlayerLevelUpPopupItemUI item = GamePrefabs.Child(levelUp.scrollView.scrollViewItemSample, "lvl" + i).AddComponent<PlayerLevelUpPopupItemUI>();
                    item.mat_icon = new Material((Shader)null);
                    Engine.AddViewChildren(item.gameObject, 0);
                }
            } },
        { typeof(PlayerProfilePopup), go =>
            {
                PlayerProfilePopup profile = go.GetComponent<PlayerProfilePopup>();
                profile.bt_login.action = PlayerProfilePopupButton.Action.LogInOut;
                profile.bt_lvl_rewards.action = PlayerProfilePopupButton.Action.ShowLevelUpRewardsPopup;
                GamePrefabs.Child(go, "bt_name").AddComponent<PlayerProfilePopupButton>().action = PlayerProfilePopupButton.Action.ChangeNamePop;
            } },
        { typeof(RankedPlayerPopup), go =>
            {
                RankedPlayerPopup ranking = go.GetComponent<RankedPlayerPopup>();
                foreach (RankedPlayerPopupItemUI item in new[] { GamePrefabs.Row<RankedPlayerPopupItemUI>(ranking.scrollView), ranking.currentPlayer })
                {
                    item.bg_name.gameObject.AddComponent<MeshFilter>();
                    item.bg_name.gameObject.AddComponent<MeshRenderer>();
                }
            } },
        { typeof(AdventureQuestCompletePopUp), go => GamePrefabs.Row<AdventureQuestCompleteUIItem>(go.GetComponent<AdventureQuestCompletePopUp>().scrollView) },
        { typeof(SceneShop), go => GamePrefabs.Child(go, "panel/Gems/gems_icon").AddComponent<tk2dSprite>().transform.parent.parent.SetAsFirstSibling() },
        // the cutscene's text tells the scene itself when it is skipped; a tap on the screen skips to the next line
        { typeof(SceneCutscene), go =>
            {
                SceneCutscene scene = go.GetComponent<SceneCutscene>();
                UnityEngine.Object.DestroyImmediate(scene.cutsceneText.cutscene.gameObject);
                scene.cutsceneText.cutscene = scene;
                GamePrefabs.Child(go, "tap").AddComponent<UnityEngine.UI.Button>().onClick.AddListener(scene.cutsceneText.skipToNextLine);
            } },
        // the battle root, a prefab: its own handler first, then what wakes from it (BattleScene finds the handler and controller)
        { typeof(SceneBattle), go =>
            {
                GameObject battle = Engine.AddPrefab("battleRoot", typeof(Camera), typeof(BattleHandler), typeof(BattleController), typeof(BattleScene));
                battle.AddComponent<BattleConditionsController>();
                battle.tag = "MainCamera";     // Input2D casts its touches from it
                BattlePrefabHelper helper = battle.AddComponent<BattlePrefabHelper>();
                helper.battleCamera = battle.GetComponent<Camera>();
                helper.battleIScene = battle.GetComponent<BattleScene>();
                helper.battleIScene.graph = BattleGraph();
                // the controller's scene is the root's own; its pack selector is the child it finds by name
                BattleController controller = battle.GetComponent<BattleController>();
                UnityEngine.Object.DestroyImmediate(controller.battleScene.gameObject);
                controller.battleScene = helper.battleIScene;
                controller.packSelector.name = "pack";
                // the places of the squad's units, the enemy's units and the monsters, side by side in a row
                Func<string, float, int, GameObject[]> places = (name, y, count) => Enumerable.Range(0, count).Select(i =>
                    {
                        GameObject place = GamePrefabs.Child(battle, name + i);
                        place.transform.localPosition = new Vector3(3f * i - 6f, y, 0f);
                        return place;
                    }).ToArray();
                controller.friendlyUnitsSlots = places("unit", -3f, 4);
                controller.hostileUnitsSlots = places("enemy", 3f, 4);
                controller.hostileMonstersSlots = places("monster", 3f, 5);
                // the slot samples that the controller copies to the places: a unit's (its selection image animated), a
                // monster's (its bars and balloon placed, its charge group ordered), each with its effect icon sample
                controller.slotPrefab.AddComponent<RectTransform>();
                controller.slotPrefab.AddComponent<BattleSlotUnit>();
                controller.slotMonster.AddComponent<BattleSlotMonster>();
                foreach (GameObject sample in new[] { controller.slotPrefab, controller.slotMonster })
                {
                    sample.SetActive(false);
                    Engine.AddViewChildren(sample, 0);
                }
                SlotHelper view = controller.slotPrefab.GetComponent<BattleSlotUnit>().helper;
                BattleSlotMonster monster = controller.slotMonster.GetComponent<BattleSlotMonster>();
                MonsterSlotHelper bars = monster.helper;
                UnityEngine.Object.DestroyImmediate(monster.monsterSkin);     // its skin and sounds come with the monster
                UnityEngine.Object.DestroyImmediate(monster.sounds.gameObject);
                view.imageSelection.gameObject.AddComponent<BattleSlotSelector>().image = view.imageSelection;
                view.skillHelper.gameObject.AddComponent<RectTransform>();     // a tap on the slot tests whether it hit the skill
                bars.monsterBar.AddComponent<RectTransform>();
                bars.baloon.gameObject.AddComponent<RectTransform>();
                bars.groupIsCharged.AddComponent<RendererOptionsAll>();
                foreach (EffectsHelper effects in new[] { view.effectsHelper, bars.effectsHelper })
                {
                    EffectHelper icon = effects.prefab.AddComponent<EffectHelper>();
                    effects.prefab.SetActive(false);
                    Engine.AddViewChildren(effects.prefab, 0);
                    icon.spriteWithMask.gameObject.AddComponent<UnityEngine.UI.Image>();
                }
                // the victory and the defeat (shown by the battle's graph), each closed by its button (in Unity its clip's event)
                BattlePanel panel = controller.battlePanel;
                foreach (VictoryAnimation end in new[] { panel.animationVictory, panel.animationDefeat })
                {
                    end.gameObject.SetActive(false);
                    GamePrefabs.Child(end.gameObject, "bt_close").AddComponent<UnityEngine.UI.Button>();
                }
                // the victory panel (shown by its id once the won battle is reported), with a row for each unit's levels,
                // whose Next leaves the won battle
                battle.AddComponent<PanelManager>();
                GameObject victory = GamePrefabs.Child(battle, "victory");
                victory.AddComponent<CanvasGroup>();
                UIPanelVictory victoryPanel = victory.AddComponent<UIPanelVictory>();
                victoryPanel.popUpId = "popUpVictory";
                Engine.AddViewChildren(victory, 0);
                victoryPanel.buttonNext.gameObject.AddComponent<PanelButton>();
                victoryPanel.spawnerUnits.prefab.SetActive(false);
                Engine.AddViewChildren(victoryPanel.spawnerUnits.prefab.AddComponent<UIPanelVictoryUnit>().gameObject, 0);
                GamePrefabs.Dress(battle);
                go.GetComponent<SceneBattle>().battleRootSample = battle;
            } },
    };

    // The Login scene's graph: once the internet is there, the cloud is set up with the game's App42 keys and the saved
    // user is looked up; an old user's ids are kept, then the map (or the tutorial's scene, R.ExitLoginScene) comes next.
    static Graph LoginGraph()
    {
        Graph graph = ScriptableObject.CreateInstance<Graph>();
        var start = graph.addNode<Start>();
        var internet = graph.addNode<WaitForInternet>();
        var cloud = graph.addNode<App42Cloud>();
        var apiKey = graph.addNode<StringMy>("apiKey");
        apiKey.value = "saga-app42-api-key";
        var secretKey = graph.addNode<StringMy>("secretKey");
        secretKey.value = "saga-app42-secret-key";
        var user = graph.addNode<GetUserEx>();
        var getUser = graph.addNode<GetUser>();
        var setUser = graph.addNode<SetUserId>();
        var password = graph.addNode<GetSavedPassword>();
        var setPlayer = graph.addNode<SetPlayerId>();
        var next = graph.addNode<ChangeSceneExTutorial>();
        next.sceneId = ESceneIDs.Map;
        start.Link(internet, "Sync", "Sync");
        internet.Link(cloud, "OnHaveInternet", "Sync");
        apiKey.Link(cloud, "Value", "apiKey");
        secretKey.Link(cloud, "Value", "secretKey");
        cloud.Link(user, "OnSuccess", "Sync");
        user.Link(getUser, "OnOldUser", "Sync");
        getUser.Link(setUser, "Sync", "Sync");
        getUser.Link(setUser, "userId", "userId");
        setUser.Link(password, "Sync", "Sync");
        password.Link(setPlayer, "OnSuccess", "Sync");
        password.Link(setPlayer, "playerId", "playerId");
        setPlayer.Link(next, "Sync", "Sync");
        user.Link(next, "OnNewUser", "Sync");
        return graph;
    }

    // The battle's graph: the end of a won battle shows the victory, whose close reports the battle (the victory panel
    // follows); the end of a lost one shows the defeat, whose OK leaves the quest and the battle; the menu button pauses.
    // The battle info handed to it is a data node; BattleScene sets the fight up from it (no node does).
    static Graph BattleGraph()
    {
        Graph graph = ScriptableObject.CreateInstance<Graph>();
        graph.addNode<Data>("battleInfo");
        var won = graph.addNode<Start>("OnWon");
        var lost = graph.addNode<Start>("OnLost");
        var pause = graph.addNode<Start>("OnPause");
        foreach (Start start in new[] { won, lost, pause })
            start.SyncName = start.title;     // synced by their title (BattleScene), not started with the graph
        var victory = graph.addNode<ShowBattleWon>();
        var defeat = graph.addNode<ShowBattleLost>();
        var leave = graph.addNode<RequestLeaveQuest>();
        var exit = graph.addNode<ChangeSceneEx>();
        exit.sceneId = ESceneIDs.Map;
        won.Link(victory, "Sync", "Sync");
        victory.Link(graph.addNode<RequestBattleWonWithData>(), "OnClose", "Sync");
        lost.Link(defeat, "Sync", "Sync");
        defeat.Link(leave, "OnOk", "Sync");
        leave.Link(exit, "OnFinished", "Sync");
        pause.Link(graph.addNode<ShowBattlePause>(), "Sync", "Sync");
        return graph;
    }

    // A graph's node of the given class with the anchors its attributes declare (an anchor's id is its title), as the
    // flowgraph editor makes it.
    public static T addNode<T>(this Graph graph, string title = null) where T : Node
    {
        T node = ScriptableObject.CreateInstance<T>();
        var attribute = (FlowgraphNodeAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(FlowgraphNodeAttribute));
        node.title = title ?? (attribute != null ? attribute.Title : typeof(T).Name);
        node.graph = graph;
        node.init();
        foreach (FlowgraphInput f in node.getInputAttributes())
            if (node.getInputByTitle(f.Title) == null)
                node.addInput(f.Title, f.Title);
        foreach (FlowgraphOutput f in node.getOutputAttributes())
            if (node.getOutputByTitle(f.Title) == null)
                node.addOutput(f.Title, f.Title);
        node.sortInputs();
        node.sortOutputs();
        graph.nodes.Add(node);
        return node;
    }

    // Registers the build's scene list (Engine.AddScene).
    public static void AddScenes()
    {
        foreach (object[] scene in Scenes)
            AddScene((string)scene[0]);
    }

    // Registers the scene of the build settings named `name`.
    public static void AddScene(string name)
    {
        object[] scene = Array.Find(Scenes, entry => (string)entry[0] == name);
        Engine.AddScene(name, () =>
        {
            for (int s = 1; s < scene.Length; s++)
            {
                // its fields are set before it wakes, as a scene's are when Unity loads it
                object[] spec = scene[s] as object[] ?? new[] { scene[s] };
                Type[] scripts = spec.OfType<Type>().ToArray();
                var root = new GameObject(spec.OfType<string>().FirstOrDefault() ?? scripts[scripts.Length - 1].Name);
                root.SetActive(false);
                foreach (Type script in scripts)
                    root.AddComponent(script);
                Engine.AddViewChildren(root, 0);
                foreach (Type script in scripts)
                    if (Parts.ContainsKey(script))
                        Parts[script](root);
                GamePrefabs.Dress(root);
                root.SetActive(true);
            }
        });
    }

    static int Main(string[] args)
    {
        GamePrefabs.Register();
        AddScenes();
        int index = args.Length > 0 ? Array.FindIndex(Scenes, scene => args[0] == (string)scene[0]) : 0;
        if (index < 0)
        {
            Console.Error.WriteLine("no scene '" + args[0] + "' in the build settings");
            return 1;
        }
        int frames = args.Length > 1 ? int.Parse(args[1]) : 300;
        Engine.LoadScene(index);
        Engine.Run(frames);
        Console.WriteLine("ran " + frames + " frames; active scene '" + Engine.ActiveSceneName + "'");
        return 0;
    }
}

/*
 * Drives the game's scene flow through the test engine. GameWorld.Reset and either
 * Program.AddScenes or AddScene register scenes, Engine.LoadScene or a SceneManager change starts
 * one, and Engine.Run, Engine.Step and GameWorld.RunUntil advance frames until the asserted state
 * appears. A change that goes through the loading panel waits for the panel's fade-in event, which
 * the tests fire by hand with PanelFadedIn, so tests check both that nothing moves before that
 * call and that the change completes after it. The tutorial and the first battle are sent through
 * the cutscene scene, whose data SceneManager.sharedManager.userData carries. Preference tests run
 * inside WithOwnDevice, so PlayerPrefs uses a fresh folder for each test.
 */
using System;
using System.IO;
using flowgraph.nodes.common;
using flowgraph.nodes.saga.scene;
using SimpleJSON;
using UnityEngine;
using Xunit;

// Scenes and the boot chain: boot, scene changes through the loading panel, cutscenes, texts, preferences,
// resources. The scenes are the Player's (Program.AddScenes), the login graph among them.
public class SceneTests
{
    // A scene: its root carries the scene's script, whose fields `content` sets before it wakes (as a
    // scene's serialized content is there before Awake); the rest in its plainest form.
    static void AddScene<T>(string name, Action<T> content = null) where T : MonoBehaviour
    {
        Engine.AddScene(name, () =>
        {
            var root = new GameObject(name);
            // Unity defers Awake of a component added to an inactive object until the object is
            // activated. That is what gives `content` and Engine.AddViewChildren their turn before
            // the script wakes; an active root would wake the script with default fields.
            root.SetActive(false);
            T script = root.AddComponent<T>();
            if (content != null)
                content(script);
            Engine.AddViewChildren(root, 0);
            root.SetActive(true);
        });
    }

    // A tap on the cutscene scene's screen
    static void TapCutscene(SceneCutscene scene)
    {
        // The click goes straight to the Button with null event data, so no pointer position or
        // raycast is involved. Transform.Find looks only at direct children and returns null when
        // none is named "tap", and then this line throws.
        scene.transform.Find("tap").GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);
    }

    // The cutscene scene, once it has loaded its cutscene
    static SceneCutscene CutsceneShown()
    {
        var scene = IScene.CurrentScene as SceneCutscene;
        // Returns null while another scene is current, and also while the cutscene scene is
        // current but its cutscene object has no CutsceneHelper yet, so GameWorld.RunUntil can
        // poll it until the cutscene is really up.
        return scene != null && scene.cutscene.GetComponent<CutsceneHelper>() != null ? scene : null;
    }

    // The loading panel's fade-in clip ends: its animation event
    static void PanelFadedIn()
    {
        // Called in place of the animation event. Until it is called, a change that waits for the
        // fade stays on the old scene, which tests check with Engine.Run(5) beforehand.
        UILoadPanel.Current.OnFadeEnd();
    }

    [Fact]
    public void BootGoesFromSceneZeroThroughTheIntroFramesAndTheLoginGraphToTheNewPlayersFirstCutsceneOnTheMap()
    {
        GameWorld.Reset();
        Program.AddScenes();
        Engine.LoadScene(0);

        // Within 200 steps the intro must have raised the loading panel while its first frame is
        // still at alpha 0 to 0.01.
        Assert.True(GameWorld.RunUntil(() => UILoadPanel.IsVisible, 200));
        var intro = (SceneIntro)IScene.CurrentScene;
        Assert.InRange(intro.frames[0].alpha, 0f, 0.01f);
        // Five more frames without the fade-in event must leave the intro active, so the move to
        // Login waits on PanelFadedIn.
        Engine.Run(5);
        Assert.Equal("scene_intro", Engine.ActiveSceneName);

        PanelFadedIn();
        Assert.True(GameWorld.RunUntil(() => Engine.ActiveSceneName == "Login", 20));
        Assert.IsType<LoginScene>(IScene.CurrentScene);
        CutSceneHandler handler = null;
        // The handler is searched for on each step and kept through the assignment inside the
        // condition. The wait ends once the map's handler exists and has switched its first
        // cutscene on.
        Assert.True(GameWorld.RunUntil(() => (handler = UnityEngine.Object.FindObjectOfType<CutSceneHandler>()) != null && handler.cutscenes[0].activeSelf));
        Assert.Equal("Map", Engine.ActiveSceneName);
        // An empty playerId marks this run as a new player, since no ids were put in PlayerPrefs
        // before boot.
        Assert.Equal("", PlayerInfo.sharedInstance.playerId);
    }

    // A saved player: the login graph waits for the internet, keeps his ids, and the map asks the server for his state.
    [Fact]
    public void TheLoginGraphWaitsForTheInternetThenTakesASavedPlayerToTheMapWhoseRequestsCarryHisId()
    {
        GameWorld.Reset();
        // The ids are written before Program.AddScenes and the load, so the login graph finds a
        // saved player when it starts.
        PlayerPrefs.SetString("player_info_user_id", "u42");
        PlayerPrefs.SetString("player_info_user_name", "Wanderer");
        PlayerPrefs.SetString("player_info_user_pass", "secret");
        PlayerPrefs.SetString("player_info_player_id", "p42");
        Program.AddScenes();
        // GameServer.Calls may already hold calls from earlier tests. Its count here is the index
        // of the first call this test causes, which is read at the end.
        int calls = SagaServer.GameServer.Calls.Count;
        // With no reachability the login graph must stop in its WaitForInternet node: 60 frames
        // later it is still in Login with that node running.
        Application.internetReachability = NetworkReachability.NotReachable;
        try
        {
            Engine.LoadScene(2);
            Engine.Run(60);
            Assert.Equal("Login", Engine.ActiveSceneName);
            Assert.True(((FlowgraphScene)IScene.CurrentScene).graph.nodes.Find(n => n.title == "WaitForInternet").isRunning);
        }
        finally
        {
            // Restored in finally so that a failed assert does not leave later tests without
            // internet; after this the graph is expected to go on.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
        Assert.True(GameWorld.RunUntil(() => SagaServer.GameServer.Calls.Count > calls));
        Assert.Equal("Map", Engine.ActiveSceneName);
        // The first call after reachability returns must carry the saved player id in its pid
        // field.
        Assert.Equal("p42", SagaServer.GameServer.Calls[calls].Value["pid"].Value);
    }

    [Fact]
    public void TheCutsceneNodeChangesSceneThroughTheLoadingPanelAndTheCutsceneSceneGetsItsData()
    {
        GameWorld.Reset();
        // A graph built in code: Start's Sync output is linked to the Cutscene node's Sync input,
        // and startGraph("Sync") fires it.
        Graph graph = ScriptableObject.CreateInstance<Graph>();
        var cutscene = graph.addNode<Cutscene>();
        cutscene.cutsceneName = "cutscene2/cutscene2";
        cutscene.nextSceneId = ESceneIDs.Map;
        graph.addNode<Start>().Link(cutscene, "Sync", "Sync");
        Program.AddScenes();
        GameWorld.Scene();
        graph.startGraph("Sync");

        Assert.True(GameWorld.RunUntil(() => UILoadPanel.IsVisible, 20));
        Engine.Run(5);
        // Before the fade-in event the cutscene must not be shown, even after the panel has been
        // up for five frames.
        Assert.Null(CutsceneShown());

        PanelFadedIn();
        Assert.True(GameWorld.RunUntil(() => CutsceneShown() != null, 20));
        SceneCutscene scene = CutsceneShown();
        Assert.Equal("scene_cutscene", Engine.ActiveSceneName);
        Assert.False(UILoadPanel.IsVisible);
        // The cutscene scene's data keeps the next scene, taken from the node's nextSceneId.
        Assert.Equal("Map", ((SceneCutscene.SceneCutsceneData)SceneManager.sharedManager.userData).nextSceneName);
        // Unity names an instantiated copy with a "(Clone)" suffix, so this checks that the prefab
        // named by cutsceneName was instantiated.
        Assert.Equal("cutscene2(Clone)", scene.cutscene.name);
        // Compared with the table lookup for txt_cutscene_02 rather than a fixed string.
        Assert.Equal(LocalLang.findTextWithStringId("txt_cutscene_02"), scene.cutsceneText.text.text);
    }

    [Fact]
    public void TheFirstBattleGoesThroughItsCutsceneWhichEndsInTheBattleWithItsData()
    {
        GameWorld.Reset();
        Program.AddScenes();
        GameWorld.Scene();
        var battle = new BattleInfo { SubQuestId = "tutor_encounter_01" };
        SceneManager.sharedManager.changeSceneAsyncEx(SceneIDs.PVE, battle);
        PanelFadedIn();
        Assert.True(GameWorld.RunUntil(() => CutsceneShown() != null, 20));
        SceneCutscene scene = CutsceneShown();
        // The cutscene's text line must be shown once the scene is up.
        Assert.Equal("The dead walk again in the north, and the old kingdom calls on its last heroes.", scene.cutsceneText.text.text);

        TapCutscene(scene);     // the last line goes
        // After this tap the text is empty and the panel stays down, so the cutscene is still
        // running.
        Assert.Equal("", scene.cutsceneText.text.text);
        Assert.False(UILoadPanel.IsVisible);
        TapCutscene(scene);     // then the cutscene ends
        // The second tap ends the cutscene and raises the panel for the battle, with its
        // continuous progress bar and without the overlay.
        Assert.True(UILoadPanel.IsVisible);
        Assert.True(UILoadPanel.Current.progressBarContinuous.activeSelf);
        Assert.False(UILoadPanel.Current.overlay.gameObject.activeSelf);

        PanelFadedIn();
        Assert.True(GameWorld.RunUntil(() => Engine.ActiveSceneName == "scene_pve", 20));
        // Assert.Same checks that the battle gets the very BattleInfo object passed at the start,
        // carried through the cutscene's data.
        Assert.Same(battle, SceneManager.sharedManager.userData);
    }

    [Fact]
    public void ATextIsFoundByItsIdAndAnIdTheTableLacksGivesTheFallback()
    {
        Assert.Equal("Log in", LocalLang.findTextWithStringId("lb_login"));
        // An unknown id gives "Wrong string id" unless a fallback is passed, as on the next line.
        Assert.Equal("Wrong string id", LocalLang.findTextWithStringId("lb_no_such_text"));
        Assert.Equal("-", LocalLang.findTextWithStringId("lb_no_such_text", "-"));
        // The Ex form takes ids separated by ';', looks each one up, and joins the texts with the
        // separator given.
        Assert.Equal("Log in / Log out", LocalLang.findTextWithStringIdEx("lb_login;lb_logout", " / "));
    }

    [Fact]
    public void ASpriteManagerIsLoadedOnceByItsTypeAndGivesItsSpritesOrItsErrorSprite()
    {
        GameWorld.Reset();
        // The prefab is registered under the path the Equippment property loads from, and its
        // sprite list is filled before the first access.
        var prefab = Engine.AddPrefab("sprite_managers/equippment", typeof(SpriteManager)).GetComponent<SpriteManager>();
        var sword = new Sprite { name = "sword" };
        prefab.sprites.Add(sword);
        prefab.errorSprite = new Sprite { name = "error" };

        SpriteManager equipment = SpriteManager.Equippment;
        // A known name gives its sprite; an unknown one such as "axe" gives the errorSprite.
        Assert.Same(sword, equipment.findSpriteByName("sword"));
        Assert.Same(prefab.errorSprite, equipment.findSpriteByName("axe"));
        // A second access returns the same instance, so the prefab is loaded once, and that
        // instance hangs under SpriteManager.Root.
        Assert.Same(equipment, SpriteManager.Equippment);
        Assert.Same(SpriteManager.Root.transform, equipment.transform.parent);
    }

    [Fact]
    public void TheLoadTypeOfASceneSaysWhenItsPanelGoes()
    {
        GameWorld.Reset();
        // A keeps the panel from its start until it is ready. B lets the panel stay over it after
        // it starts, until setReady is called.
        AddScene<IScene>("A", s => { s.loadType = SceneLoadType.ShowOnInitAndExit; s.loadShowEnd = SceneLoadShowType.Lore; });
        AddScene<IScene>("B", s => s.loadType = SceneLoadType.DontAutoHideOnInit);
        Engine.LoadScene(0);

        Assert.True(UILoadPanel.IsVisible);   // shown as A starts, with a hint
        // With Lore as A's show type, the panel's description must be one of the texts whose keys
        // start with "txt_tip_".
        Assert.Contains(UILoadPanel.Current.itemInfo.textDescription.text, LanguageAsset.Instance.findMatchingKeysValues("txt_tip_"));
        Engine.Run(3);
        Assert.True(UILoadPanel.IsVisible);   // until A is ready

        SceneManager.sharedManager.changeSceneAsync("B");   // the panel is up already: no fade to wait for
        Assert.True(GameWorld.RunUntil(() => Engine.ActiveSceneName == "B", 3));
        Engine.Run(3);
        Assert.True(UILoadPanel.IsVisible);   // the panel stays over B
        // setReady hides the panel within the same call, with no Engine.Run in between.
        IScene.CurrentScene.setReady();
        Assert.False(UILoadPanel.IsVisible);
    }

    [Fact]
    public void TheShowTypeSetsUpThePanelAndAnImmediateOneDoesNotWaitForTheFade()
    {
        GameWorld.Reset();
        // The flags combine with |. Read straight after the change call, ShowImmediate sets the
        // animator's "immediate" bool, Transparent hides the overlay, and Logo shows the logo in
        // place of the version.
        AddScene<IScene>("A", s => s.loadShowEnd = SceneLoadShowType.ShowImmediate | SceneLoadShowType.Transparent | SceneLoadShowType.Logo);
        AddScene<IScene>("B");
        Engine.LoadScene(0);

        SceneManager.sharedManager.changeSceneAsync("B");
        UILoadPanel panel = UILoadPanel.Current;
        Assert.True(panel.animator.GetBool("immediate"));
        Assert.False(panel.overlay.gameObject.activeSelf);
        Assert.True(panel.logo.activeSelf);
        Assert.False(panel.version.activeSelf);
        // An immediate show needs no PanelFadedIn: within five frames B is active and the panel is
        // gone.
        Assert.True(GameWorld.RunUntil(() => Engine.ActiveSceneName == "B" && !UILoadPanel.IsVisible, 5));

        // a show type given for one change only; B's own waits for the fade
        SceneManager.sharedManager.changeSceneAsyncEx("A", null, SceneLoadShowType.Version);
        // The one-off Version flag replaces the earlier set: the overlay is back on, the logo off
        // and the version on.
        Assert.True(panel.overlay.gameObject.activeSelf);
        Assert.False(panel.logo.activeSelf);
        Assert.True(panel.version.activeSelf);
        // Without ShowImmediate the change waits for the fade, so B is still active five frames
        // on.
        Engine.Run(5);
        Assert.Equal("B", Engine.ActiveSceneName);
        PanelFadedIn();
        Assert.True(GameWorld.RunUntil(() => Engine.ActiveSceneName == "A", 3));
        // The one-off override is back to Undefined once it has been used.
        Assert.Equal(SceneLoadShowType.Undefined, IScene.overrideShowType);
    }

    [Fact]
    public void TheTutorialSendsTheMapAndTheFirstBattleThroughTheirCutscenes()
    {
        GameWorld.Reset();
        Program.AddScenes();
        IScene scene = GameWorld.Scene();
        SceneManager manager = SceneManager.sharedManager;
        // Reads the data of a detour. The cast throws when userData is not cutscene data, so it is
        // called only right after a change that should detour.
        Func<SceneCutscene.SceneCutsceneData> detour = () => (SceneCutscene.SceneCutsceneData)manager.userData;

        // From State_05_00, a change to Map goes to the cutscene scene instead. It carries
        // cutscene2, the real target with its data, and useEx true, and the step moves to
        // State_05_01.
        TutorialManager.Instance.SkipToStep(TutorialStep.State_05_00);
        manager.changeSceneAsyncEx("Map", "map");
        Assert.Equal(SceneIDs.Cutscene, scene.sceneNameForAsyncLoad);
        Assert.Equal(("cutscene2/cutscene2", "Map", "map", true), (detour().cutsceneName, detour().nextSceneName, detour().nextSceneData, detour().useEx));
        Assert.Equal(TutorialStep.State_05_01, TutorialManager.Instance.CurrentStep);

        // From State_05_01 the same change plays cutscene3 and moves the step to State_06_00.
        manager.changeSceneAsyncEx("Map", "map");
        Assert.Equal("cutscene3/cutscene3", detour().cutsceneName);
        Assert.Equal(TutorialStep.State_06_00, TutorialManager.Instance.CurrentStep);

        // At State_06_00 the change reaches Map directly with its own data.
        manager.changeSceneAsyncEx("Map", "map");
        Assert.Equal(("Map", "map"), (scene.sceneNameForAsyncLoad, manager.userData));

        var battle = new BattleInfo { SubQuestId = "tutor_encounter_01" };
        // The first battle's sub-quest gets cutscene1, with useEx false for the changeSceneAsyncEx
        // call it came from.
        manager.changeSceneAsyncEx(SceneIDs.PVE, battle);
        Assert.Equal(("cutscene1/cutscene1", SceneIDs.PVE, (object)battle, false), (detour().cutsceneName, detour().nextSceneName, detour().nextSceneData, detour().useEx));

        battle = new BattleInfo { SubQuestId = "t01_encounter_02" };
        // Another sub-quest, here t01_encounter_02, goes to the battle directly.
        manager.changeSceneAsyncEx(SceneIDs.PVE, battle);
        Assert.Equal((SceneIDs.PVE, (object)battle), (scene.sceneNameForAsyncLoad, manager.userData));
    }

    [Fact]
    public void PoppedScenesComeBackInReverseOrderWithTheirOwnData()
    {
        GameWorld.Reset();
        AddScene<IScene>("A");
        AddScene<IScene>("B");
        AddScene<IScene>("C");
        SceneManager manager = SceneManager.sharedManager;
        // resetStack empties the stack, so pushes left by earlier tests do not change what the
        // pops return.
        manager.resetStack();
        // Each check steps one frame first, so the change requested just before has taken effect.
        Func<(string, object)> now = () => { Engine.Step(); return (Engine.ActiveSceneName, manager.userData); };

        manager.changeScene("A", "a");
        now();
        manager.pushScene("B", "b");
        Assert.Equal(("B", "b"), now());
        manager.pushScene("C", "c");
        Assert.Equal(("C", "c"), now());
        manager.popScene();
        Assert.Equal(("B", "b"), now());
        manager.popScene();
        Assert.Equal(("A", "a"), now());
        // Popping with only A left keeps A and its data.
        manager.popScene();
        Assert.Equal(("A", "a"), now());
    }

    // PlayerPrefs kept in a folder of the test's own, as a device of its own
    static void WithOwnDevice(Action test)
    {
        string before = Environment.GetEnvironmentVariable("SAGA_DATA_PATH");
        // The "N" format gives a GUID as 32 hex digits without hyphens. Each call therefore gets a
        // folder no other run has written to.
        string dir = Path.Combine(Path.GetTempPath(), "saga-scene-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("SAGA_DATA_PATH", dir);
        // Reload makes PlayerPrefs read from the folder SAGA_DATA_PATH now names.
        PlayerPrefs.Reload();
        try
        {
            test();
        }
        finally
        {
            // Restoring `before` works even when the variable was unset, because setting an
            // environment variable to null removes it. PlayerPrefs is then reloaded from the old
            // place before the folder is deleted with its contents.
            Environment.SetEnvironmentVariable("SAGA_DATA_PATH", before);
            PlayerPrefs.Reload();
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void APreferenceIsKeptAcrossARestartOfTheGame()
    {
        WithOwnDevice(() =>
        {
            UserPrefs.SetIntWithKey(UserPrefsKey.key_tutorial_step, 601);
            UserPrefs.SetBoolWithKey(UserPrefsKey.key_music, true);

            // The reload in the middle stands for a restart: the values read after it come back
            // through PlayerPrefs.Reload.
            PlayerPrefs.Reload();

            Assert.Equal(601, UserPrefs.GetIntByKey(UserPrefsKey.key_tutorial_step));
            Assert.True(UserPrefs.GetBoolWithKey(UserPrefsKey.key_music));
            // A key that was never set is absent and reads as false.
            Assert.False(UserPrefs.HasKey(UserPrefsKey.key_sfx));
            Assert.False(UserPrefs.GetBoolWithKey(UserPrefsKey.key_sfx));
        });
    }

    [Fact]
    public void ThePreferencesGoToTheServerAsTextAndAreForgottenAtLogout()
    {
        WithOwnDevice(() =>
        {
            UserPrefs.SetStringWithKey(UserPrefsKey.key_started_quest_id, "t01_tutor_01");
            UserPrefs.SetLongWithKey(UserPrefsKey.key_dungeon_timer_start_time, 1500000000123L);

            // Serialize yields JSON with string values: the long comes back as the text
            // "1500000000123". Only the two keys set on this fresh device are present.
            JSONNode sent = JSON.Parse(UserPrefs.Serialize());
            Assert.Equal("t01_tutor_01", sent["key_started_quest_id"].Value);
            Assert.Equal("1500000000123", sent["key_dungeon_timer_start_time"].Value);
            Assert.Equal(2, sent.Count);

            // rewind(true) followed by a reload stands for logout and a restart. Afterwards the
            // keys are absent and read as empty and 0.
            UserPrefs.rewind(true);
            PlayerPrefs.Reload();

            Assert.False(UserPrefs.HasKey(UserPrefsKey.key_started_quest_id));
            Assert.Equal(string.Empty, UserPrefs.GetStringByKey(UserPrefsKey.key_started_quest_id));
            Assert.Equal(0L, UserPrefs.GetLongByKey(UserPrefsKey.key_dungeon_timer_start_time));
        });
    }
}

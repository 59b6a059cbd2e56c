using System;
using System.IO;
using System.Linq;
using AE;
using SagaServer;
using SimpleJSON;
using TMPro;
using UnityEngine;
using Xunit;

// Issue 11: the top menu, the fast menu, settings, stamina, level-up rewards, profile, ranking, tournament, tutorial,
// sound and analytics, through the game's own screens in their plainest views.
public class MenuTests
{
    // a script in its plainest view, not yet awake: a popup's backdrop takes clicks and what it shows is in its content,
    // a scroll view shows up to ten rows
    static T Inactive<T>(string name, params Type[] more) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        T script = go.AddComponent<T>();
        foreach (Type t in more)
            go.AddComponent(t);
        Engine.AddViewChildren(go, 0);
        GamePrefabs.Dress(go);
        return script;
    }

    static T View<T>(string name, params Type[] more) where T : Component
    {
        T script = Inactive<T>(name, more);
        script.gameObject.SetActive(true);
        return script;
    }

    static void Child(GameObject parent, string name, Type type)
    {
        new GameObject(name, type).transform.SetParent(parent.transform, false);
    }

    // the menus around every chamber, then the state of a player past the tutorial, loaded from the server
    static AETopMenu Hud()
    {
        SavedStep(TutorialStep.State_Finished);
        GameWorld.Scene();
        var top = View<AETopMenu>("top");
        View<AETopMenuLevel>("level");
        View<AETopMenuGems>("gems");
        View<AETopMenuStamina>("stamina");
        var fast = Inactive<FastMenu>("fast_menu");
        Child(fast.scrollView.scrollViewItemSample, "icon", typeof(tk2dSprite));
        Child(fast.scrollView.scrollViewItemSample, "txt", typeof(TextMeshPro));
        GamePrefabs.Row<FastMenuButton>(fast.scrollView);
        fast.gameObject.SetActive(true);
        View<AEUnitInfo>("unit_info");
        View<SceneBackgroundController>("background");
        View<CameraManager>("cameras");
        PlayerData.Init();
        Assert.True(GameWorld.RunUntil(() => PlayerData.Initialized));
        return top;
    }

    static SceneTournament EnterTournament()
    {
        var tour = View<SceneTournament>("tournament");
        Chamber.EnterChamber("Tournament");
        Assert.True(GameWorld.RunUntil(() => tour.Active));
        return tour;
    }

    static AEPopup Popup<T>(T script) where T : Component
    {
        return script.GetComponent<AEPopup>();
    }

    static JSONClass LastCall()
    {
        return GameServer.Calls[GameServer.Calls.Count - 1].Value;
    }

    static string StatusBar(string from, string to)
    {
        return File.ReadAllText(Path.Combine(GameWorld.ServerData, "1.StatusBarInfo.json")).Replace(from, to);
    }

    [Fact]
    public void TopMenuShowsLevelGemsAndStaminaFromTheStatusBarAnswer()
    {
        GameWorld.Reset();
        AETopMenu top = Hud();
        EnterTournament();
        Engine.Run(60);

        Assert.EndsWith(" 1", AETopMenuLevel.self.lb_level.text);
        Assert.Equal("rank_001", AETopMenuLevel.self.rank.CurrentSprite.name);
        Assert.Equal("50", AETopMenuGems.self.lb_gems_count.text);
        Assert.Equal("20/20", AETopMenuStamina.self.lb_stamina.text);
        Assert.True(top.bt_back.activeSelf);
        Assert.False(top.bt_player_stamina.activeSelf);
    }

    [Fact]
    public void FastMenuShowsItsButtonsAndItsSettingsButtonOpensTheSettings()
    {
        GameWorld.Reset();
        Hud();
        var settings = View<SettingsPopUp>("settings", typeof(AEPopup));
        Engine.Run(2);
        FastMenu.self.SetButtons(FastMenuButton.Action.Squad, FastMenuButton.Action.Inventory, FastMenuButton.Action.City, FastMenuButton.Action.Settings);

        Assert.Equal("a031", Icon(FastMenuButton.Action.Squad));
        Assert.Equal("a112", Icon(FastMenuButton.Action.Inventory));
        Assert.Equal("a029", Icon(FastMenuButton.Action.City));
        Assert.Equal("a028", Icon(FastMenuButton.Action.Settings));

        tk2dUIManager.Instance.Click(FastMenuButton.GetByAction(FastMenuButton.Action.Settings).uiItem);
        Engine.Run(10);
        Assert.True(Popup(settings).Visible);
    }

    static string Icon(FastMenuButton.Action action)
    {
        return FastMenuButton.GetByAction(action).transform.Find("icon").GetComponent<tk2dSprite>().CurrentSprite.name;
    }

    static SettingsPopUpButton SettingsButton(SettingsPopUpButton.Action action)
    {
        var bt = View<SettingsPopUpButton>("bt_" + action);
        bt.action = action;
        return bt;
    }

    [Fact]
    public void SettingsTurnMusicAndSoundEffectsOffAndTheChoiceOutlivesARestart()
    {
        GameWorld.Reset();
        R.Music = true;
        R.Sfx = true;
        AESoundManager.Instance.PlayMusic(0);
        AudioSource music = AESoundManager.Instance.GetComponent<AudioSource>();
        var settings = View<SettingsPopUp>("settings", typeof(AEPopup));
        Engine.Run(2);
        settings.Show();
        Engine.Run(10);
        Assert.False(settings.music_off.activeSelf);

        tk2dUIManager.Instance.Click(SettingsButton(SettingsPopUpButton.Action.ToogleMusic).uiItem);
        tk2dUIManager.Instance.Click(SettingsButton(SettingsPopUpButton.Action.ToogleSFX).uiItem);

        Assert.True(settings.music_off.activeSelf);
        Assert.True(settings.sfx_off.activeSelf);
        Assert.False(music.isPlaying);
        PlayerPrefs.Reload();
        Assert.False(R.Music);
        Assert.False(R.Sfx);
    }

    static StaminaRefillPopupButton StaminaButton(StaminaRefillPopupButton.Action action)
    {
        var bt = Inactive<StaminaRefillPopupButton>("bt_" + action);
        bt.action = action;
        bt.gameObject.SetActive(true);
        return bt;
    }

    // a player in a chamber with 15 of their 20 stamina spent, the refill popup at hand
    static StaminaRefillPopup StaminaRefill()
    {
        GameWorld.ServerDocument("38", "{\"refilled\": true, \"stm_curr\": 20}");
        Hud();
        EnterTournament();
        var popup = Inactive<StaminaRefillPopup>("stamina_refill", typeof(AEPopup));
        Popup(popup).id = "stamina_refill";
        popup.gameObject.SetActive(true);
        foreach (StaminaRefillPopupButton.Action action in Enum.GetValues(typeof(StaminaRefillPopupButton.Action)))
        {
            var bt = Inactive<StaminaRefillPopupButton>("bt_" + action);
            bt.action = action;
            bt.gameObject.SetActive(true);
        }
        Engine.Run(2);
        StaminaManager.Instance.Stamina -= 15f;
        return popup;
    }

    [Fact]
    public void StaminaRefillFromTheTopMenuRestoresTheStaminaTheServerAnswers()
    {
        GameWorld.Reset();
        StaminaRefillPopup popup = StaminaRefill();
        var topButton = View<AETopMenuButton>("bt_stamina");
        topButton.action = AETopMenuButton.Action.ShowPopupStaminaRefill;

        tk2dUIManager.Instance.Click(topButton.uiItem);
        Engine.Run(10);
        Assert.True(Popup(popup).Visible);
        Assert.False(StaminaRefillPopupButton.bt_restore_free.Active);     // no ad is ready

        tk2dUIManager.Instance.Click(StaminaRefillPopupButton.bt_restore.uiItem);
        Assert.True(GameWorld.RunUntil(() => StaminaManager.Instance.Stamina >= 20f));
        Assert.Equal("38", LastCall()["mode"].Value);
        Engine.Run(30);
        Assert.False(Popup(popup).Visible);
        Assert.Equal("20/20", AETopMenuStamina.self.lb_stamina.text);
    }

    [Fact]
    public void AWatchedAdRefillsTheStaminaForFreeAndRestartsTheAdTimers()
    {
        GameWorld.Reset();
        StaminaRefillPopup popup = StaminaRefill();
        UnityEngine.Advertisements.Advertisement.LoadAd(AdsManager.RewardedPlacement);
        popup.Show();
        Engine.Run(10);
        Assert.True(StaminaRefillPopupButton.bt_restore_free.Active);

        tk2dUIManager.Instance.Click(StaminaRefillPopupButton.bt_restore_free.uiItem);
        Assert.True(GameWorld.RunUntil(() => StaminaManager.Instance.Stamina >= 20f));
        JSONClass sent = LastCall();
        Assert.Contains("38", sent["mode"].Value.Split(','));
        Assert.Contains("73", sent["mode"].Value.Split(','));
        Assert.Equal(RewardingVideoType.RestoreStamina.ToString(), sent["rvp"].Value);
        Assert.False(AdsManager.Instance.IsReady);
    }

    [Fact]
    public void LevelUpRewardsAreClaimedOnceAndTheirGemsAdded()
    {
        MapTests.PlayersMap(() =>
        {
            GameWorld.ServerDocument("1", StatusBar("\"level\": 1,", "\"level\": 3,"));
            GameWorld.ServerDocument("62", "{\"items\": [{\"itemId\": \"gems\", \"count\": 1, \"type\": \"Currency\", \"currency\": {\"ctype\": \"Gems\", \"cnt\": 25}}]}");
        });
        LootPopup loot = LootPopup.self;
        PlayerLevelUpPopup levelUp = PlayerLevelUpPopup.self;

        levelUp.Show();
        Assert.True(levelUp.bt_claim.Active);
        levelUp.ButtonClick(PlayerLevelUpPopupButton.Action.Claim);
        Assert.True(GameWorld.RunUntil(() => Popup(loot).Visible));

        Assert.Equal(3, AETopMenu.self.Info.levelRewardsReceivedLast);
        Assert.Equal(75, AETopMenuGems.self.Gems);
        loot.ButtonClick(LootPopupButton.Action.DismissPopup);
        Engine.Run(30);
        Assert.False(levelUp.bt_claim.Active);
        Assert.False(Popup(levelUp).Visible);
    }

    [Fact]
    public void ProfileShowsRankAndLevelAndLogoutSyncsThePreferencesThenForgetsThemAndGoesToTheLogin()
    {
        GameWorld.Reset();
        Engine.AddScene("Init", () => new GameObject("Init"));
        Hud();
        EnterTournament();
        View<AEPopupSavePlayerName>("save_name", typeof(AEPopup));
        var profile = Inactive<PlayerProfilePopup>("profile", typeof(AEPopup));
        profile.xpBar.foreground.SetSprite("a150");
        profile.gameObject.SetActive(true);
        R.LoggedIn = LoginMode.Login;
        UserPrefs.SetStringWithKey(UserPrefsKey.key_login_email, "player@example.org");
        Engine.Run(2);

        profile.Show();
        Assert.EndsWith(" 1", profile.lb_lvl.text);
        Assert.Equal("0 / 100", profile.lb_exp.text);
        Assert.Equal("rank_001", profile.icon.CurrentSprite.name);
        Assert.Equal("player@example.org", profile.lb_account.text);

        profile.ButtonClick(PlayerProfilePopupButton.Action.LogInOut);
        Assert.True(GameWorld.RunUntil(() => Engine.ActiveSceneName == "Init", 120));
        JSONClass sent = LastCall();
        Assert.Equal("53,54", sent["mode"].Value);
        Assert.Contains("player@example.org", sent["dup"].Value);
        Assert.False(UserPrefs.HasKey(UserPrefsKey.key_login_email));
        Assert.Equal(LoginMode.None, R.LoggedIn);
    }

    [Fact]
    public void RankingListsThePlayersOfTheAnswerBestFirst()
    {
        GameWorld.Reset();
        GameWorld.ServerDocument("65", "{\"hasMoreRecords\": false, \"playerIndex\": 1, \"current\": {\"pid\": \"me\", \"pn\": \"Me\", \"pl\": 12, \"rank\": 500}, "
            + "\"list\": [{\"pid\": \"a\", \"pn\": \"Ann\", \"pl\": 5, \"rank\": 100}, {\"pid\": \"b\", \"pn\": \"Bob\", \"pl\": 30, \"rank\": 900}, "
            + "{\"pid\": \"me\", \"pn\": \"Me\", \"pl\": 12, \"rank\": 500}]}");
        Hud();
        var ranking = Inactive<RankedPlayerPopup>("ranking", typeof(AEPopup));
        RankedPlayerPopupItemUI row = GamePrefabs.Row<RankedPlayerPopupItemUI>(ranking.scrollView);
        foreach (RankedPlayerPopupItemUI item in new[] { row, ranking.currentPlayer })
        {
            item.bg_name.gameObject.AddComponent<MeshFilter>();
            item.bg_name.gameObject.AddComponent<MeshRenderer>();
        }
        ranking.gameObject.SetActive(true);
        View<RankedPlayerPopupButton>("bt_general").action = RankedPlayerPopupButton.Action.RankGeneral;
        View<RankedPlayerPopupButton>("bt_country").action = RankedPlayerPopupButton.Action.RankByCountry;
        Engine.Run(2);

        ranking.Show();
        Assert.True(GameWorld.RunUntil(() => Popup(ranking).Visible));
        Assert.Equal("65", LastCall()["mode"].Value);
        RankedPlayerPopupItemUI[] rows = ranking.scrollView.GetComponentsInChildren<RankedPlayerPopupItemUI>();
        Assert.Equal("Bob", rows[0].lb_name.text);
        Assert.Equal("rank_003", rows[0].icon.CurrentSprite.name);
        Assert.False(rows[1].panel.activeSelf);                     // the player's own row is shown apart
        Assert.Equal("Me", ranking.currentPlayer.lb_name.text);
        Assert.Equal("Ann", rows[2].lb_name.text);
    }

    [Fact]
    public void TournamentEnteredShowsJoinUntilJoinedThenStaminaAndRank()
    {
        GameWorld.Reset();
        GameWorld.ServerDocument("67", "{\"status\": 1}");
        Hud();
        SceneTournament tour = EnterTournament();
        Assert.True(tour.bt_join.gameObject.activeSelf);
        Assert.False(tour.bt_players.Active);

        GameWorld.ServerDocument("67", "{\"status\": 2, \"player\": {\"pid\": \"p1\", \"stm\": 3.5, \"rank\": 7, \"mla\": 1, \"encs\": []}}");
        tour.ButtonClick(TournamentButton.Action.Join);
        Assert.True(GameWorld.RunUntil(() => !tour.bt_join.gameObject.activeSelf));
        Assert.Equal("true", LastCall()["tourj"].Value.ToLower());
        Assert.Equal("7", tour.lb_rank.text);
        Assert.Equal("3", tour.lb_stamina.text);
        Assert.True(tour.bt_players.Active);
    }

    [Fact]
    public void TournamentRowsShowEachLevelsOwnEncounterStates()
    {
        GameWorld.Reset();
        GameWorld.ServerDocument("67", "{\"status\": 2, \"player\": {\"pid\": \"p1\", \"stm\": 3, \"rank\": 7, \"mla\": 1, \"encs\": ["
            + "{\"qid\": \"t1\", \"encs\": [{\"qs\": 3, \"lvl\": 1}, {\"qs\": 1, \"lvl\": 1}]}, "
            + "{\"qid\": \"t2\", \"encs\": [{\"qs\": 1, \"lvl\": 2}, {\"qs\": 1, \"lvl\": 2}]}]}}");
        Hud();
        var tour = Inactive<SceneTournament>("tournament");
        TournamentLevelUI row = GamePrefabs.Row<TournamentLevelUI>(tour.scrollLevels);
        Child(row.gameObject, "bt_enc1", typeof(TournamentLevelUIEncButton));
        Child(row.gameObject, "bt_enc2", typeof(TournamentLevelUIEncButton));
        row.bt_encs = row.GetComponentsInChildren<TournamentLevelUIEncButton>(true);
        foreach (TournamentLevelUIEncButton bt in row.bt_encs)
        {
            bt.item = row;
            Engine.AddViewChildren(bt.gameObject, 0);
        }
        tour.gameObject.SetActive(true);
        Chamber.EnterChamber("Tournament");
        Assert.True(GameWorld.RunUntil(() => tour.Active));

        TournamentLevelUI[] rows = tour.scrollLevels.GetComponentsInChildren<TournamentLevelUI>();
        Assert.Equal(new[] { "Level : 1", "Level : 2" }, rows.Select(r => r.lb_level.text));
        Assert.True(rows[0].bt_encs[0].icon_complete.gameObject.activeSelf);     // done, the next one open
        Assert.Equal(new[] { false, true }, rows[0].bt_encs.Select(b => b.Active));
        Assert.False(rows[1].bt_encs[0].icon_complete.gameObject.activeSelf);    // above the level reached: locked
        Assert.Equal(new[] { false, false }, rows[1].bt_encs.Select(b => b.Active));
        Assert.Same(rows[1], rows[1].bt_encs[1].item);
    }

    static void SavedStep(TutorialStep step)
    {
        UserPrefs.SetIntWithKey(UserPrefsKey.key_tutorial_step, (int)step);
        TutorialManager.Destroy();
    }

    [Fact]
    public void TutorialLastStepGivesTheStaminaButtonBackAndEndsTheTutorial()
    {
        GameWorld.Reset();
        Hud();
        var staminaButton = View<AETopMenuButton>("bt_stamina");
        staminaButton.action = AETopMenuButton.Action.ShowPopupStaminaRefill;
        staminaButton.Active = false;
        SavedStep(TutorialStep.State_11_00);

        TutorialBehaviour.self.PerformTutorialStep(TutorialManager.Instance.CurrentStep);

        Assert.True(staminaButton.Active);
        Assert.True(TutorialManager.Instance.TutorialComplete);
    }

    [Fact]
    public void TutorialStepsFollowInOrderAndEndAtFinished()
    {
        GameWorld.Reset();
        SavedStep(TutorialStep.State_00_Z);
        TutorialManager tm = TutorialManager.Instance;
        Assert.Equal(TutorialStep.State_00_00, tm.MoveNextStep());
        Assert.Equal(TutorialStep.State_01_00, tm.MoveNextStep());

        tm.SkipToStep(TutorialStep.State_06_04);
        TutorialStep[] rest = { TutorialStep.State_06_05, TutorialStep.State_06_06, TutorialStep.State_06_07, TutorialStep.State_07_00,
            TutorialStep.State_09_00, TutorialStep.State_11_00, TutorialStep.State_Finished, TutorialStep.State_Finished };
        foreach (TutorialStep step in rest)
            Assert.Equal(step, tm.MoveNextStep());
        PlayerPrefs.Reload();
        Assert.True(TutorialManager.Instance.TutorialComplete);
    }

    [Theory]
    [InlineData(TutorialStep.State_01_003, TutorialStep.State_00_00)]       // the first battle starts again
    [InlineData(TutorialStep.State_04_005_b, TutorialStep.State_02_00)]
    [InlineData(TutorialStep.State_02_02, TutorialStep.State_02_00)]
    [InlineData(TutorialStep.State_06_02, TutorialStep.State_06_00)]       // the ship and the name again
    [InlineData(TutorialStep.State_06_07, TutorialStep.State_06_05)]
    [InlineData(TutorialStep.State_07_00, TutorialStep.State_07_00)]       // a step that can be taken up again stays
    public void ATutorialLeftHalfWayResumesAtTheStartOfItsPart(TutorialStep saved, TutorialStep resumed)
    {
        GameWorld.Reset();
        SavedStep(saved);
        Assert.Equal(resumed, TutorialManager.Instance.CurrentStep);
    }

    [Fact]
    public void TutorialSkippedFromItsFirstStepIsFinished()
    {
        GameWorld.Reset();
        Hud();
        SavedStep(TutorialStep.State_First);
        TutorialBehaviour.self.PerformTutorialStep(TutorialManager.Instance.CurrentStep);
        Assert.Equal(TutorialStep.State_Finished, TutorialManager.Instance.CurrentStep);
    }

    [Fact]
    public void SoundPlaysEffectsAndMusicOnlyAsThePlayerAllows()
    {
        GameWorld.Reset();
        R.Sfx = false;
        R.Music = false;
        AESoundManager sound = AESoundManager.Instance;
        Assert.Null(sound.PlaySFX("popup_open"));
        sound.PlayMusic(4);
        AudioSource music = sound.GetComponent<AudioSource>();
        Assert.False(music.isPlaying);

        R.Sfx = true;
        R.Music = true;
        AudioSource effect = sound.PlaySFX("popup_open");
        Assert.True(effect.isPlaying);
        sound.PauseMusic(false);
        Assert.True(music.isPlaying);
        Assert.Equal("music_4", music.clip.name);
    }

    [Fact]
    public void AnalyticsGetTheScreensEnteredAndTheTutorialSteps()
    {
        GameWorld.Reset();
        GameWorld.ServerDocument("67", "{\"status\": 1}");
        Hud();
        EnterTournament();
        Assert.Contains("screen screen_tournament", GoogleAnalyticsV3.getInstance().Hits);

        SavedStep(TutorialStep.State_06_04);
        TutorialManager.Instance.MoveNextStep();
        Assert.Equal("event tutorial/State_06_05/ = 0", GoogleAnalyticsV3.getInstance().Hits[^1]);
    }

    [Fact]
    public void OnlyTheFirstGemSpendingAfterAGemsPurchaseIsLoggedAsFirst()
    {
        GameWorld.Reset();
        var logged = new System.Collections.Generic.List<string>();
        Action<string, string, LogType> log = (text, stack, type) => { if (text.StartsWith("[GA] design")) logged.Add(text); };
        Application.logMessageReceived += log;
        GA.FirstPurchaseForGemsAndAfterGemsPurchase("service_stamina", 5);
        GA.EventBusiness("USD", 100, "gems", "gems100", "gempack", "receipt", "signature");
        GA.FirstPurchaseForGemsAndAfterGemsPurchase("service_stamina", 5);
        GA.FirstPurchaseForGemsAndAfterGemsPurchase("service_stamina", 5);
        Application.logMessageReceived -= log;

        Assert.Equal(new[] { "[GA] design purchase_item_service_stamina = 5", "[GA] design purchase_item_first_service_stamina = 5",
            "[GA] design purchase_item_service_stamina = 5" }, logged);
    }

    [Fact]
    public void ARankCoversTenLevelsAndChangesWhenTheLevelLeavesThem()
    {
        Assert.Equal(1, Ranking.RankByLevel(1).rank);
        Assert.Equal(1, Ranking.RankByLevel(10).rank);
        Assert.Equal("rank_002", Ranking.RankByLevel(11).icon);
        Assert.Equal(12, Ranking.RankByLevel(120).rank);
        Assert.Null(Ranking.RankByLevel(121));
        Assert.Null(Ranking.RankByLevel(0));

        GameWorld.Reset();
        GameWorld.ServerDocument("1", StatusBar("\"level\": 1,", "\"level\": 11,").Replace("\"lvl\": 3,", "\"lvl\": 11,"));
        Hud();
        Assert.True(Ranking.RankChanged());
        Ranking.UpdateRank();
        Assert.False(Ranking.RankChanged());
        Assert.Equal("rank_002", Ranking.CurrentRank.icon);
    }

    [Fact]
    public void StaminaRegainsOverTimeUpToItsCapAndSpendingStartsTheCountAgain()
    {
        Engine.Reset();
        StaminaManager stamina = StaminaManager.Instance;
        stamina.Reset();
        stamina.StaminaMax = 10f;
        stamina.StaminaPerSec = 1f / 3f;
        stamina.Stamina = 4f;

        Engine.Run(90);
        Assert.InRange(stamina.Stamina, 4.99f, 5.01f);

        stamina.Stamina -= 3f;
        Engine.Run(30);
        Assert.InRange(stamina.Stamina, 2.32f, 2.34f);

        Engine.Run(30 * 60);
        Assert.Equal(10f, stamina.Stamina);
    }
}

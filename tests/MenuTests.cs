using System;
using System.IO;
using System.Linq;
using AE;
using SagaServer;
using SimpleJSON;
using UnityEngine;
using Xunit;

// The top menu, the fast menu, settings, stamina, level-up and daily rewards, profile, ranking, tournament,
// tutorial, sound and analytics, through the Player's Map scene and its buttons.
public class MenuTests
{
    /// <summary>
    /// Whether a popup is shown is read from the AEPopup component on the same object as the
    /// popup's own script, so tests pass that script's self through this to read Visible.
    /// </summary>
    static AEPopup Popup<T>(T script) where T : Component
    {
        return script.GetComponent<AEPopup>();
    }

    /// <summary>
    /// The newest recorded request, as its JSON body. Calls is indexed at its count minus one, so
    /// at least one request must have been sent before this is read.
    /// </summary>
    static JSONClass LastCall()
    {
        return GameServer.Calls[GameServer.Calls.Count - 1].Value;
    }

    /// <summary>
    /// The sample status-bar answer with one piece of text swapped, for a player who differs in a
    /// single field, e.g. "level": 1, becoming "level": 3,. Replace leaves the text unchanged when
    /// `from` is absent, so `from` must match the sample's spacing exactly.
    /// </summary>
    static string StatusBar(string from, string to)
    {
        return File.ReadAllText(Path.Combine(GameWorld.ServerData, "1.StatusBarInfo.json")).Replace(from, to);
    }

    // a tap once the screen takes touches again
    static void Tap(AE.Button button)
    {
        GameWorld.Tap(button.uiItem);
    }

    // the tournament, entered from the map as the top menu's tournament notice enters it
    static SceneTournament Tournament()
    {
        // Waits, up to RunUntil's default 600 frames, for both the chamber switch and the scene
        // becoming active. Asserting here makes a test fail at the entry rather than later on an
        // inactive scene.
        AE.Utils.LoadLevelAsync("Tournament");
        Assert.True(GameWorld.RunUntil(() => Chamber.CurrentChamberID == "Tournament" && SceneTournament.self.Active));
        return SceneTournament.self;
    }

    [Fact]
    public void TopMenuShowsLevelGemsAndStaminaFromTheStatusBarAnswer()
    {
        // The asserts below expect the sample world's status-bar answer: level 1, 50 gems and 20
        // of 20 stamina.
        MapTests.PlayersMap();
        Tournament();

        // The level label has text before the number, so only its ending is checked.
        Assert.EndsWith(" 1", AETopMenuLevel.self.lb_level.text);
        Assert.Equal("rank_001", AETopMenuLevel.self.rank.CurrentSprite.name);
        Assert.Equal("50", AETopMenuGems.self.lb_gems_count.text);
        Assert.Equal("20/20", AETopMenuStamina.self.lb_stamina.text);
        // Inside the tournament the top menu shows the back button and hides the stamina button.
        Assert.True(AETopMenu.self.bt_back.activeSelf);
        Assert.False(AETopMenu.self.bt_player_stamina.activeSelf);
    }

    [Fact]
    public void FastMenuShowsItsButtonsAndItsSettingsButtonOpensTheSettings()
    {
        MapTests.PlayersMap();
        Assert.Equal("a031", Icon(FastMenuButton.Action.Squad));
        Assert.Equal("a112", Icon(FastMenuButton.Action.Inventory));
        Assert.Equal("a029", Icon(FastMenuButton.Action.City));
        Assert.Equal("a028", Icon(FastMenuButton.Action.Settings));

        Tap(FastMenuButton.GetByAction(FastMenuButton.Action.Settings));
        // Visibility is waited for across frames rather than checked on the tap's own frame.
        Assert.True(GameWorld.RunUntil(() => Popup(SettingsPopUp.self).Visible));
    }

    static string Icon(FastMenuButton.Action action)
    {
        // Transform.Find looks only at direct children named icon; a button without one makes Find
        // give null, and this line throws.
        return FastMenuButton.GetByAction(action).transform.Find("icon").GetComponent<tk2dSprite>().CurrentSprite.name;
    }

    [Fact]
    public void SettingsTurnMusicAndSoundEffectsOffAndTheChoiceOutlivesARestartAndTheirDebugKeysAreAskedOfTheServer()
    {
        // Both sound choices start on, so the music is playing at first and the taps below turn
        // both off.
        MapTests.PlayersMap(() =>
        {
            R.Music = true;
            R.Sfx = true;
        });
        AudioSource music = AESoundManager.Instance.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Tap(FastMenuButton.GetByAction(FastMenuButton.Action.Settings));
        Assert.True(GameWorld.RunUntil(() => Popup(SettingsPopUp.self).Visible));
        Assert.False(SettingsPopUp.self.music_off.activeSelf);

        // Each toggle flips one choice; the off markers then show and the music source stops.
        Tap(SettingsPopUpButton.FindByAction(SettingsPopUpButton.Action.ToogleMusic));
        Tap(SettingsPopUpButton.FindByAction(SettingsPopUpButton.Action.ToogleSFX));
        Assert.True(SettingsPopUp.self.music_off.activeSelf);
        Assert.True(SettingsPopUp.self.sfx_off.activeSelf);
        Assert.False(music.isPlaying);
        // Reloading the stored preferences stands for a restart, so the choices must have been
        // written out, not just held in memory.
        PlayerPrefs.Reload();
        Assert.False(R.Music);
        Assert.False(R.Sfx);

        // Opening the debug view gives access to the debug buttons. The request goes out through
        // the server's worker threads, so its keyb field is waited for, and the mode check reads
        // the same call.
        Tap(SettingsPopUpButton.FindByAction(SettingsPopUpButton.Action.ShowDebugView));
        Tap(SettingsPopUpButton.FindByAction(SettingsPopUpButton.Action.DEBUG_addKBronze));
        Assert.True(GameWorld.RunUntil(() => LastCall()["keyb"].Value == "1"));
        Assert.Equal("1", LastCall()["mode"].Value);
    }

    // a player with 15 of their 20 stamina spent on the map, the refill popup opened by the top menu's stamina button
    static void StaminaRefill()
    {
        // Document 38 answers the refill with stamina 20, the cap.
        MapTests.PlayersMap(() => GameWorld.ServerDocument("38", "{\"refilled\": true, \"stm_curr\": 20}"));
        // Spending 15 of 20 leaves 5, which the label must show as 5/20 before the stamina button
        // is tapped.
        StaminaManager.Instance.Stamina -= 15f;
        Assert.True(GameWorld.RunUntil(() => AETopMenuStamina.self.lb_stamina.text == "5/20"));
        Tap(AETopMenu.self.bt_player_stamina.GetComponent<AETopMenuButton>());
        Assert.True(GameWorld.RunUntil(() => Popup(StaminaRefillPopup.self).Visible));
    }

    [Fact]
    public void StaminaRefillFromTheTopMenuRestoresTheStaminaTheServerAnswers()
    {
        StaminaRefill();
        Assert.False(StaminaRefillPopupButton.bt_restore_free.Active);     // no ad is ready

        Tap(StaminaRefillPopupButton.bt_restore);
        // Stamina back at 20, with mode 38 among the last call's comma-separated modes, shows that
        // the refill went through the server. The popup closing and the label update can take more
        // frames, hence the separate wait.
        Assert.True(GameWorld.RunUntil(() => StaminaManager.Instance.Stamina >= 20f));
        Assert.Contains("38", LastCall()["mode"].Value.Split(','));
        Assert.True(GameWorld.RunUntil(() => !Popup(StaminaRefillPopup.self).Visible && AETopMenuStamina.self.lb_stamina.text == "20/20"));
    }

    [Fact]
    public void AWatchedAdRefillsTheStaminaForFreeAndRestartsTheAdTimers()
    {
        // An ad is loaded before the world is built, so the free refill button is expected to turn
        // active once the popup is up.
        UnityEngine.Advertisements.Advertisement.LoadAd(AdsManager.RewardedPlacement);
        StaminaRefill();
        Assert.True(GameWorld.RunUntil(() => StaminaRefillPopupButton.bt_restore_free.Active));

        Tap(StaminaRefillPopupButton.bt_restore_free);
        Assert.True(GameWorld.RunUntil(() => StaminaManager.Instance.Stamina >= 20f));
        // The one request carries both modes 38 and 73 and names the rewarded video type by its
        // enum name.
        JSONClass sent = LastCall();
        Assert.Contains("38", sent["mode"].Value.Split(','));
        Assert.Contains("73", sent["mode"].Value.Split(','));
        Assert.Equal(RewardingVideoType.RestoreStamina.ToString(), sent["rvp"].Value);
        // The watched ad is used up, so no ad is reported ready.
        Assert.False(AdsManager.Instance.IsReady);
    }
    [Fact]
    public void LevelUpRewardsAreClaimedOnceAndTheirGemsAdded()
    {
        MapTests.PlayersMap(() =>
        {
            // The status level goes from 1 to 3, leaving level rewards to claim; document 62 is
            // the claimed loot, one currency item of 25 gems.
            GameWorld.ServerDocument("1", StatusBar("\"level\": 1,", "\"level\": 3,"));
            GameWorld.ServerDocument("62", "{\"items\": [{\"itemId\": \"gems\", \"count\": 1, \"type\": \"Currency\", \"currency\": {\"ctype\": \"Gems\", \"cnt\": 25}}]}");
        });
        LootPopup loot = LootPopup.self;
        PlayerLevelUpPopup levelUp = PlayerLevelUpPopup.self;

        Tap(AETopMenu.self.bt_player_info.GetComponent<AETopMenuButton>());
        Tap(PlayerProfilePopup.self.bt_lvl_rewards);
        Assert.True(GameWorld.RunUntil(() => Popup(levelUp).Visible));
        Assert.True(levelUp.bt_claim.Active);
        Tap(levelUp.bt_claim);
        Assert.True(GameWorld.RunUntil(() => Popup(loot).Visible));

        // Claiming records 3 as the last level rewarded and adds 25 gems to the sample's 50,
        // giving 75.
        Assert.Equal(3, AETopMenu.self.Info.levelRewardsReceivedLast);
        Assert.Equal(75, AETopMenuGems.self.Gems);
        Tap(loot.GetComponentInChildren<LootPopupButton>(true));
        // Thirty frames let the popups close. The claim button staying off afterwards is the
        // once-only rule.
        Engine.Run(30);
        Assert.False(levelUp.bt_claim.Active);
        Assert.False(Popup(levelUp).Visible);
    }

    [Fact]
    public void DailyRewardsShownOnTheMapAreClaimedOnceAndTheirGemsAdded()
    {
        MapTests.PlayersMap(() =>
        {
            // dr_max goes from 0 to 2. Document 63 lists three days of gems (25, 5, 9), and
            // document 64 is the claim's loot (25 and 5).
            GameWorld.ServerDocument("1", StatusBar("\"dr_max\": 0,", "\"dr_max\": 2,"));
            GameWorld.ServerDocument("63", "{\"items\": [{\"d\": 1, \"it\": [" + Gems(25) + "]}, {\"d\": 2, \"it\": [" + Gems(5) + "]}, {\"d\": 3, \"it\": [" + Gems(9) + "]}]}");
            GameWorld.ServerDocument("64", "{\"items\": [" + Gems(25) + ", " + Gems(5) + "]}");
        });
        DailyRewardsPopup daily = DailyRewardsPopup.self;
        Assert.True(GameWorld.RunUntil(() => daily.pop.Visible));
        // Only the first two days are listed, matching dr_max 2, in day order.
        Assert.Equal(new[] { "25", "5" }, daily.scrollView.GetComponentsInChildren<LootPopupItemUI>().Select(r => r.lb_count.text));

        GameWorld.Tap(daily.bt_claim);
        Assert.True(GameWorld.RunUntil(() => Popup(LootPopup.self).Visible));
        // 50 + 25 + 5 = 80 gems after the claim.
        Assert.Equal(80, AETopMenuGems.self.Gems);
        Tap(LootPopup.self.GetComponentInChildren<LootPopupButton>(true));

        Tap(AETopMenu.self.bt_player_info.GetComponent<AETopMenuButton>());
        // Reopened from the profile, the popup must show the claim button disabled, since the
        // rewards were already claimed.
        Tap(PlayerProfilePopup.self.GetComponentsInChildren<PlayerProfilePopupButton>().First(b => b.action == PlayerProfilePopupButton.Action.ShowDailyRewardsPopup));
        Assert.True(GameWorld.RunUntil(() => daily.pop.Visible));
        Assert.False(daily.bt_claim.enabled);
    }

    /// <summary>
    /// One currency item of `count` gems, in the loot item shape the daily-reward documents share.
    /// </summary>
    static string Gems(int count)
    {
        return "{\"itemId\": \"gems\", \"count\": 1, \"type\": \"Currency\", \"currency\": {\"ctype\": \"Gems\", \"cnt\": " + count + "}}";
    }

    [Fact]
    public void ProfileShowsRankAndLevelAndLogoutSyncsThePreferencesThenForgetsThemAndStartsAgain()
    {
        MapTests.PlayersMap(() =>
        {
            // A logged-in player with a stored email, so the profile shows the account and its
            // login button logs out.
            R.LoggedIn = LoginMode.Login;
            UserPrefs.SetStringWithKey(UserPrefsKey.key_login_email, "player@example.org");
        });
        SceneMap map = SceneMap.self;
        Tap(AETopMenu.self.bt_player_info.GetComponent<AETopMenuButton>());
        PlayerProfilePopup profile = PlayerProfilePopup.self;
        Assert.True(GameWorld.RunUntil(() => Popup(profile).Visible));
        Assert.EndsWith(" 1", profile.lb_lvl.text);
        // Level 1 with no experience out of 100 needed, and the first rank's icon.
        Assert.Equal("0 / 100", profile.lb_exp.text);
        Assert.Equal("rank_001", profile.icon.CurrentSprite.name);
        Assert.Equal("player@example.org", profile.lb_account.text);

        Tap(profile.bt_login);
        // Logging out sends modes 53 and 54 in one request, and its dup field contains the stored
        // email before the preferences are forgotten.
        Assert.True(GameWorld.RunUntil(() => LastCall()["mode"].Value == "53,54"));
        Assert.Contains("player@example.org", LastCall()["dup"].Value);
        Assert.True(GameWorld.RunUntil(() => SceneMap.self != null && SceneMap.self != map));    // scene 0 again (the only one here)
        Assert.False(UserPrefs.HasKey(UserPrefsKey.key_login_email));
        Assert.Equal(LoginMode.None, R.LoggedIn);
    }

    [Fact]
    public void RankingFromTheTopMenuListsThePlayersOfTheAnswerBestFirstShowsTheirSquadsAndThePlayersOfTheCountry()
    {
        MapTests.PlayersMap(() =>
        {
            // The stored country code, which the by-country ranking later sends as ccode.
            PlayerPrefs.SetString("CountryCode", "DE");
            // Document 4 reuses the sample's unit list from 20.PlayerUnits.json with an empty pal
            // array; the unit info waits on it when a ranked player is tapped.
            GameWorld.ServerDocument("4", "{\"units\": " + JSON.Parse(File.ReadAllText(Path.Combine(GameWorld.ServerData, "20.PlayerUnits.json")))["units"] + ", \"pal\": []}");
            // Three players with ranks 100, 900 and 500. The player's own entry (pid me) is both
            // in the list and in current.
            GameWorld.ServerDocument("65", "{\"hasMoreRecords\": false, \"playerIndex\": 1, \"current\": {\"pid\": \"me\", \"pn\": \"Me\", \"pl\": 12, \"rank\": 500}, "
                + "\"list\": [{\"pid\": \"a\", \"pn\": \"Ann\", \"pl\": 5, \"rank\": 100}, {\"pid\": \"b\", \"pn\": \"Bob\", \"pl\": 30, \"rank\": 900}, "
                + "{\"pid\": \"me\", \"pn\": \"Me\", \"pl\": 12, \"rank\": 500}]}");
        });
        RankedPlayerPopup ranking = RankedPlayerPopup.self;
        Tap(AETopMenu.self.notifyHandler.items[0]);       // the ranking's notice
        Assert.True(GameWorld.RunUntil(() => Popup(ranking).Visible));
        Assert.Equal("65", LastCall()["mode"].Value);
        // Rows come out highest rank first: Bob 900, Me 500, Ann 100. The own row stays in the
        // list with its panel hidden.
        RankedPlayerPopupItemUI[] rows = ranking.scrollView.GetComponentsInChildren<RankedPlayerPopupItemUI>();
        Assert.Equal("Bob", rows[0].lb_name.text);
        // rank_003 matches Bob's level 30 under the ten-levels-a-rank rule tested below (21 to
        // 30).
        Assert.Equal("rank_003", rows[0].icon.CurrentSprite.name);
        Assert.False(rows[1].panel.activeSelf);                     // the player's own row is shown apart
        Assert.Equal("Me", ranking.currentPlayer.lb_name.text);
        Assert.Equal("Ann", rows[2].lb_name.text);

        // Tapping a row asks for that player's squad by pid and puts the name in the unit info's
        // title.
        Tap(rows[0]);                                               // Bob's squad in the unit info
        Assert.True(GameWorld.RunUntil(() => AEUnitInfo.self.gameObject.activeSelf));
        Assert.Equal("b", LastCall()["pid"].Value);
        Assert.EndsWith(" - Bob", AEUnitInfo.self.top_lb_title.text);
        Tap(AEUnitInfoButton.FindByAction(AEUnitInfoButton.Action.HideInfo));
        Assert.False(AEUnitInfo.self.gameObject.activeSelf);

        Tap(RankedPlayerPopupButton.bts.Find(b => b.action == RankedPlayerPopupButton.Action.RankByCountry));
        // Ranking by country resends the ranking request with the stored DE code.
        Assert.True(GameWorld.RunUntil(() => LastCall()["ccode"].Value == "DE"));
        Tap(RankedPlayerPopupButton.bts.Find(b => b.action == RankedPlayerPopupButton.Action.Dismiss));
        Assert.True(GameWorld.RunUntil(() => !Popup(ranking).Visible));
    }

    // a tournament level of four encounters, the first `done`
    static string Level(string qid, int level, int done)
    {
        // Encounters before `done` get qs 3, the rest qs 1; Level("t1", 1, 1) gives qs 3, 1, 1, 1,
        // all at lvl 1.
        return "{\"qid\": \"" + qid + "\", \"encs\": [" + string.Join(", ", Enumerable.Range(0, 4).Select(i => "{\"qs\": " + (i < done ? 3 : 1) + ", \"lvl\": " + level + "}")) + "]}";
    }

    static string Joined(int rank)
    {
        // A joined answer (status 2) for p1 in tour-1 with 3.5 stamina, the given rank and mla 1.
        // Its two levels are t1 at level 1 with one encounter done, and t2 at level 2 with none
        // done.
        return "{\"status\": 2, \"player\": {\"pid\": \"p1\", \"docid\": \"tour-1\", \"pn\": \"Me\", \"pl\": 1, \"stm\": 3.5, \"rank\": " + rank
            + ", \"mla\": 1, \"encs\": [" + Level("t1", 1, 1) + ", " + Level("t2", 2, 0) + "]}}";
    }

    [Fact]
    public void TournamentJoinedShowsStaminaRankAndEachLevelsOwnEncounterStates()
    {
        // Status 1 is a tournament not yet joined: the join button shows and the players button is
        // off.
        MapTests.PlayersMap(() => GameWorld.ServerDocument("67", "{\"status\": 1}"));
        SceneTournament tour = Tournament();
        Assert.True(tour.bt_join.gameObject.activeSelf);
        Assert.False(tour.bt_players.Active);

        // The joined document replaces the first answer only now, so the first load sees status 1
        // and the join tap gets the joined answer.
        GameWorld.ServerDocument("67", Joined(7));
        Tap(tour.bt_join);
        Assert.True(GameWorld.RunUntil(() => !tour.bt_join.gameObject.activeSelf));
        // Lowercased so that either capitalisation of the boolean passes.
        Assert.Equal("true", LastCall()["tourj"].Value.ToLower());
        Assert.Equal("7", tour.lb_rank.text);
        // Stamina 3.5 is expected to show as 3, its fraction dropped.
        Assert.Equal("3", tour.lb_stamina.text);
        Assert.True(tour.bt_players.Active);

        TournamentLevelUI[] rows = tour.scrollLevels.GetComponentsInChildren<TournamentLevelUI>();
        Assert.Equal(new[] { "Level : 1", "Level : 2" }, rows.Select(r => r.lb_level.text));
        Assert.True(rows[0].bt_encs[0].icon_complete.gameObject.activeSelf);     // done, the next one open
        // With one encounter done in level 1, only the second one is open.
        Assert.Equal(new[] { false, true, false, false }, rows[0].bt_encs.Select(b => b.Active));
        Assert.False(rows[1].bt_encs[0].icon_complete.gameObject.activeSelf);    // above the level reached: locked
        Assert.DoesNotContain(rows[1].bt_encs, b => b.Active);
        // Each encounter button refers back to the level row that holds it.
        Assert.Same(rows[1], rows[1].bt_encs[1].item);
    }

    [Fact]
    public void TournamentPlayersButtonListsThePlayersByRankThePlayerApart()
    {
        MapTests.PlayersMap(() =>
        {
            GameWorld.ServerDocument("67", Joined(1));
            // Ann has rank 0, the player rank 1 from Joined(1), and Bob rank 2: three rows in
            // ascending rank, with the player's in the middle.
            GameWorld.ServerDocument("68", "[{\"pid\": \"a\", \"pn\": \"Ann\", \"pl\": 5, \"rank\": 0}, {\"pid\": \"b\", \"pn\": \"Bob\", \"pl\": 30, \"rank\": 2}]");
        });
        SceneTournament tour = Tournament();
        Tap(tour.bt_players);
        Assert.True(GameWorld.RunUntil(() => Popup(TournamentPopup.self).Visible));
        // The players request names the tournament by the docid from the joined answer.
        Assert.Equal("tour-1", LastCall()["trid"].Value);
        TournamentPopupPlayerUI[] rows = null;
        // Rows appear only after the answer arrives, so a count of three is waited for; rows keeps
        // the last lookup.
        Assert.True(GameWorld.RunUntil(() => (rows = TournamentPopup.self.scrollViewPlayers.GetComponentsInChildren<TournamentPopupPlayerUI>()).Length == 3));
        Assert.Equal("Ann", rows[0].lb_name.text);
        Assert.False(rows[1].panel.activeSelf);                     // the player's own row is shown apart
        Assert.Equal("Me", TournamentPopup.self.currentPlayer.lb_name.text);
        Assert.Equal("Bob", rows[2].lb_name.text);

        Tap(TournamentButton.bts.Find(b => b.action == TournamentButton.Action.PlayersPopupDismiss));
        Assert.True(GameWorld.RunUntil(() => !Popup(TournamentPopup.self).Visible));
    }

    /// <summary>
    /// Saves the step and destroys the manager, so the next TutorialManager.Instance a test reads
    /// starts from the saved value; the resume cases rely on this.
    /// </summary>
    static void SavedStep(TutorialStep step)
    {
        UserPrefs.SetIntWithKey(UserPrefsKey.key_tutorial_step, (int)step);
        TutorialManager.Destroy();
    }

    [Fact]
    public void TutorialLastStepGivesTheStaminaButtonBackAndEndsTheTutorial()
    {
        MapTests.PlayersMap();
        AETopMenuButton staminaButton = AETopMenu.self.bt_player_stamina.GetComponent<AETopMenuButton>();
        staminaButton.Active = false;       // as the tutorial's earlier steps leave it
        // Performing State_11_00 must reactivate the stamina button and mark the tutorial
        // complete.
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
        // MoveNextStep returns the step it moved to: State_00_Z leads to State_00_00, then
        // State_01_00.
        Assert.Equal(TutorialStep.State_00_00, tm.MoveNextStep());
        Assert.Equal(TutorialStep.State_01_00, tm.MoveNextStep());

        // From State_06_04 the order passes over parts 08 and 10 and stays at State_Finished once
        // reached, as the repeated last entry checks.
        tm.SkipToStep(TutorialStep.State_06_04);
        TutorialStep[] rest = { TutorialStep.State_06_05, TutorialStep.State_06_06, TutorialStep.State_06_07, TutorialStep.State_07_00,
            TutorialStep.State_09_00, TutorialStep.State_11_00, TutorialStep.State_Finished, TutorialStep.State_Finished };
        foreach (TutorialStep step in rest)
            Assert.Equal(step, tm.MoveNextStep());
        // The finished state survives a reload, so it was stored.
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
        // Each saved step resumes at the step that starts its part, e.g. State_06_07 goes back to
        // State_06_05.
        Assert.Equal(resumed, TutorialManager.Instance.CurrentStep);
    }

    [Fact]
    public void TutorialSkippedFromItsFirstStepIsFinished()
    {
        MapTests.PlayersMap();
        // Performing State_First goes straight to State_Finished.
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
        // With effects off, PlaySFX returns no source. With music off, PlayMusic(4) leaves the
        // source silent.
        Assert.Null(sound.PlaySFX("popup_open"));
        sound.PlayMusic(4);
        AudioSource music = sound.GetComponent<AudioSource>();
        Assert.False(music.isPlaying);

        R.Sfx = true;
        R.Music = true;
        AudioSource effect = sound.PlaySFX("popup_open");
        Assert.True(effect.isPlaying);
        // Unpausing with music allowed plays music_4, the clip chosen by the earlier PlayMusic(4),
        // even though it was asked for while music was off.
        sound.PauseMusic(false);
        Assert.True(music.isPlaying);
        Assert.Equal("music_4", music.clip.name);
    }

    [Fact]
    public void AnalyticsGetTheScreensEnteredAndTheTutorialSteps()
    {
        MapTests.PlayersMap(() => GameWorld.ServerDocument("67", "{\"status\": 1}"));
        Tournament();
        // Entering the tournament records a screen hit named screen_tournament.
        Assert.Contains("screen screen_tournament", GoogleAnalyticsV3.getInstance().Hits);

        SavedStep(TutorialStep.State_06_04);
        TutorialManager.Instance.MoveNextStep();
        // Moving on from State_06_04 logs a tutorial event for State_06_05 as the latest hit.
        Assert.Equal("event tutorial/State_06_05/ = 0", GoogleAnalyticsV3.getInstance().Hits[^1]);
    }

    [Fact]
    public void OnlyTheFirstGemSpendingAfterAGemsPurchaseIsLoggedAsFirst()
    {
        GameWorld.Reset();
        var logged = new System.Collections.Generic.List<string>();
        // Only design events are collected, by listening to the log.
        Action<string, string, LogType> log = (text, stack, type) => { if (text.StartsWith("[GA] design")) logged.Add(text); };
        Application.logMessageReceived += log;
        // A gems spending before any gems purchase is logged plainly. The first one after the
        // business event is logged as first, and the next is plain again.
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
        // Each rank spans ten levels: 1 to 10 are rank 1, 11 starts rank 2, and 120 is rank 12.
        // Levels outside 1 to 120 have no rank.
        Assert.Equal(1, Ranking.RankByLevel(1).rank);
        Assert.Equal(1, Ranking.RankByLevel(10).rank);
        Assert.Equal("rank_002", Ranking.RankByLevel(11).icon);
        Assert.Equal(12, Ranking.RankByLevel(120).rank);
        Assert.Null(Ranking.RankByLevel(121));
        Assert.Null(Ranking.RankByLevel(0));

        // Both the status level and the lvl field are raised to 11, so the current rank lags the
        // level until UpdateRank.
        MapTests.PlayersMap(() => GameWorld.ServerDocument("1", StatusBar("\"level\": 1,", "\"level\": 11,").Replace("\"lvl\": 3,", "\"lvl\": 11,")));
        Assert.True(Ranking.RankChanged());
        Ranking.UpdateRank();
        Assert.False(Ranking.RankChanged());
        Assert.Equal("rank_002", Ranking.CurrentRank.icon);
    }

    [Fact]
    public void StaminaRegainsOverTimeUpToItsCapAndSpendingStartsTheCountAgain()
    {
        // Only the engine is reset; the stamina manager is set up by hand, with no server world.
        Engine.Reset();
        StaminaManager stamina = StaminaManager.Instance;
        stamina.Reset();
        stamina.StaminaMax = 10f;
        // One point every three seconds. The expected values assume 30 frames a second, so 90
        // frames add 1 and stamina goes from 4 to 5.
        stamina.StaminaPerSec = 1f / 3f;
        stamina.Stamina = 4f;

        Engine.Run(90);
        Assert.InRange(stamina.Stamina, 4.99f, 5.01f);

        stamina.Stamina -= 3f;
        // 5 - 3 = 2, then 30 frames add a third of a point, giving about 2.33.
        Engine.Run(30);
        Assert.InRange(stamina.Stamina, 2.32f, 2.34f);

        // Sixty more seconds would add 20, but stamina stops at the cap of 10.
        Engine.Run(30 * 60);
        Assert.Equal(10f, stamina.Stamina);
    }
}

/*
 * Builds each battle from JSON strings: Unit and Monster wrap Entity, which gives every fighter 50
 * vit and a skill list holding the given action. NewBattle hands these to the server documents,
 * taps into the monster tile and waits until the battle is unpaused. Tests then drive the fight
 * either through the real flow (Perform, taps, panel buttons) or through Apply, which runs one
 * action directly outside any turn. Results are read from BattleHandler's events and from slot
 * health.
 */
using System.Collections.Generic;
using Saga.Common;
using SagaServer;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The fight, in the Player's battle root entered from a monster tile of the Map scene: slots set up
// by the game from the battle info, skills performed on targets, the rules behind them, every step told through
// BattleHandler; a battle fought by the player's taps to its end, won or lost. Randomness is driven through the data (chances of 0 or 1), never seeded.
public class BattleTests
{
    // The shipped balance at level 1: stat totals of 100, so a unit's str/dex/int/vit are its stats; 200 STR always blocks,
    // 200 DEX always evades, 200 INT always crits; 50 VIT gives 100 health and a damage reduction of 25% (50% on a block).

    // A strike of power 40 on the selected enemy (30 after a 25% reduction).
    const string Strike = "{'type':'Skill','stype':'Strike','eff':'Damage','sta':'HP','rate':'UNDEFINED','target':'Selected','relation':'Enemy','power':{'fix':true,'val':40}}";

    /// <summary>
    /// Three identical skills, each carrying the one action.
    /// </summary>
    static string Skill(string action)
    {
        string skill = "{'name':'skill','rate':'UNDEFINED','actions':[" + action + "]}";
        return skill + "," + skill + "," + skill;
    }

    static string Entity(string name, string slot, string more, string action)
    {
        // Single quotes stand for double quotes here. 'more' is spliced in right after vit, so it
        // must begin with a comma, e.g. ",'str':200".
        return "{'name':'" + name + "','uid':'" + name + "','slot':'" + slot + "','vit':50" + more + ",'skills':[" + Skill(action) + "]}";
    }

    static string Unit(string name, string slot, string more = "", string action = Strike)
    {
        // Units take the Unit fraction and a skin named after them. Monsters take their name as
        // cid and share the orc skin.
        return Entity(name, slot, ",'fract':'Unit','skin':'" + name + "'" + more, action);
    }

    static string Monster(string name, string slot, string more = "", string action = Strike)
    {
        return Entity(name, slot, ",'fract':'Monster','cid':'" + name + "','skin':'orc'" + more, action);
    }

    // A fight in the Player's Map scene: a monster tile of the started adventure enters the battle of the Explore answer
    // (its first wave, in the location 'forest') with the squad of the player's units' answer, until its first turn.
    static BattleController NewBattle(string units, string monsters)
    {
        // The started quest and the three server documents are set up inside PlayersMap's first
        // callback, before the map's scene reads them; the second lambda is the condition it is
        // given.
        MapTests.PlayersMap(() =>
        {
            UserPrefs.SetStringWithKey(UserPrefsKey.key_started_quest_id, "reg_01_qst_2");
            GameWorld.ServerDocument("20", MapTests.J("{'units':[" + units + "]}"));
            GameWorld.ServerDocument("7", MapTests.Adventure("", "0 0 3 0", "0 1 0 3 m"));
            GameWorld.ServerDocument("8", MapTests.J("{'encounterType':3,'battleInfo':{'subQuestId':'t01','locationSkin':'forest','firstWave':{'monsters':[" + monsters + "]}}}"));
        }, () => SceneAdventures.self != null && SceneAdventures.self.Active);
        // Frames run so the map can settle before the taps. The first tap, on the tile's cover,
        // makes the tile active; the second enters it.
        Engine.Run(15);
        MapTests.Tap(MapTests.Tile(0, 1).bt_cover);
        Assert.True(GameWorld.RunUntil(() => MapTests.Tile(0, 1).Active));
        MapTests.Tap(MapTests.Tile(0, 1));
        // Ready once the battle exists and is not paused.
        Assert.True(GameWorld.RunUntil(() => BattleController.Instance != null && !BattleController.Instance.isGamePaused));
        return BattleController.Instance;
    }

    static BattleSlotBase At(Relation relation, Slots slot)
    {
        return BattleController.Instance.AllSlots.WithRelation(relation).AtSlot(slot);
    }

    // The player's strike: a tap on the unit (its slot's pointer down and up), then on the monster where the battle's
    // camera shows it (Input2D finds it by its collider).
    static void StrikeByTaps(BattleSlotBase unit, BattleSlotBase monster)
    {
        // One event object serves both down and up, as a tap on one spot does.
        var tap = new PointerEventData(EventSystem.current);
        unit.OnPointerDown(tap);
        unit.OnPointerUp(tap);
        UiFrameworkTests.Tap(monster.transform.position.x, monster.transform.position.y);
    }

    // The caster performs its active skill on the target; frames run until the skill is over.
    static void Perform(BattleSlotBase caster, BattleSlotBase target)
    {
        bool done = false;
        // The |= keeps done true once the caster's own skill is reported; skills of other slots
        // heard in the meantime are ignored.
        BattleSkillCallback performed = (c, t, s) => done |= c == caster;
        BattleHandler.Instance.OnSkillPerformed += performed;
        // The target set holds only the given target, which is also passed as the selected one.
        caster.performSkill(caster.ActiveSkill, BattleSlots.WithSlots(target), target);
        // Up to 300 frames are run. The listener is detached afterwards, so each Perform hears
        // only its own skill.
        Assert.True(GameWorld.RunUntil(() => done, 300));
        BattleHandler.Instance.OnSkillPerformed -= performed;
    }

    // An action applied by the caster on the target, as a skill's main action is.
    static void Apply(BattleSlotBase caster, BattleSlotBase target, string json)
    {
        var action = new Saga.Database.Entities.Action();
        // Quotes are swapped so the JSON parses; a parse failure stops the test here.
        Assert.True(action.Parse(json.Replace('\'', '"')));
        // The action runs at once, outside any turn or skill animation, so its effects can be
        // checked on the next line.
        BattleSlotBase.applyActionForTargets(ApplyActionInfo.New(action, caster, BattleSlots.WithSlots(target), true, false,
            BattleController.Instance.AllSlots, null, caster.Entity.Level, caster.Relation, caster.Fraction));
    }

    [Fact]
    public void TwoUnitsAgainstTwoMonstersAHeroStrikesAnOrcUntilItDiesAndTheListenerHearsEveryHitTheKillAndTheDeath()
    {
        BattleController battle = NewBattle(Unit("hero", "Front") + "," + Unit("mage", "FrontLeft"),
            Monster("orc", "Front") + "," + Monster("imp", "FrontLeft"));
        BattleSlotBase hero = At(Relation.Player, Slots.Front), orc = At(Relation.Enemy, Slots.Front);
        Assert.Equal(2, battle.AllSlots.AllNotEmpty().WithRelation(Relation.Player).Count);
        Assert.Equal(2, battle.AllSlots.AllNotEmpty().WithFraction(Fractions.Monster).Count);
        // 50 vit gives 100 health.
        Assert.Equal(100f, orc.ActiveHealth);
        Assert.False(((BattleSlotUnit)hero).helper.gameObjectCooldown.activeSelf);     // no cooldown: no overlay

        var damage = new List<float>();
        var killed = new List<string>();
        var died = new List<string>();
        BattleHandler.Instance.OnDamageReceived += (c, t, a, f, value) => damage.Add(value);
        BattleHandler.Instance.OnUnitKilled += (c, t) => killed.Add(c.Entity.Name + ">" + t.Entity.Name);
        BattleHandler.Instance.OnUnitDied += u => died.Add(u.Entity.Name);

        // Each strike does 30 (40 less 25%), so 100 health lasts four strikes; the loop ends as
        // soon as the orc is dead.
        for (int i = 0; i < 4 && orc.Alive; i++)
            Perform(hero, orc);

        // Damage is reported as a negative value.
        Assert.Equal(new[] { -30f, -30f, -30f, -30f }, damage);
        Assert.False(orc.Alive);
        Assert.Equal(0f, orc.ActiveHealth);
        // OnUnitKilled is heard once, for the blow that empties health.
        Assert.Equal(new[] { "hero>orc" }, killed);
        // OnUnitDied can come after the kill, so frames run, up to 60, until it is heard.
        GameWorld.RunUntil(() => died.Count > 0, 60);
        Assert.Equal(new[] { "orc" }, died);
        // The single-target strike leaves the neighbouring imp alive.
        Assert.True(At(Relation.Enemy, Slots.FrontLeft).Alive);
    }

    [Fact]
    public void TheChangeTurnButtonPassesTheTurnEachLivingMonsterStrikesAUnitOfTheSquadAndTheTurnComesBackToASquadThatAutoFightMakesStrike()
    {
        // The hero's strike of 400 does 300 and kills the bat at once, leaving two living
        // monsters.
        BattleController battle = NewBattle(Unit("hero", "Front", "", Strike.Replace("40", "400")) + "," + Unit("mage", "FrontLeft"),
            Monster("orc", "Front") + "," + Monster("imp", "FrontLeft") + "," + Monster("bat", "FrontRight"));
        var turns = new List<Relation>();
        var strikes = new List<string>();
        BattleHandler.Instance.OnTurnStarted += turn => turns.Add(turn);
        BattleHandler.Instance.OnSkillPerformed += (c, t, s) => strikes.Add(c.Entity.Name + ">" + t.Entity.Name);
        Perform(At(Relation.Player, Slots.Front), At(Relation.Enemy, Slots.FrontRight));

        // Auto fight is switched on before the turn passes, so the squad strikes on its own when
        // the turn comes back.
        battle.battlePanel.buttonAutoFight.OnPointerClick(null);
        battle.battlePanel.buttonChangeTurn.OnPointerClick(null);
        // Two turn starts are heard: the monsters' turn, then the player's again.
        Assert.True(GameWorld.RunUntil(() => turns.Count == 2, 600));
        Assert.Equal(new[] { Relation.Enemy, Relation.Player }, turns);
        Assert.Equal(Relation.Player, battle.Turn);
        // Strike 0 is the hero's. Strikes 1 and 2 are the monsters', sorted because their order
        // and their targets may vary.
        List<string> monsters = strikes.GetRange(1, 2);
        monsters.Sort();
        Assert.Equal("hero>bat", strikes[0]);
        Assert.Matches("^imp>(hero|mage),orc>(hero|mage)$", string.Join(",", monsters));
        // Two monster strikes of 30 come off the squad's 200 health, whichever units they hit: 200
        // - 60 = 140.
        Assert.Equal(140f, At(Relation.Player, Slots.Front).ActiveHealth + At(Relation.Player, Slots.FrontLeft).ActiveHealth);

        // Strikes 3 and 4 are auto fight's, one for each unit of the squad.
        Assert.True(GameWorld.RunUntil(() => strikes.Count == 5));
        List<string> squad = strikes.GetRange(3, 2);
        squad.Sort();
        Assert.Matches("^hero>(orc|imp),mage>(orc|imp)$", string.Join(",", squad));
    }

    // The player's taps make the hero strike the orc, the orc strikes back on the monsters' turn (the change-turn button
    // shown off meanwhile), the turn comes back and the next strike kills it: the victory, whose close reports the battle;
    // the victory panel shows the report's levels and its Next leads back to the adventure.
    [Fact]
    public void TheHeroStrikesByThePlayersTapsTheOrcStrikesBackAndItsDeathShowsTheVictoryReportedWhoseNextLeadsBackToTheAdventure()
    {
        // A strike of 80 does 60 after the 25% cut, so the orc's 100 health takes two strikes: 40
        // is left after the first.
        BattleController battle = NewBattle(Unit("hero", "Front", "", Strike.Replace("40", "80")), Monster("orc", "Front"));
        // The answer to the battle report, naming the hero's level 2, is queued before the report
        // goes out.
        GameWorld.ServerDocument("10", MapTests.J("{'exp_coef':1,'leveling':[{'uid':'hero','lvl':2,'exp':150,'expmin':100,'expmax':300}]}"));
        BattleSlotBase hero = At(Relation.Player, Slots.Front), orc = At(Relation.Enemy, Slots.Front);
        BattlePanel panel = battle.battlePanel;
        // Taps are tried only once the loading cover has gone.
        Assert.True(GameWorld.RunUntil(() => !LoadingScreen.Instance.parent_fullscreen.activeSelf));     // the cover goes
        StrikeByTaps(hero, orc);
        Assert.True(GameWorld.RunUntil(() => orc.ActiveHealth == 40f));
        // The orc's floating message shows the damage as -60.
        Assert.Equal("-60", ((BattleSlotMonster)orc).helper.messages.GetComponentInChildren<UIPanelMessageItem>(false).textValue.text);

        panel.buttonChangeTurn.OnPointerClick(null);
        // The button stays off through the monsters' turn and comes back with the player's turn.
        Assert.False(panel.buttonChangeTurn.interactable);
        Assert.True(GameWorld.RunUntil(() => battle.Turn == Relation.Player));
        // The orc's 40 does 30 to the hero: 100 - 30 = 70.
        Assert.Equal(70f, hero.ActiveHealth);
        Assert.True(panel.buttonChangeTurn.interactable);

        var ended = new List<Relation>();
        BattleHandler.Instance.OnBattleEnded += winner => ended.Add(winner);
        StrikeByTaps(hero, orc);
        Assert.True(GameWorld.RunUntil(() => panel.animationVictory.gameObject.activeSelf));
        Assert.False(orc.Alive);
        Assert.Equal(new[] { Relation.Player }, ended);
        // Server calls from here on are the ones the victory makes.
        int calls = GameServer.Calls.Count;
        Engine.Run(15);     // the victory plays
        // The button under the victory animation opens the victory panel.
        panel.animationVictory.GetComponentInChildren<UnityEngine.UI.Button>(true).OnPointerClick(null);
        UIPanelVictory victory = BattleScene.self.GetComponentInChildren<UIPanelVictory>(true);
        Assert.True(GameWorld.RunUntil(() => victory.gameObject.activeSelf && victory.GetComponentInChildren<UIPanelVictoryUnit>(false) != null));
        // The first call after the victory carries the report: mode 10 and, for each slot holding
        // a unit, that unit's kills.
        SimpleJSON.JSONNode sent = GameServer.Calls[calls].Value;
        Assert.Equal("10", sent["mode"].Value);
        Assert.Equal(1, sent["notifyBattle"]["units"].Count);     // the slots holding a unit
        Assert.Equal("hero", sent["notifyBattle"]["units"][0]["uid"].Value);
        Assert.Equal("orc", sent["notifyBattle"]["units"][0]["kills"][0]["tId"].Value);
        // The level shown comes from the leveling answer queued above.
        Assert.True(GameWorld.RunUntil(() => victory.GetComponentInChildren<UIPanelVictoryUnit>(false).textLevelValue.text == "2"));

        victory.buttonNext.OnPointerClick(null);
        // The result is stored when Next is pressed, and it is null again once the adventure is
        // back.
        Assert.Equal(BattleCompletionState.Won, R.lastBattleResult.battleCompletionState);
        Assert.True(GameWorld.RunUntil(() => SceneAdventures.self.Active && !SceneBattle.self.Active && BattleScene.self == null));
        Assert.Null(R.lastBattleResult);     // read back by the map's entry
    }

    // The orc kills the squad's only unit on the monsters' turn: the defeat, whose OK leaves the quest for the Map scene.
    [Fact]
    public void ASquadThatAllDiesGetsTheDefeatWhoseOkSendsTheLeaveRequestAndGoesBackToTheMapScene()
    {
        // The orc's 400 does 300, which kills the hero's 100 health in one strike.
        BattleController battle = NewBattle(Unit("hero", "Front"), Monster("orc", "Front", "", Strike.Replace("40", "400")));
        GameObject defeat = battle.battlePanel.animationDefeat.gameObject;
        // Passing the turn lets the orc strike, and the defeat follows without another tap.
        battle.battlePanel.buttonChangeTurn.OnPointerClick(null);
        Assert.True(GameWorld.RunUntil(() => defeat.activeSelf));
        Assert.False(At(Relation.Player, Slots.Front).Alive);
        Assert.Equal(BattleCompletionState.Lost, R.lastBattleResult.battleCompletionState);

        int calls = GameServer.Calls.Count;
        Engine.Run(15);     // the defeat plays
        defeat.GetComponentInChildren<UnityEngine.UI.Button>(true).OnPointerClick(null);
        Assert.True(GameWorld.RunUntil(() => GameServer.Calls.Count > calls));
        // The mode field can list several requests, separated by commas; the leave-failure request
        // must be among them.
        Assert.Contains(((int)AE.RequestMode.LeaveDungeonFailure).ToString(), GameServer.Calls[calls].Value["mode"].Value.Split(','));
        // The current SceneBattle is kept so that a newly loaded one can be told apart from it.
        SceneBattle inMap = SceneBattle.self;
        Assert.True(GameWorld.RunUntil(() => SceneBattle.self != inMap && SceneMap.self != null && SceneMap.self.Active));     // the Map scene loaded anew
        Assert.Null(R.lastBattleResult);     // read back by the map's entry
    }

    [Fact]
    public void DamageIsCutByVitalityHalvedOnABlockDoubledOnACritAndNoneWhenEvadedResistedOrNotProcced()
    {
        // The hero has 200 int, so it always crits; the imp has 200 str, so it always blocks; the
        // bat has 200 dex, so it always evades.
        NewBattle(Unit("hero", "Front", ",'int':200") + "," + Unit("mage", "FrontLeft"),
            Monster("orc", "Front") + "," + Monster("imp", "FrontLeft", ",'str':200") + "," + Monster("bat", "FrontRight", ",'dex':200"));
        BattleSlotBase hero = At(Relation.Player, Slots.Front), mage = At(Relation.Player, Slots.FrontLeft);
        BattleSlotBase orc = At(Relation.Enemy, Slots.Front), imp = At(Relation.Enemy, Slots.FrontLeft), bat = At(Relation.Enemy, Slots.FrontRight);
        var heard = new List<(string, float, SkillPerformFlag)>();
        // Only the outcome flags are kept, so other flags on an event don't change the comparison.
        const SkillPerformFlag outcome = SkillPerformFlag.Crit | SkillPerformFlag.Blocked | SkillPerformFlag.Evaded | SkillPerformFlag.Resisted | SkillPerformFlag.Proc;
        BattleHandler.Instance.OnActionPerformed += (c, t, a, flag, value) => heard.Add((t.Entity.Name, value, flag & outcome));

        // Trace for the orc's 100 health: the mage's 30 leaves 70, and the hero's crit of 60
        // leaves 10. The prch 0 strike, the immunity and the strike that is resisted deal nothing,
        // so 10 remains. The imp blocks and loses 20 (half of 40); the bat evades and loses 0.
        Apply(mage, orc, Strike);
        Apply(hero, orc, Strike);
        Apply(mage, imp, Strike);
        Apply(mage, bat, Strike);
        // With 'prch':0 the strike deals 0 and is heard flagged Proc.
        Apply(mage, orc, Strike.Replace("'power'", "'prch':0,'power'"));
        // The imp gives the orc strike immunity for two turns. The blessing itself is heard with
        // value 0 and no outcome flag, and the next strike is Resisted.
        Apply(imp, orc, "{'stype':'Blessing','eff':'Immunity','sta':'Immunity_Strike','rate':'UNDEFINED','duration':'TwoTurns','acp':'ApplyImmediate','target':'Selected','relation':'Friendly'}");
        Apply(hero, orc, Strike);

        Assert.Equal(new[] { ("orc", -30f, SkillPerformFlag.None), ("orc", -60f, SkillPerformFlag.Crit), ("imp", -20f, SkillPerformFlag.Blocked),
            ("bat", 0f, SkillPerformFlag.Evaded), ("orc", 0f, SkillPerformFlag.Proc), ("orc", 0f, SkillPerformFlag.None), ("orc", 0f, SkillPerformFlag.Resisted) }, heard);
        Assert.Equal(10f, orc.ActiveHealth);
        Assert.Equal(80f, imp.ActiveHealth);
        Assert.Equal(100f, bat.ActiveHealth);
    }

    [Fact]
    public void APoisonIsAddedThenHurtsOnEachOfItsTwoTurnsAndIsRemovedWhenItsDurationEnds()
    {
        NewBattle(Unit("hero", "Front"), Monster("orc", "Front"));
        BattleSlotBase hero = At(Relation.Player, Slots.Front), orc = At(Relation.Enemy, Slots.Front);
        var heard = new List<string>();
        BattleHandler.Instance.OnEffectAdded += (e, t) => heard.Add("added to " + t.Entity.Name);
        BattleHandler.Instance.OnEffectPerformed += e => heard.Add("performed");
        BattleHandler.Instance.OnEffectRemoved += (e, t) => heard.Add("removed from " + t.Entity.Name);

        // A Curse lasting two turns: applying it adds the effect but deals no damage yet.
        Apply(hero, orc, Strike.Replace("Strike", "Curse").Replace("'power'", "'duration':'TwoTurns','power'"));
        Assert.Equal(100f, orc.ActiveHealth);
        Assert.Single(orc.effects);
        // The effect is listed on the slot and also shown in the monster's effects helper.
        Assert.Single(orc.AsMonster.helper.effectsHelper.items);

        var health = new List<float>();
        for (int turn = 0; turn < 3; turn++)
        {
            // Each updateTurns ticks the effect once, for 30: 100 to 70 to 40. The third call
            // deals nothing, and by then the effect has been removed.
            orc.updateTurns();
            health.Add(orc.ActiveHealth);
        }
        Assert.Equal(new[] { 70f, 40f, 40f }, health);
        Assert.Empty(orc.effects);
        Assert.Equal(new[] { "added to orc", "performed", "performed", "removed from orc" }, heard);
    }

    [Fact]
    public void AMonstersOnDeathPerkStrikesEveryUnitWhenAnAllyDiesButNotBefore()
    {
        // 'accl' ties the perk to the OnDeath of its Allies: when a monster on the imp's side
        // dies, it strikes all enemies for 40.
        const string rage = "{'type':'Perk','stype':'Strike','eff':'Damage','sta':'HP','rate':'UNDEFINED','target':'All','relation':'Enemy','power':{'fix':true,'val':40},"
            + "'accl':[{'trigger':'OnDeath','tgt':'Allies'}]}";
        NewBattle(Unit("hero", "Front") + "," + Unit("mage", "FrontLeft"),
            Monster("orc", "Front") + "," + Monster("imp", "FrontLeft", ",'perks':[{'name':'rage','actions':[" + rage + "]}]"));
        BattleSlotBase hero = At(Relation.Player, Slots.Front), mage = At(Relation.Player, Slots.FrontLeft), orc = At(Relation.Enemy, Slots.Front);
        var conditional = new List<string>();
        // Only actions flagged Conditional are recorded.
        BattleHandler.Instance.OnActionPerformed += (c, t, a, flag, value) => {
            if ((flag & SkillPerformFlag.Conditional) != 0) conditional.Add(c.Entity.Name + ">" + t.Entity.Name);
        };

        // The orc survives this 30, so the perk stays silent and the hero keeps 100.
        Apply(hero, orc, Strike);
        Assert.Empty(conditional);
        Assert.Equal(100f, hero.ActiveHealth);

        // 300 kills the orc. The imp's perk then hits the hero and the mage for 30 each (40 less
        // 25%).
        Apply(hero, orc, Strike.Replace("40", "400"));
        Assert.False(orc.Alive);
        Assert.Equal(new[] { "imp>hero", "imp>mage" }, conditional);
        Assert.Equal(70f, hero.ActiveHealth);
        Assert.Equal(70f, mage.ActiveHealth);
    }

    [Fact]
    public void AMonsterCastsOnlyOnceCooledDownAndItsWeakStrikeFromTheLeftFlankNeverReachesTheRightFlank()
    {
        // The imp's skill targets AllFrontWeak instead of Selected.
        string flankStrike = Strike.Replace("'Selected'", "'AllFrontWeak'");
        BattleController battle = NewBattle(Unit("hero", "Front") + "," + Unit("ranger", "FrontRight"),
            Monster("orc", "Front") + "," + Monster("imp", "FrontLeft", "", flankStrike));
        BattleSlotBase hero = At(Relation.Player, Slots.Front), ranger = At(Relation.Player, Slots.FrontRight);
        BattleSlotBase orc = At(Relation.Enemy, Slots.Front), imp = At(Relation.Enemy, Slots.FrontLeft);
        // Before any turn update, no monster is ready to cast.
        Assert.Null(battle.AllSlots.FindCaster(Relation.Enemy));

        // One turn update of the imp makes it the caster. Asked twenty times, the caster and its
        // target are the same each time: the hero at Front.
        imp.updateTurns();
        for (int i = 0; i < 20; i++)
        {
            Assert.Same(imp, battle.AllSlots.FindCaster(Relation.Enemy));
            Assert.Same(hero, battle.AllSlots.FindSelectedTarget(imp));
        }

        // Once the hero is dead, the imp's target moves to the ranger at FrontRight.
        Apply(orc, hero, Strike.Replace("40", "400"));
        Assert.Same(ranger, battle.AllSlots.FindSelectedTarget(imp));
    }

    [Fact]
    public void AFallenHeroAndAFallenOrcRiseAgainWithFullHealth()
    {
        // Both the cleric and the shaman carry this ResurrectSlot7 blessing as their skill.
        const string raise = "{'stype':'Blessing','eff':'ResurrectSlot7','rate':'UNDEFINED','target':'Selected','relation':'Friendly'}";
        BattleController battle = NewBattle(Unit("hero", "Front") + "," + Unit("cleric", "FrontLeft", "", raise),
            Monster("orc", "Front") + "," + Monster("shaman", "FrontLeft", "", raise));
        BattleSlotBase hero = At(Relation.Player, Slots.Front), cleric = At(Relation.Player, Slots.FrontLeft);
        BattleSlotBase orc = At(Relation.Enemy, Slots.Front), shaman = At(Relation.Enemy, Slots.FrontLeft);
        var revived = new List<string>();
        BattleHandler.Instance.OnUnitRevived += u => revived.Add(u.Entity.Name);
        // Strikes of 300 fell both fronts before the revivals.
        Apply(orc, hero, Strike.Replace("40", "400"));
        Apply(hero, orc, Strike.Replace("40", "400"));
        Assert.False(hero.Alive);
        Assert.False(orc.Alive);

        // Each comes back with the full 100 health, in the same slot.
        Perform(cleric, hero);
        Perform(shaman, orc);

        Assert.True(hero.Alive);
        Assert.Equal(100f, hero.ActiveHealth);
        Assert.True(orc.Alive);
        Assert.Equal(100f, orc.ActiveHealth);
        Assert.Same(orc, battle.AllSlots.WithRelation(Relation.Enemy).AtSlot(Slots.Front));
        Assert.Contains("hero", revived);
        Assert.Contains("orc", revived);
    }
}

/*
 * Runs a turn-based battle scene as a single MonoBehaviour reachable through the static Instance.
 * setBattleInfo stores the BattleInfo, optionally loads a location pack, then calls back; the
 * Initialize methods spawn slot objects and register each through AddUnit and SetUnit, which keep
 * Units and raise BattleHandler unit events. BeginTurn snapshots the acting side's living units,
 * and performNextSkill makes them act one at a time; OnSkillPerformed either ends the battle or
 * starts the next one, and ChangeTurn flips the side. Player input goes through SelectCaster,
 * SelectTarget and SelectItem, which share the SelectedObject and SelectedItem state. Start
 * subscribes to BattleHandler.Instance, so that handler must exist before Start and OnDestroy run.
 */
using UnityEngine;
using System.Collections.Generic;
using Saga.Database;
using Saga.Common;
using System;
using Saga;

/// <summary>
/// Awake publishes this component as Instance and OnDestroy clears it, so whichever controller woke
/// last is the one every static helper reads.
/// </summary>
public class BattleController : MonoBehaviour {
    //external data
    public BattleInfo battle;

    [HideInInspector]
    public SpriteManager   spriteManager;

    [HideInInspector]
    public BattleScene     battleScene;

    [HideInInspector]
    public BattlePackSelector packSelector;
    
    //battle panel
    public BattlePanel battlePanel;

    //battle logic
    public BattleMode Mode = BattleMode.NON_INTERACTIVE;
    
    //wave controller
    public int currentWave;

    //prefabs
    public GameObject slotPrefab;
    /// <summary>
    /// Prefab instantiated by spawnMonster; slotPrefab above is the one spawnUnit instantiates.
    /// </summary>
    public GameObject slotMonster;

    //external things
    public GameObject[] friendlyUnitsSlots;
    public GameObject[] hostileUnitsSlots;

    /// <summary>
    /// Five monster parents indexed 0 to 4 (FIRST through EXTRA); spawnMonster refuses to spawn
    /// when fewer than five are set, and InitializeEnemies detaches their old children first.
    /// </summary>
    public GameObject[] hostileMonstersSlots;
    /// <summary>
    /// Alternate monster positions with the same indexing, read by getPositionForUnitAndSlot when a
    /// monster's skin options ask for the alternative position set.
    /// </summary>
    public GameObject[] hostileMonstersSlots2;

    public DbPrefabs trails;

    [HideInInspector]
    public float timeSinceTurnChanged = 0f;

    //external controlls
    [HideInInspector]
    public int editorOnlyTabIndex;

    //available slots on both sides
    public List<BattleSlotBase> Units = new List<BattleSlotBase>();

    /// <summary>
    /// Side whose turn it is; ChangeTurn toggles it between PLAYER and ENEMY.
    /// </summary>
    public Relation Turn = Relation.PLAYER;

    /// <summary>
    /// Turn limit in seconds: with 100, an interactive turn passes once more than 100 unpaused
    /// seconds have accumulated.
    /// </summary>
    public float timeMaxPerTurn = 100;

    public Color enemySelected = new Color(1.0f, 0.5f, 1.0f, 0.5f);
    public Color enemyDeselected = new Color(1.0f, 1.0f, 1.0f, 0.5f);
    public Color enemyBuff = new Color(0.0f, 1.0f, 0.0f, 0.5f);
    public Color enemyDebuff = new Color(0.0f, 1.0f, 0.5f, 0.5f);
    public Color enemyAttack = new Color(1.0f, 0.0f, 0.0f, 0.5f);
    public Color enemyDead = new Color(0.0f, 1.0f, 0.0f, 0.5f);

    public Color unitSelected = new Color(1.0f, 0.5f, 1.0f, 0.5f);
    public Color unitDeselected = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    public Color unitBuff = new Color(0.0f, 1.0f, 0.0f, 0.5f);
    public Color unitDebuff = new Color(0.0f, 1.0f, 0.5f, 0.5f);
    public Color unitAttack = new Color(1.0f, 0.0f, 0.0f, 0.5f);
    public Color unitDead = new Color(0.0f, 1.0f, 0.0f, 0.5f);

    /// <summary>
    /// The float literal keeps this a float division, so it is 0.125 and not the integer result 0.
    /// </summary>
    public float timeForAnimationMoveBack = 1f / 8;

    [HideInInspector]
    public bool isGamePaused = true;

    /// <summary>
    /// Ordered so that position i maps to slotToIndex result i; InitializeEnemies reads entries 0
    /// to 4, so all five must stay.
    /// </summary>
    public Slots[] listSlots = new Slots[] { Slots.FIRST, Slots.SECOND, Slots.THIRD, Slots.FOURTH, Slots.EXTRA };



    private InventoryItemInfo _SelectedItem = null;

    public BattleController() : base() {
    }

    /// <summary>
    /// Unity calls Awake before any Start, so other scripts can reach Instance from their own
    /// Start.
    /// </summary>
    void Awake() {
        Instance = this;
    }

    public static BattleController Instance { get; set; }
    /// <summary>
    /// Returns null when no controller is alive, for example after OnDestroy cleared Instance.
    /// </summary>
    public static BattleInfo CurrentBattleInfo {
        get {
            if (Instance != null)
                return Instance.battle;
            else
                return null;
        }
    }

    /// <summary>
    /// Only SelectedObject is stored; the getter reads the BattleSlotBase component back from it,
    /// and assigning null clears the selection.
    /// </summary>
    public BattleSlotBase SelectedSlot {
        get {
            return SelectedObject != null ? SelectedObject.GetComponent<BattleSlotBase>() : null;
        }

        set {
            SelectedObject = value != null ? value.gameObject : null;
        }
    }

    public GameObject SelectedObject = null;

    public InventoryItemInfo SelectedItem {
        get {
            return _SelectedItem;
        }

        set {
            _SelectedItem = value;
        }
    }

    /// <summary>
    /// Builds a new BattleSlots from Units on every read, so filters chained on it never change
    /// Units.
    /// </summary>
    public BattleSlots RawSlots {
        get {
            var slots = new BattleSlots();
            foreach (var s in Units) {
                slots.Append(s);
            }

            return slots;
        }
    }

    /// <summary>
    /// Each read copies Units in list order into a fresh BattleSlots, so the filtering chains used
    /// throughout the class leave Units unchanged, at the price of one pass over Units per access.
    /// </summary>
    public BattleSlots AllSlots {
        get {
            var slots = new BattleSlots();
            foreach (var s in Units) {
                slots.Append(s);
            }

            return slots;
        }
    }

    // Use this for initialization
    void Start() {
        // These subscriptions route finished skills and player target choices back into the turn
        // flow, and the panel's skip button ends the current turn at once.
        BattleHandler.Instance.OnSkillPerformed += OnSkillPerformed;
        BattleHandler.Instance.OnTargetSelected += OnTargetSelected;
        battlePanel.OnPushedSkip += ChangeTurn;
    }

    void OnDestroy() {
        BattleHandler.Instance.OnSkillPerformed -= OnSkillPerformed;
        BattleHandler.Instance.OnTargetSelected -= OnTargetSelected;
        // Clearing Instance makes CurrentBattleInfo return null once this controller is gone.
        Instance = null;
    }

    // Update is called once per frame, do not write smth. in this method!!!!!
    void Update() {
        // No turn time accumulates while paused. The timeout event is raised for the side that is
        // losing its turn before ChangeTurn runs, and the BeginTurn inside ChangeTurn resets the
        // timer to zero.
        if (!isGamePaused) {
            timeSinceTurnChanged += Time.deltaTime;

            if (timeSinceTurnChanged > timeMaxPerTurn && Mode == BattleMode.INTERACTIVE) {
                BattleHandler.Instance.callTurnTimeOut(Turn);

                ChangeTurn();
            }
        }
    }

    /// <summary>
    /// The Unity object check skips music when no UI pack is loaded; otherwise general background
    /// music starts first and then the pack's own music.
    /// </summary>
    public void playMusic() {
        if (Instance.packSelector.currentUIPack) {
            BackgroundMusic.Play();
            Instance.packSelector.currentUIPack.playMusic();
        }
    }

    public void stopMusic() {
        if (Instance.packSelector.currentUIPack) {
            Instance.packSelector.currentUIPack.stopMusic();
        }
    }

    /// <summary>
    /// Spawns a fresh player slot for FIRST to FOURTH, binds up to four UnitInfo entries from
    /// battle.PlayerUnits to the slots their Slot names, empties the slots no unit claimed, then
    /// runs two effect passes over the bound units. Returns false, leaving later units unbound,
    /// when a unit names a slot that has no spawned object.
    /// </summary>
    public bool InitializePlayerUnits() {
        if (battle == null) {
            GameConsole.LogError("IScene.userData doesn't contain valid BattleInfo data!");

            return false;
        }

        // A new list means GetUnit below finds only the slots spawned here, not anything
        // registered earlier.
        Units = new List<BattleSlotBase>();

        //to determine which slots didn't get unit entity
        foreach (var slot in listSlots) {
            // spawnUnit accepts indexes 0 to 3 only, so EXTRA would just log a warning and return
            // null.
            if (slot == Slots.EXTRA)
                continue;

            var battleUnit = spawnUnit(Relation.PLAYER, slot);
            if (battleUnit != null) {
                AddUnit(battleUnit);
            }
        }

        List<Slots> slots = new List<Slots>();

        // With six player units only the first four in list order are bound; the rest are ignored.
        var count = Mathf.Min(4, battle.PlayerUnits.Count);
        var allUnitsInBattle = new BattleSlots();

        for (int i = 0; i < count; ++i) {
            UnitInfo unit = battle.PlayerUnits[i];

            BattleSlotBase battleUnit = GetUnit(Relation.PLAYER, unit.Slot);
            if (battleUnit != null) {
                // Each equipped item gets whatever the inventory lookup by its Id returns as user
                // data.
                foreach (var eq in unit.EquippedItems) {
                    var invItem = battle.PlayerItems.findById(eq.Id);

                    eq._userData = invItem;
                }

                // Setting Entity and then registering again makes SetUnit remove this same object
                // and add it back, so it is initialized with the unit data rather than with the
                // Entity the fresh spawn carried.
                battleUnit.Entity = unit;

                AddUnit(battleUnit);

                slots.Add(unit.Slot);

                allUnitsInBattle.Append(battleUnit);
            }
            else {
                // Reached when a unit's Slot has no spawned player object, which includes EXTRA or
                // any slot whose spawn failed.
                GameConsole.LogError("Didn't found unit at slot " + unit.Slot.ToString());
                return false;
            }
        }

        // Slots that no unit claimed are marked empty; EXTRA was never spawned for players, so
        // GetUnit returns null for it and nothing happens.
        foreach (var slot in listSlots) {
            if (!slots.Contains(slot)) {
                var battleUnit = GetUnit(Relation.PLAYER, slot);
                if (battleUnit != null) {
                    battleUnit.setEmpty();
                }
            }
        }



        // The first pass finishes for every bound unit before the second begins, so global effects
        // are applied only after all perks and equipment are in place.
        foreach(var unit in allUnitsInBattle) {
            unit.inintializePerksAndEquippment(allUnitsInBattle);
        }

        foreach(var unit in allUnitsInBattle) {
            unit.applyGlobalEffects(allUnitsInBattle, battle.PersistentPlayerActions);
        }

        return true;
    }

    /// <summary>
    /// Same flow as the player version for the ENEMY side, but Units is not replaced, so enemy
    /// slots join the player slots already registered, and no perk or equipment passes run. EXTRA
    /// stays in the loop, where spawnUnit warns and returns null.
    /// </summary>
    public bool InitializeEnemyUnits() {
        if (battle == null) {
            GameConsole.LogError("IScene.userData doesn't contain valid BattleInfo data!");

            return false;
        }

        //to determine which slots didn't get unit entity
        foreach (var slot in listSlots) {
            var battleUnit = spawnUnit(Relation.ENEMY, slot);
            // Unity's implicit bool check on the component, true only for a live object.
            if (battleUnit) {
                AddUnit(battleUnit);
            }
        }

        List<Slots> slots = new List<Slots>();

        // Equivalent to the minimum of the enemy count and 4: seven enemies bind only the first
        // four.
        int count = battle.EnemyUnits.Count < 4 ? battle.EnemyUnits.Count : 4;
        for (int i = 0; i < count; ++i) {
            var unit = battle.EnemyUnits[i];

            BattleSlotBase battleUnit = GetUnit(Relation.ENEMY, unit.Slot);
            if (battleUnit != null) {
                battleUnit.Entity = unit;

                AddUnit(battleUnit);

                slots.Add(unit.Slot);
            }
            else {
                GameConsole.LogError("Didn't found unit at slot " + unit.Slot.ToString());
                return false;
            }
        }

        foreach (var slot in listSlots) {
            if (!slots.Contains(slot)) {
                var battleUnit = GetUnit(Relation.ENEMY, slot);
                if (battleUnit != null) {
                    battleUnit.setEmpty();
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Rebuilds all five monster positions: each slot with a MonsterInfo gets a spawned monster
    /// bound to it, every other slot gets a spawned monster marked empty, and then the bound
    /// monsters initialize perks against the living slots of all registered units, players
    /// included.
    /// </summary>
    public bool InitializeEnemies(MonsterInfoList monsters) {
        if (battle == null) {
            GameConsole.LogError("IScene.userData doesn't contain valid BattleInfo data!");

            return false;
        }

        // DetachChildren unparents the previous monster objects without destroying them, so each
        // hostile parent only holds what is spawned below.
        foreach(var slot in hostileMonstersSlots) {
            slot.transform.DetachChildren();
        }

        var allUnitsInBattle = new BattleSlots();
        // The bound is fixed at 5, matching the five entries of listSlots.
        for (int i = 0; i < 5; ++i) {
            var slot = listSlots[i];
            var mon = monsters.findBySlot(slot);

            if (mon != null) {
                var battleUnit = spawnMonster(mon.Slot);
                if (battleUnit) {
                    battleUnit.Entity = mon;

                    AddUnit(battleUnit);

                    allUnitsInBattle.Append(battleUnit);
                }
            }
            else {
                var battleUnit = spawnMonster(slot);
                if (battleUnit) {
                    battleUnit.setEmpty();
                    AddUnit(battleUnit);
                }
            }
        }

        // Built after every monster is registered, so perk setup sees the complete field of both
        // sides.
        var listSlotsForBattle = Instance.AllSlots.Alive();


        // now lets initialize their perks
        foreach(var monster in allUnitsInBattle) {
            monster.inintializePerksAndEquippment(listSlotsForBattle);
        }


        return true;
    }

    /// <summary>
    /// Registers the unit at its own Relation and Slot; null is ignored.
    /// </summary>
    public void AddUnit(BattleSlotBase battleUnit) {
        if (battleUnit != null)
            SetUnit(battleUnit.Relation, battleUnit.Slot, battleUnit);
    }

    /// <summary>
    /// Any occupant at this relation and slot is removed first, even the same object, and is then
    /// deactivated. The unit is then appended, announced as added, initialized with its Entity and
    /// the balance data, activated again and announced as initialized; listeners therefore see the
    /// added event before initialization.
    /// </summary>
    public void SetUnit(Relation relation, Slots slot, BattleSlotBase battleUnit) {
        RemoveUnit(relation, slot);

        if (battleUnit != null) {
            battleUnit.Slot = slot;
            battleUnit.Relation = relation;

            Units.Add(battleUnit);

            BattleHandler.Instance.callUnitAdded(battleUnit);
            battleUnit.Initialize(battleUnit.Entity, BalanceAsset.Instance);
            battleUnit.gameObject.SetActive(true);

            BattleHandler.Instance.callUnitInitialized(battleUnit);
        }
    }

    /// <summary>
    /// The deinitialized event fires while the unit is still listed and active, and the removed
    /// event fires after; the object is deactivated, not destroyed.
    /// </summary>
    public void RemoveUnit(BattleSlotBase battleUnit) {
        if (battleUnit != null) {
            BattleHandler.Instance.callUnitDeinitialized(battleUnit);

            Units.Remove(battleUnit);

            battleUnit.gameObject.SetActive(false);

            BattleHandler.Instance.callUnitRemoved(battleUnit);
        }
    }

    /// <summary>
    /// Linear scan in list order; the first unit with a matching slot and relation wins, and null
    /// means none.
    /// </summary>
    public BattleSlotBase GetUnit(Relation relation, Slots slot) {
        foreach (var unit in Units) {
            if (unit.Slot == slot && unit.Relation == relation) {
                return unit;
            }
        }

        return null;
    }

    public void RemoveUnit(Relation relation, Slots slot) {
        var battleUnit = AllSlots.WithRelation(relation).AtSlot(slot);
        if (null != battleUnit) {
            RemoveUnit(battleUnit);
        }
    }

    /// <summary>
    /// The second slot is passed along so that, when it holds no unit, the first unit can still
    /// move into it.
    /// </summary>
    public void SwapUnits(Slots firstSlot, Slots secondSlot, Relation relation) {
        BattleSlotBase firstBattleSlot = GetUnit(relation, firstSlot);
        BattleSlotBase secondBattleSlot = GetUnit(relation, secondSlot);
        SwapUnits(firstBattleSlot, secondBattleSlot, secondSlot);
    }

    /// <summary>
    /// Only the Slot values change here, with a slot-changed event for each unit; transforms are
    /// left to the event listeners. With no second unit, the first takes secondSlot, which is NONE
    /// by default. A null first unit does nothing.
    /// </summary>
    public void SwapUnits(BattleSlotBase firstBattleSlot, BattleSlotBase secondBattleSlot, Slots secondSlot = Slots.NONE) {
        if (firstBattleSlot != null) {
            if (secondBattleSlot != null) {
                var tmp = firstBattleSlot.Slot;
                firstBattleSlot.Slot = secondBattleSlot.Slot;
                secondBattleSlot.Slot = tmp;

                BattleHandler.Instance.callUnitSlotChanged(firstBattleSlot, firstBattleSlot.Slot);
                BattleHandler.Instance.callUnitSlotChanged(secondBattleSlot, secondBattleSlot.Slot);
            }
            else {
                firstBattleSlot.Slot = secondSlot;
                BattleHandler.Instance.callUnitSlotChanged(firstBattleSlot, firstBattleSlot.Slot);
            }
        }
    }

    /// <summary>
    /// Swaps the slots, the parents and the world positions without any events; both arguments must
    /// be non-null. For monsters at FIRST and SECOND, the first ends up at SECOND, under the
    /// other's parent, at the position for index 1 (or the alternate set's).
    /// </summary>
    public void SwapUnitsNoEvents(BattleSlotBase battleSlotFrom, BattleSlotBase battleSlotTo) {
        var tmp = battleSlotFrom.Slot;
        battleSlotFrom.Slot = battleSlotTo.Slot;
        battleSlotTo.Slot = tmp;

        var fromBattleSlotParent = battleSlotFrom.transform.parent;
        var toBattleSlotParent = battleSlotTo.transform.parent;

        battleSlotFrom.transform.SetParent(toBattleSlotParent);
        battleSlotTo.transform.SetParent(fromBattleSlotParent);

        var fromBattleSlotPosition = battleSlotFrom.transform.position;
        var fromBattleSlotNewPosition = getPositionForUnitAndSlot(battleSlotFrom, battleSlotFrom.Slot);

        var toBattleSlotPosition = battleSlotTo.transform.position;
        var toBattleSlotNewPosition = getPositionForUnitAndSlot(battleSlotTo, battleSlotTo.Slot);

        battleSlotFrom.transform.position = fromBattleSlotNewPosition;
        battleSlotTo.transform.position = toBattleSlotNewPosition;
    }

    /// <summary>
    /// The ended event goes out for the old side before Turn flips, then BeginTurn starts the new
    /// side.
    /// </summary>
    public void ChangeTurn() {
        EndTurn();
        Turn = Turn == Relation.PLAYER ? Relation.ENEMY : Relation.PLAYER;
        BeginTurn();
    }

    public void EndTurn() {
        BattleHandler.Instance.callTurnEnded(Turn);
    }

    /// <summary>
    /// Each hostile non-empty slot is cast to BattleSlotMonster; only spawnMonster sets the HOSTILE
    /// fraction, which the cast relies on. Sorting orders and input priorities are refreshed before
    /// the first turn begins.
    /// </summary>
    void OnMonstersPlaced() {
        var listOfMonsters = AllSlots.AllNotEmpty().WithFraction(Fractions.HOSTILE);

        foreach (BattleSlotMonster monster in listOfMonsters) {
            monster.updateSortingOrders();
            monster.updateInputPriority();
        }

        BeginTurn();
    }



    /// <summary>
    /// Sets the field directly and also calls the unit's own setter with the same value.
    /// </summary>
    public void SetUnitCooldown(BattleSlotBase unit, int cooldown) {
        unit.ActualCooldown = cooldown;

        unit.setActualCooldown(cooldown);
    }

    // the side's units that have not acted yet this turn, and the one acting by itself
    BattleSlots turnCasters = new BattleSlots();
    BattleSlotBase turnCaster;

    /// <summary>
    /// Resets the turn timer and snapshots the non-empty living units of the acting side into
    /// turnCasters, calling updateTurns on each. On the enemy side, the charge bar's cooldown is
    /// reduced by the number of casters and, when that reports true, the next monster is charged.
    /// Enemy turns, and player turns with auto fight on, run on their own; otherwise the player
    /// acts through selection.
    /// </summary>
    public void BeginTurn() {
        timeSinceTurnChanged = 0f;
        turnCasters = AllSlots.AllNotEmptyAndAlive().WithRelation(Turn);
        foreach (var unit in turnCasters) {
            unit.updateTurns();
        }

        if (isGamePaused) {
            isGamePaused = false;
            // On the first turn only, the charge bar starts from the living enemy units and the
            // battle-started event fires before the first turn-started event.
            battlePanel.panelChargeBar.resetActualChargeCount(AllSlots.AllNotEmptyAndAlive().WithRelation(Relation.ENEMY));
            BattleHandler.Instance.callBattleStarted(Turn);
        }

        BattleHandler.Instance.callTurnStarted(Turn);

        if (Turn == Relation.ENEMY && battlePanel.panelChargeBar.decreaseChargeCooldown(turnCasters.Count)) {
            battlePanel.panelChargeBar.chargeNextMonster(turnCasters);
        }

        if (Turn == Relation.ENEMY || PlayerInfo.sharedInstance.settings.autoFight) {
            performNextSkill();
        }
    }

    // the next unit of the side that can act does so by the monsters' choosers; none left, the turn passes (on the next
    // frame: with auto fight on and no side able to act, turns do not pass within one another)
    void performNextSkill() {
        turnCaster = turnCasters.FindCaster(Turn);
        if (turnCaster == null) {
            Invoke("ChangeTurn", 0f);
            return;
        }

        // Removed before acting, so the call back from OnSkillPerformed picks a different caster
        // or finds none.
        turnCasters.Remove(turnCaster);
        BattleSlotBase selected = null;
        // The targeting helper fills selected through ref alongside the list of affected targets.
        var targets = AllSlots.FindAffectedTargetsForAMonster(turnCaster, turnCaster.ActiveSkill, ref selected);
        turnCaster.performSkill(turnCaster.ActiveSkill, targets, selected);
    }

    // the input taken while the skill was performed comes back; a side left without a living unit ends the battle (its
    // turn: the side that won), else the side's next unit acts
    void OnSkillPerformed(BattleSlotBase caster, BattleSlotBase target, SkillInfo skill) {
        InputLayers.setLayerActivity(0, true);
        BattleSlots alive = AllSlots.AllNotEmptyAndAlive();
        if (alive.WithRelation(Relation.ENEMY).Count == 0 || alive.WithRelation(Relation.PLAYER).Count == 0) {
            BattleHandler.Instance.callBattleEnded(alive.WithRelation(Relation.PLAYER).Count > 0 ? Relation.PLAYER : Relation.ENEMY);
        }
        else if (caster == turnCaster) {
            performNextSkill();
        }
    }

    // the target that the player chose for the selected unit: it performs its active skill on the targets that follow
    void OnTargetSelected(BattleSlotBase caster, BattleSlotBase target) {
        // A null caster comes from SelectItemTarget, which raises the same event, so item use
        // performs no skill here.
        if (caster != null) {
            caster.performSkill(caster.ActiveSkill, AllSlots.FindAffectedTargets(caster, target, false), target);
        }
    }

    public void ReBeginTurnByMonsters() {
    }

    /// <summary>
    /// Stores the data, caches the sibling components and keeps the callback for OnPackLoaded. A
    /// pack change is requested only when a direct child named "pack" exists and Mode is
    /// NON_INTERACTIVE; otherwise OnPackLoaded, and with it the callback, runs before this method
    /// returns.
    /// </summary>
    public void setBattleInfo(BattleInfo bInfo, BattlePackSelector.Handler finishedCallback) {
        battle = bInfo;
        spriteManager = GetComponent<SpriteManager>();
        battleScene   = GetComponent<BattleScene>();

        savedFinishedCallback = finishedCallback;

        Transform main = transform.FindChild("pack");
        if (main != null) {
            // WorldMap case
            if (Mode == BattleMode.NON_INTERACTIVE) {
                packSelector = main.GetComponent<BattlePackSelector>();
                packSelector.changePack(bInfo.LocationSkin, OnPackLoaded);
            }
            else {
                OnPackLoaded();
            }
        }
        else {
            OnPackLoaded();
        }
    }

    /// <summary>
    /// Kept in a field because OnPackLoaded is passed as a handler that takes no arguments.
    /// </summary>
    BattlePackSelector.Handler savedFinishedCallback;

    /// <summary>
    /// Music plays only when the R.Music setting is on; the caller's callback runs after that, when
    /// one was given.
    /// </summary>
    void OnPackLoaded() {
        if (R.Music)
            playMusic();

        if (savedFinishedCallback != null) {
            savedFinishedCallback();
        }
    }
    /// <summary>
    /// Pushes a "fade" input layer and disables layer 0 while a fade runs; OnFadeFinished pops that
    /// layer again, so each start needs one finish.
    /// </summary>
    private void OnFadeStarted() {
        Input2D.Instance.Push("fade");
        Input2D.Instance.setLayerActivity(0, false);
    }

    private void OnFadeFinished() {
        Input2D.Instance.Pop();
    }
    /// <summary>
    /// Maps FIRST to EXTRA onto 0 to 4 in listSlots order; NONE or any combination of flags returns
    /// -1, which the spawn methods reject.
    /// </summary>
    public int slotToIndex(Slots slot) {
        switch (slot) {
        case Slots.FIRST: { return 0; }
        case Slots.SECOND: { return 1; }
        case Slots.THIRD: { return 2; }
        case Slots.FOURTH: { return 3; }
        case Slots.EXTRA: { return 4; }
        }

        return -1;
    }

    /// <summary>
    /// Creates an unregistered player or enemy slot under the parent for its index (0 to 3 only),
    /// scaled to 0.02 and anchored at zero. For example, SECOND on the PLAYER side is named
    /// "DEFAULT-PLAYER-SECOND". The caller must still pass the result to AddUnit, and null is
    /// returned after any failed check.
    /// </summary>
    public BattleSlotBase spawnUnit(Relation relation, Slots slot) {
        int index = slotToIndex(slot);
        if (index < 0 || index > 3) {
            GameConsole.LogWarningFormat("Wrong unit slot index! {0}/{1}", slot, index);
            return null;
        }

        if (friendlyUnitsSlots.Length < 3) {
            GameConsole.LogError("Friendly units slots not set!");
            return null;
        }

        if (hostileUnitsSlots.Length < 3) {
            GameConsole.LogError("Hostile units slots not set!");
            return null;
        }

        var parentUnitObject = relation == Relation.PLAYER ? friendlyUnitsSlots[index] : hostileUnitsSlots[index];
        if (parentUnitObject == null) {
            GameConsole.LogError("Couldn't find unit parent object!");
            return null;
        }

        if (slotPrefab == null) {
            GameConsole.LogError("Slot prefab not set!");
            return null;
        }

        var slotObject = GameObject.Instantiate(slotPrefab) as GameObject;
        slotObject.transform.SetParent(parentUnitObject.transform);
        slotObject.transform.localScale = new Vector3(0.02f, 0.02f, 1f);
        (slotObject.transform as RectTransform).anchoredPosition = Vector2.zero;

        slotObject.name = Fractions.DEFAULT.ToString() + "-" + relation.ToString() + "-" + slot.ToString();

        var slotBattle = slotObject.GetComponent<BattleSlotBase>();
        if (slotBattle == null) {
            GameConsole.LogError("Slot prefab doesn't have a battle slot!");
            return null;
        }
        
        slotBattle.Slot = slot;
        slotBattle.Relation = relation;
        slotBattle.Fraction = Fractions.DEFAULT;

        return slotBattle;
    }

    /// <summary>
    /// Creates an unregistered ENEMY slot with the HOSTILE fraction under hostileMonstersSlots at
    /// indexes 0 to 4. Local position and rotation are reset and the scale is doubled, then the
    /// world position is replaced by getPositionForUnitAndSlot's result for that slot.
    /// </summary>
    public BattleSlotBase spawnMonster(Slots slot) {
        int index = slotToIndex(slot);
        if (index < 0 || index > 4) {
            GameConsole.LogError("Wrong unit slot index!");
            return null;
        }

        if (hostileMonstersSlots.Length < 5) {
            GameConsole.LogError("Hostile monsters slots not set!");
            return null;
        }

        var parentUnitObject = hostileMonstersSlots[index];
        if (parentUnitObject == null) {
            GameConsole.LogError("Couldn't find unit parent object!");
            return null;
        }

        if (slotMonster == null) {
            GameConsole.LogError("Slot prefab not set!");
            return null;
        }

        var slotObject = GameObject.Instantiate(slotMonster) as GameObject;
        slotObject.transform.parent = parentUnitObject.transform;
        slotObject.transform.localPosition = Vector3.zero;
        slotObject.transform.localRotation = Quaternion.identity;
        slotObject.transform.localScale = Vector3.one * 2f;

        slotObject.name = Fractions.DEFAULT.ToString() + "-" + Relation.ENEMY.ToString() + "-" + slot.ToString();

        var slotBattle = slotObject.GetComponent<BattleSlotBase>();
        if (slotBattle == null) {
            GameConsole.LogError("Slot prefab doesn't have a battle slot!");
            return null;
        }

        slotBattle.Slot = slot;
        slotBattle.Relation = Relation.ENEMY;
        slotBattle.Fraction = Fractions.HOSTILE;

        slotObject.transform.position = getPositionForUnitAndSlot(slotBattle, slot);
        
        return slotBattle;
    }

    /// <summary>
    /// Resets every slot except the current caster, or all of them when no caster is selected.
    /// </summary>
    public void resetUI() {
        BattleSlots battleSlots = AllSlots;

        if (SelectedSlot == null) {
            // Deselect all
            foreach (var s in battleSlots) {
                s.reset();
            }
        }
        else {
            // Deselect all, but not selected
            foreach (var s in battleSlots) {
                if (SelectedSlot == s)
                    continue;
                else
                    s.reset();
            }
        }
    }

    /// <summary>
    /// Clears any earlier caster and item, then selects the slot. When it belongs to the side whose
    /// turn it is and can move, each possible target is marked with an action for the active skill,
    /// using the alive or dead state that fits. Passing null just clears the selection.
    /// </summary>
    public void SelectCaster(BattleSlotBase slot) {
        if (SelectedSlot != null) {
            DeselectCaster();
        }

        if (SelectedItem != null) DeselectItem();

        SelectedSlot = slot;

        if (null != SelectedSlot) {
            SelectedSlot.setSelected();
            BattleHandler.Instance.callUnitSelected(SelectedSlot);

            // a unit that can act on its side's turn offers its skill to the targets it may take (they take a tap)
            if (slot.Relation == Turn && slot.canMove()) {
                foreach (var target in AllSlots.FindPossibleTargets(slot)) {
                    target.setState(target.Alive ? BattleSlotStates.SelectedWithAction : BattleSlotStates.DeadWithAction, new ActionDescriptor(slot.ActiveSkill, slot, target));
                }
            }
        }
    }

    /// <summary>
    /// The target-selected event reaches OnTargetSelected, which performs the skill, while the
    /// caster is still selected; deselection follows. A missing caster or target only logs an
    /// error.
    /// </summary>
    public void SelectTarget(BattleSlotBase target) {
        BattleSlotBase caster = SelectedSlot;

        if (caster != null) {
            if (target != null) {
                BattleHandler.Instance.callTargetSelected(caster, target);
                Instance.DeselectCaster();
            }
            else {
                GameConsole.LogError("Selected target is NULL!");
            }
        }
        else {
            GameConsole.LogError("Selected caster is NULL!");
        }
    }

    /// <summary>
    /// Raises target-selected with a null caster, which OnTargetSelected ignores, then item-used,
    /// then clears the item selection.
    /// </summary>
    public void SelectItemTarget(BattleSlotBase target) {
        InventoryItemInfo selectedItem = SelectedItem;
        if (selectedItem != null) {
            if (target != null) {
                BattleHandler.Instance.callTargetSelected(null, target);
                BattleHandler.Instance.callItemUsed(selectedItem, target);
                Instance.DeselectItem();
            }
            else {
                GameConsole.LogError("Selected target for item is NULL!");
            }
        }
        else {
            GameConsole.LogError("Selected item is NULL!");
        }
    }

    /// <summary>
    /// Clears both kinds of selection first, so a null item leaves nothing selected and logs an
    /// error.
    /// </summary>
    public void SelectItem(InventoryItemInfo item) {
        if (SelectedSlot != null) DeselectCaster();
        if (SelectedItem != null) DeselectItem();

        SelectedItem = item;
        if (null != SelectedItem) {
            BattleHandler.Instance.callItemSelected(item);
        }
        else {
            GameConsole.LogError("Selected item is NULL!");
        }
    }

    /// <summary>
    /// The UI is reset and the deselected event raised before SelectedItem becomes null; a null
    /// item logs an error but still ends cleared.
    /// </summary>
    public void DeselectItem() {
        if (Instance.SelectedItem != null) {
            Instance.resetUI();
            BattleHandler.Instance.callItemDeselected(Instance.SelectedItem);
        }
        else
            Debug.LogError("Selected item was NULL");

        Instance.SelectedItem = null;
    }

    /// <summary>
    /// resetUI runs while the caster is still selected, so it resets every other slot, and
    /// setDeselected handles the caster itself; the selection is cleared last.
    /// </summary>
    public void DeselectCaster() {
        if (Instance.SelectedSlot != null) {
            Instance.SelectedSlot.setDeselected();

            Instance.resetUI();

            BattleHandler.Instance.callUnitDeselected(Instance.SelectedSlot);
        }

        Instance.SelectedSlot = null;
    }

    /// <summary>
    /// Deselects only when the given slot is the current caster.
    /// </summary>
    public void DeselectCaster(BattleSlotBase slot) {
        if (slot != null && Instance.SelectedSlot == slot) {
            DeselectCaster();
        }
    }

    /// <summary>
    /// A selected caster takes precedence over a selected item; with neither, only a warning is
    /// logged.
    /// </summary>
    void OnTouchBegan() {
        if (SelectedSlot != null) DeselectCaster();
        else if (SelectedItem != null) DeselectItem();
        else GameConsole.LogWarning("On Unit Deselected SelectedSlot was null!");
    }

    /// <summary>
    /// Returns the living hostile enemy monsters in FOURTH and EXTRA only when none stand in FIRST
    /// to THIRD, and an empty set otherwise. Monsters only at FOURTH and EXTRA give those two; one
    /// at SECOND plus one at FOURTH gives an empty set.
    /// </summary>
    public BattleSlots checkMonstersPositions() {
        var monsters = Instance.AllSlots.AllNotEmpty().WithFraction(Fractions.HOSTILE).WithRelation(Relation.ENEMY).Alive();

        var monsters_on_1_and_2 = monsters.WithSlot(Slots.FIRST | Slots.SECOND | Slots.THIRD);
        var monsters_on_3_and_4 = monsters.WithSlot(Slots.FOURTH | Slots.EXTRA);

        if (0 == monsters_on_1_and_2.Count && monsters_on_3_and_4.Count > 0) {
            return monsters_on_3_and_4;
        }

        return new BattleSlots();
    }

    /// <summary>
    /// HOSTILE effects come from the "monsters-effects" manager and DEFAULT ones from
    /// "units-effects"; any other fraction, or a missing manager, logs an error and returns null.
    /// </summary>
    public GameObject createTrailFor(Fractions fraction, String aname, Vector3 position) {
        if (fraction == Fractions.HOSTILE) {
            var manager1 = PrefabManager.findManagerByName("monsters-effects");

            if (manager1)
                return manager1.create(aname, position);
            else
                Debug.LogError("NO MANAGER monsters-effects");
        }
        else if (fraction == Fractions.DEFAULT) {
            var manager2 = PrefabManager.findManagerByName("units-effects");

            if (manager2)
                return manager2.create(aname, position);
            else
                Debug.LogError("NO MANAGER units-effects");
        }
        else {
            Debug.LogError("WRONG FRACTION");
        }

        return null;
    }

    /// <summary>
    /// Same manager choice as createTrailFor, but returns the prefab without instantiating it, and
    /// returns null silently on failure.
    /// </summary>
    public GameObject findTrailPrefabFor(Fractions fraction, String aname) {
        if (fraction == Fractions.HOSTILE) {
            var manager1 = PrefabManager.findManagerByName("monsters-effects");
            if (manager1)
                return manager1.findPrefabByName(aname);
        }
        else if (fraction == Fractions.DEFAULT) {
            var manager2 = PrefabManager.findManagerByName("units-effects");
            if (manager2)
                return manager2.findPrefabByName(aname);
        }

        return null;
    }

    /// <summary>
    /// An empty name or missing prefab returns the default 0.1. A traveling trail starts at from,
    /// is parented to the target, moves to the target's center unless dontMoveProjectile is set,
    /// and is deactivated after time times speedScale (0.5 and 2 give 1 second, which is returned).
    /// A non-traveling trail sits at the center, lives speedScale seconds and returns 0.1.
    /// </summary>
    public float SpawnTrail(BattleSlotBase target, string trailName, Vector3 from, float time) {
        // Return value is time in seconds needed to play the trail
        float timeForTrail = 0.1f;

        GameConsole.LogFormat("WILL SPAWN EFFECT '{0}' FOR {1}", trailName, target.Fraction);
        if (!string.IsNullOrEmpty(trailName)) {
            var trailPrefab = findTrailPrefabFor(target.Fraction, trailName);
            if (trailPrefab == null) {
                Debug.LogErrorFormat("Couldnt find trail prefab '{0}'!", trailName);
                return timeForTrail;
            }

            var trailProperties = trailPrefab.GetComponent<BattleTrail>();
            if (trailProperties != null) {
                var position = target.center.position;
                trailProperties.target = target.transform;

                if (trailProperties.isTraveling) {
                    var trail = createTrailFor(target.Fraction, trailName, from);
                    if (trail) {
                        trail.transform.SetParent(null);

                        timeForTrail = time * trailProperties.speedScale;

                        trail.transform.SetParent(target.transform);
                        trail.transform.position = from;

                        if (!trailProperties.dontMoveProjectile) {
                            TrailAnimation.CreateOrAdd(trail, position, timeForTrail, trailProperties.trailCurveSizeMultiplier, false);
                        }

                        DeactivateWithDelay.CreateOrAdd(trail, timeForTrail);

                        Debug.LogFormat("Spawned trail prefab '{0}'![{1}]", trailName, timeForTrail);
                    }
                    else {
                        Debug.LogErrorFormat("Couldnt create trail prefab '{0}'!", trailName);
                    }
                }
                else {
                    var trail = createTrailFor(target.Fraction, trailName, from);
                    if (trail) {
                        trail.transform.SetParent(target.transform);
                        trail.transform.position = position;

                        DeactivateWithDelay.CreateOrAdd(trail, trailProperties.speedScale);

                        Debug.LogFormat("Spawned trail prefab '{0}'!", trailName);
                    }
                    else {
                        Debug.LogErrorFormat("Couldnt create trail prefab '{0}'!", trailName);
                    }
                }
            }
            else {
                Debug.LogErrorFormat("Invalid trail prefab '{0}'!", trailName);
            }
        }

        return timeForTrail;
    }

    /// <summary>
    /// Always returns 0, since the value is never reassigned. The effect is created at the target's
    /// center and parented to it; it is deactivated after its BattleTrail's speedScale, and an
    /// instance without a BattleTrail stays active.
    /// </summary>
    public float SpawnTrail(BattleSlotBase target, string trailName) {
        // Return value is time in seconds needed to play the trail
        float timeForTrail = 0.0f;

        GameConsole.LogFormat("WILL SPAWN EFFECT '{0}' FOR {1}", trailName, target.Fraction);
        if (!string.IsNullOrEmpty(trailName)) {
            var trailPrefab = findTrailPrefabFor(target.Fraction, trailName);
            if (trailPrefab == null) {
                return timeForTrail;
            }

            var position2 = target.center.position;

            var trail = createTrailFor(target.Fraction, trailName, position2);
            if (trail) {
                trail.transform.SetParent(target.transform);

                var prefab = trail.GetComponent<BattleTrail>();

                if (prefab != null) {
                    DeactivateWithDelay.CreateOrAdd(trail, prefab.speedScale);

                    GameConsole.LogFormat("Spawned trail prefab '{0}'!", trailName);
                }
                else {
                    GameConsole.LogWarningFormat("Invalid trail prefab '{0}'!", trailName);
                }
            }
            else {
                GameConsole.LogWarningFormat("Trail '{0}' not found!", trailName);
            }
        }
        else {
            GameConsole.LogErrorFormat("Trail is empty!");
        }

        return timeForTrail;
    }

    public float trailSpeed = 20f;

    /// <summary>
    /// The slot must be one of FIRST to EXTRA, since slotToIndex's result indexes the arrays
    /// directly. Hostile units read the monster parents (or the alternate set), DEFAULT units read
    /// the friendly parents, and any other fraction gets Vector3.zero.
    /// </summary>
    public static Vector3 getPositionForUnitAndSlot(BattleSlotBase unit, Slots slot) {
        var slotIndex = BattleController.Instance.slotToIndex(slot);

        if (unit.Fraction == Fractions.HOSTILE) {
            var position = BattleController.Instance.hostileMonstersSlots[slotIndex].transform.position;

            if (unit.AsMonster.monsterSkinOptions != null && unit.AsMonster.monsterSkinOptions.useAlternativePositionSet) {
                position = BattleController.Instance.hostileMonstersSlots2[slotIndex].transform.position;
            }

            return position;
        }
        else if (unit.Fraction == Fractions.DEFAULT) {
            var position = BattleController.Instance.friendlyUnitsSlots[slotIndex].transform.position;

            return position;
        }

        return Vector3.zero;
    }
}

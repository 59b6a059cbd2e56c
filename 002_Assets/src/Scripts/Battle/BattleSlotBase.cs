using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Saga.Common;
using Saga.Database;
using UnityEngine.EventSystems;
using Saga.Database.Entities;
using UnityEngine.UI;

/// <summary>
/// Base MonoBehaviour for both sides of the battle; AsUnit and AsMonster cast to the two
/// subclasses, and many virtual hooks here (setState visuals, setSkill, setActualCooldown, the
/// animation starters) are empty so that subclasses can fill in the view side.
/// </summary>
public class BattleSlotBase : MonoBehaviour, IPointerDownHandler,
    IPointerUpHandler, IDragHandler,
    ISelectHandler, IDeselectHandler
{
    /// <summary>
    /// Static, so one switch turns detailed logging on or off for every slot at once.
    /// </summary>
    public static bool debug = false;

    /// <summary>
    /// Current position in the formation. Dragging, move effects and monster resurrection swap this
    /// value between slots, and ActiveSkill looks skills up by it.
    /// </summary>
    public Slots Slot;
    public Relation Relation;
    public Fractions Fraction;

    public BattleSlotStates State;

    /// <summary>
    /// Copy of center taken in Awake, before Initialize may replace a null center with the slot's
    /// own transform.
    /// </summary>
    [HideInInspector]
    public Transform _center;
    public Transform center;

    /// <summary>
    /// Default move-back duration; startAnimationMoveBack overwrites it with the controller's time
    /// multiplied by its factor.
    /// </summary>
    protected float _animationTimeTotal = 0.5f;
    /// <summary>
    /// Last rooted state reported to OnIsRootedChanged; updateIsRooted only fires the hook when the
    /// new value differs from this.
    /// </summary>
    bool _oldIsRooted;
    /// <summary>
    /// Last frozen and immune states reported; unlike rooted, updateIsFrozen and updateIsImmune
    /// call their hooks on every update and only record the value here.
    /// </summary>
    bool _oldIsFrozen;
    bool _oldIsImmune;
    /// <summary>
    /// Set back to true whenever a resurrection succeeds.
    /// </summary>
    protected bool _oldAlive = true;

    public KillDataList kills;

    public float exp { get; set; }
    public float expCollected { get; set; }

    /// <summary>
    /// The `as` cast yields null for any other subclass, so checks such as `if (AsUnit)` skip
    /// unit-only work on monsters.
    /// </summary>
    public BattleSlotUnit AsUnit { get { return this as BattleSlotUnit; } }

    public BattleSlotMonster AsMonster { get { return this as BattleSlotMonster; } }

    /// <summary>
    /// Localised entity name; falls back to the GameObject name when there is no entity or its Name
    /// is empty.
    /// </summary>
    public string LocalizedName
    {
        get
        {
            if (Entity != null && !string.IsNullOrEmpty(Entity.Name))
            {
                return LocalLang.findTextWithStringId(Entity.Name);
            }

            return gameObject.name;
        }
    }

    public ActionDescriptor Action { get; set; }

    public UnitInfo Entity { get; set; }

    /// <summary>
    /// Virtual so that subclasses can back these with their own display; the base class only stores
    /// them.
    /// </summary>
    public virtual bool IsCharged { get; set; }
    public virtual int SuperSkillCooldown { get; set; }
    /// <summary>
    /// Whole turns a super skill needs to charge, truncated from SuperSkill.Rate; SuperSkill must
    /// be set first, as Initialize does from the third skill.
    /// </summary>
    public virtual int SuperSkillRate { get { return (int)SuperSkill.Rate; } }
    public virtual SkillInfo SuperSkill { get; set; }

    public virtual bool CanApplyCharge { get; set; }

    /// <summary>
    /// Holds the value last passed to OnDamage, which is negative for damage, and is reset to 0 on
    /// evasion; getPowerValueForAction multiplies it for actions whose power is isPrev.
    /// </summary>
    public float LastDamage { get; set; }
    public void resetLastDamage() { LastDamage = 0; }
    public void setLastDamage(float value) { LastDamage = value; }
    public float getLastDamage() { return LastDamage; }

    /// <summary>
    /// A charged slot always uses SuperSkill; otherwise the skill comes from SkillsBySlots for the
    /// current Slot, so dragging a unit to another slot changes which skill it casts. A slot with
    /// no entry logs an error and yields null.
    /// </summary>
    public SkillInfo ActiveSkill
    {
        get
        {
            if (IsCharged) return SuperSkill;
            if (SkillsBySlots.ContainsKey(Slot)) return SkillsBySlots[Slot];

            Debug.LogErrorFormat("-- Skill with slot {0} is NULL", Slot);
            return null;
        }
    }

    /// <summary>
    /// Cooldown turns granted by the active skill, truncated to int. With no active skill it logs
    /// the name of every non-null skill for diagnosis and returns 0, which resetCooldownRate then
    /// uses as the new cooldown.
    /// </summary>
    public int Rate
    {
        get
        {
            if (ActiveSkill != null)
            { return (int)ActiveSkill.Rate; }
            else Debug.LogError("--Active Skill is null");
            foreach (var skill in Skills)
                if (skill != null)
                    Debug.LogError("----Skill " + LocalLang.findTextWithStringId(skill.Name));
            return 0;
        }
    }

    /// <summary>
    /// Turns still to wait, changed by turn ticks, charging and cooldown actions; Cooldown adds the
    /// stat-based part to it.
    /// </summary>
    public int ActualCooldown { get; set; }
    /// <summary>
    /// Effective cooldown, clamped to 0..9. Example: statsActual.Cooldown 1.6 rounds to 2, plus
    /// ActualCooldown 3 gives 5; with ActualCooldown 12 the result is 9; a stat of -4 with
    /// ActualCooldown 1 gives -3, which clamps to 0.
    /// </summary>
    public int Cooldown
    {
        get
        {
            return Mathf.Clamp(Mathf.RoundToInt(statsActual.Cooldown) + ActualCooldown, 0, 9);
        }
    }

    public virtual float ActiveHealth { get; set; }
    public virtual float TotalHealth { get; set; }
    /// <summary>
    /// True once an entity is assigned; setEmpty clears Entity and with it this flag, which
    /// OnTouchMoved checks before any dragging.
    /// </summary>
    public virtual bool Initialized { get { return Entity != null; } }

    /// <summary>
    /// Debug label such as "Name-Character2"; the skin, or the GameObject name when there is no
    /// skin, is passed to LocalLang as the second argument.
    /// </summary>
    public string Title
    {
        get
        {
            if (Entity != null)
                return string.Format("{0}-{1}", 
                    LocalLang.findTextWithStringId(Entity.Name, string.IsNullOrEmpty(Entity.Skin) ? gameObject.name : Entity.Skin),
                    Slot.ToString());

            return gameObject.name;
        }
    }

    /// <summary>
    /// Recomputed on every read by adding the four parts, so code that changes one part and then
    /// reads statsActual sees the new total; checks such as HP above base or below zero rely on
    /// this.
    /// </summary>
    public BattleStats statsActual { get { return statsBase + statsEffectsRel + statsRel + statsEquippmentExclusive; } }
    /// <summary>
    /// Unit stats from BattleStats.statsForUnit plus the equipment totals added in
    /// inintializePerksAndEquippment; updateStats changes it through updateStatForUnit.
    /// </summary>
    public BattleStats statsBase;
    /// <summary>
    /// Part rebuilt from zero by rebuildLocalEffects each time passive and lasting effects are
    /// re-applied.
    /// </summary>
    public BattleStats statsEffectsRel;
    /// <summary>
    /// Part that instant actions write into: applyActionForTargets passes it by ref to applyAction,
    /// and death, resurrection and setActualLifeTo set its HP directly.
    /// </summary>
    public BattleStats statsRel;
    /// <summary>
    /// Equipment values for the three stats listed in the switch of inintializePerksAndEquippment
    /// only; reset to zero at the start of each run of that method.
    /// </summary>
    private BattleStats statsEquippmentExclusive = BattleStats.zero;
    /// <summary>
    /// Shared by every slot: the secondary casts of the skill now being performed. performSkill
    /// replaces it, so only one skill sequence can use it at a time.
    /// </summary>
    public static Stack<CasterActionSelectedTarget> CurrentStack = new Stack<CasterActionSelectedTarget>();

    /// <summary>
    /// State kept between the Invoke callbacks of one skill performance, since Invoke callbacks
    /// take no arguments.
    /// </summary>
    protected BattleSlotBase _savedMainTarget;
    protected SkillInfo _savedSkill;
    protected BattleSlots _savedTargets;
    protected bool _movedThisTurn;
    /// <summary>
    /// Skill chosen for each Character slot; filled in Initialize and read by ActiveSkill.
    /// </summary>
    public Dictionary<Slots, SkillInfo> SkillsBySlots;

    /// <summary>
    /// Keeps the inspector-assigned center before anything can change it.
    /// </summary>
    protected virtual void Awake()
    {
        _center = center;
    }

    protected virtual void OnDestroy()
    {
    }

    /// <summary>
    /// Moves the slot along the move-back path every frame while that animation is active.
    /// </summary>
    void Update()
    {
        updateAnimations();
    }

    [HideInInspector]
    public Vector3 _animationPositionFrom;

    [HideInInspector]
    public Vector3 _animationPositionTo;

    [HideInInspector]
    public Vector3 _initialScale;

    [HideInInspector]
    public Vector3 _initialPosition;

    /// <summary>
    /// Drag highlight tracker used by doDraggingRel, doDraggingTo and finishDragging; it must be
    /// set before any of them runs.
    /// </summary>
    protected BattleSlotDragInfo _dragInfo;

    /// <summary>
    /// Health bar maximum; setTotalLife never leaves it at or below zero.
    /// </summary>
    protected float _healthBarTotalValue;

    protected bool _animateMoveBack;
    protected bool _callUnitDraggingEnded;
    protected float _animationTimeElapsed;

    protected bool _isDragging;
    protected bool _isSelected;
    protected bool _wasSelected;

    protected bool _isTravelling;
    protected bool _setStateAfterAnimateMoveBack;
    /// <summary>
    /// State and action applied when the move-back animation ends, if saveStateAfterAnimateMoveBack
    /// armed them.
    /// </summary>
    protected BattleSlotStates _slotAfterAnimateMoveBack = BattleSlotStates.Default;
    protected ActionDescriptor _actionAfterAnimateMoveBack;
    /// <summary>
    /// Lasting and passive effects on this slot; Initialize replaces the list, so effects from an
    /// earlier battle do not carry over.
    /// </summary>
    public EffectList effects = new EffectList();

    public BattleSlots _previousTargets;
    /// <summary>
    /// Set while a MoveAnimation runs on this slot; applyActionMove refuses to start a second move,
    /// and BattleSlotBase_OnFinishedEvent clears the flag.
    /// </summary>
    public bool isMoving;
    public bool Alive = true;
    private BalanceAsset balance;
    /// <summary>
    /// True when the entity starts the battle already dead; cleared once a death sequence ends.
    /// </summary>
    public bool skipDeathSound;
    public SkillInfoList Skills;
    /// <summary>
    /// Prepares the slot for a battle: it records the rest transform, makes fresh effect and kill
    /// lists, and with an entity builds base stats with zeroed relative parts and copies the
    /// skills. It expects at least three skills, with index 0 for Character1-3, index 1 for
    /// Character4-5 and index 2 as the super skill. A null entity marks the slot not alive. Perks
    /// and equipment are applied later, in inintializePerksAndEquippment. Always returns true.
    /// </summary>
    public virtual bool Initialize(UnitInfo info, BalanceAsset balance)
    {
        this.balance = balance;
        _initialPosition = transform.position;
        _initialScale = transform.localScale;
        _animationPositionTo = transform.position;
        effects = new EffectList();
        kills = new KillDataList();
        Entity = info;

        if (center == null)
        {
            center = transform;
        }

        if (Entity != null)
        {
            skipDeathSound = !Entity.IsAlive;

            #region   PERKS & EQUIPPMENT
            statsBase = BattleStats.statsForUnit(Entity, balance);
            statsRel = BattleStats.zero;
            statsEffectsRel = BattleStats.zero;
            #endregion
            exp = Entity.ExperienceToKill;
            expCollected = 0;

            Skills = new SkillInfoList();
            Skills.AddRange(Entity.Skills.ToArray());

            SkillsBySlots = new Dictionary<Slots, SkillInfo>();
            SkillsBySlots[Slots.Character1] = null;
            SkillsBySlots[Slots.Character2] = null;
            SkillsBySlots[Slots.Character3] = null;
            SkillsBySlots[Slots.Character4] = null;
            SkillsBySlots[Slots.Character5] = null;

            // Front slots use the base skill and back slots the utility skill, so moving between
            // these groups changes the skill cast.
            SkillsBySlots[Slots.Character1] = Skills[0];  //BASE
            SkillsBySlots[Slots.Character2] = Skills[0];  //BASE
            SkillsBySlots[Slots.Character3] = Skills[0];  //BASE
            SkillsBySlots[Slots.Character4] = Skills[1];  //UTILITY 
            SkillsBySlots[Slots.Character5] = Skills[1];  //UTILITY 
            SuperSkill = Skills[2];                  //SPECIAL

            // Pushes the starting Cooldown to the display hook; ActualCooldown has not been set
            // yet here, so only the stat part counts.
            updateCooldownRate();

            // Every skill action learns its owning skill before any cast, so later power and title
            // lookups can reach skill data.
            foreach(var skill in Entity.Skills)
                foreach(var action in skill.Actions)
                {
                    action.importActionDerivedData(skill);
                }
        }
        else
        {
            Alive = false;
        }
        return true;
    }
    /// <summary>
    /// Applies perks, then equipment, then the entity's own actions, and finishes with a full stat
    /// refresh; it needs Entity and so must run after Initialize. Actions with a condition are not
    /// applied but registered with BattleHandler so they fire when triggered; the others become
    /// effects on this slot. Constant equipment actions are instead summed into equippmentStats,
    /// which is then added to statsBase.
    /// </summary>
    public virtual void inintializePerksAndEquippment(BattleSlots slots)
    {
        if (debug)
        {
            Debug.Log("------Initializing perks for " + Title);
        }

        foreach (var skill in Entity.Perks)
        {
            if (debug)
            {
                Debug.Log("Initializing perk " + LocalLang.findTextWithStringId(skill.Name));
            }
            foreach (var action in skill.Actions)
            {
                action.importActionDerivedData(skill);

                // Conditional perks get a target set holding only this slot, and condition
                // checking is skipped at registration.
                if (action.HasCondition)
                {
                    BattleSlots targ = new BattleSlots();
                    targ.Append(this);
                    var info = ApplyActionInfo.New(action, this, targ, false, true, slots, null, Entity.Level, Relation, Fraction, skill);
                    info.ignoreConditionCheck = true;
                    BattleHandler.Instance.callConditianalActionAdded(info); 
                    if (debug)
                    {
                        Debug.Log("[APPLY ACTION FOR TARGETS] - CANCELLED - ACTION HAS CONDITION THUS WILL BE APPLIED WHEN TRIGGERRED");
                    }
                }
                else
                {
                    // Reached only when HasCondition is false, so the last argument is always
                    // false here; the effect is added without immediate application.
                    var eff = applyEffect(action, this, false, slots, null, Relation, Fraction, Entity.Level, false, action.HasCondition);
                }
            }
        }


        if (debug)
        {
            Debug.Log(" ++++>>>>> InintializePerksAndEquippment " + Title);
        }
        // Start from zero each run, so that calling this again after resurrection does not stack
        // equipment twice on top of the freshly rebuilt statsBase.
        statsEquippmentExclusive = BattleStats.zero;
        var equippmentStats = BattleStats.zero;
        foreach (var item in Entity.EquippedItems)
        {
            var ei = item;
            // An equipped item with an id but no actions of its own takes its equipment data from
            // the battle's PlayerItems; without a battle, or when the item is not equipment or has
            // no info, the item keeps its empty action list.
            if (!string.IsNullOrEmpty(ei.ItemID) && ei.Actions.Count == 0)
            {
                if (BattleController.Instance && BattleController.Instance.battle != null)
                {
                    var invItem = BattleController.Instance.battle.PlayerItems.findById(item.ItemID);
                    if (invItem != null)
                    {
                        if (invItem.itemType == RewardItemType.Equipment)
                        {
                            if (invItem.equippmentInfo != null)
                            {
                                ei = invItem.equippmentInfo;
                            }
                            else if(debug)
                            {
                                Debug.LogError(" ++++>>>>> InintializePerksAndEquippment Equippment info for item is null");
                            }
                        }
                        else if(debug)
                        {
                            Debug.LogError(" ++++>>>>> InintializePerksAndEquippment Equippment info must be Equippment");
                        }
                    }
                    else
                        if (debug)
                    {
                        Debug.LogError(" ++++>>>>> InintializePerksAndEquippment itemInfo NoT FOUND");
                    }
                }
                else
                        if (debug)
                {
                    Debug.LogError(" ++++>>>>> InintializePerksAndEquippment Unit Equippment info doesn't have info and the battle is NULL!");
                }
            }
            // Each equipment action imports derived data from the item viewed as a skill.
            var skill = ei.ToSkill;
            if (debug && debug)
            { Debug.LogWarningFormat("APPLYING EQUIPPMENT : {0}...", LocalLang.findTextWithStringId(ei.Name)); }
            foreach (var action in ei.Actions)
            {
                if (debug)
                {
                    Debug.LogWarningFormat(" ++++>>>>> InintializePerksAndEquippment APPLYING EQUIPPMENT ACTION: {0} / {1}...",
                        action.Stats,
                    action.Effect);
                }

                action.importActionDerivedData(skill);

                // Targets start as the living slots (dead ones for resurrect, free ones for
                // summon) and are narrowed by the action's own target rules around this slot.
                BattleSlots tTargets = refineSlotsByAction(slots, action.Effect, action.Stats);
                tTargets = tTargets.WithTargetAndSelected(this, action, this, null);

                // Constant actions do not create effects: their rolled power is added to the stat
                // now, with sign + for Gain and Regain and - for everything else. Example: power 5
                // on a Reduce action subtracts 5 from that stat in equippmentStats.
                if (action.isConstant)
                {
                    #region UNITY INTERPRETATION
                    float c_value0 = 0;
                    float c_value1 = 0;
                    //instant power calculation or fixed
                    float eq_total_power = getPowerValueForAction(statsActual, statsBase, action, ref c_value0, ref c_value1, null);

                    var p = (action.Effect == SkillEffects.Gain || action.Effect == SkillEffects.Regain) ? 1 : -1;
                    float eq_cur_amount1 = equippmentStats.getStatValue(action.Stats);
                    equippmentStats.setStatValue(action.Stats, eq_cur_amount1 + eq_total_power * p);

                    // These three stats also go into statsEquippmentExclusive, which statsActual
                    // adds on top, so they stay in the total even when statsBase is rebuilt.
                    switch (action.Stats)
                    {
                        case SkillStats.CooldownAdditionalBuff:
                        case SkillStats.CooldownAdditionalDebuff:
                        case SkillStats.Charge:
                            statsEquippmentExclusive.setStatValue(action.Stats, eq_cur_amount1 + eq_total_power * p);
                            break;
                    }
                    if (debug)
                    {
                        Debug.LogWarningFormat(" ++++>>>>> InintializePerksAndEquippment OLD STAT VALUE: {0} = {1} NOW = {2}",
                            action.Stats,
                        eq_cur_amount1, equippmentStats.getStatValue(action.Stats));
                    }
                    #endregion
                }
                else if (action.HasCondition)
                {
                    tTargets.Append(this);
                    var effs = new SkillInfo();
                    effs.Actions = ei.Actions;
                    effs.Name = ei.Name;
                    effs.Description = ei.Description;
                    effs.Icon = ei.Icon;
                    var info = ApplyActionInfo.New(action, this, tTargets, false, true, slots, null, Entity.Level, Relation, Fraction, effs);
                    info.ignoreConditionCheck = true;
                    BattleHandler.Instance.callConditianalActionAdded(info);
                    if (debug)
                    {
                        Debug.Log("[APPLY ACTION FOR TARGETS] - CANCELLED - ACTION HAS CONDITION THUS WILL BE APPLIED WHEN TRIGGERRED");
                    }
                }
                else
                {
                    var eff = applyEffect(action, this, false, slots, null, Relation, Fraction, Entity.Level, false, false);
                }
            }
        }

        bool wasAlive = statsActual.HP <= 0 || !Alive;

        if ( debug)
        {
            Debug.LogWarning("BaseStats BEFORE equipmentStats - Block Chance : " + statsBase.BlCh + " , equipment Block Chance : " + equippmentStats.BlCh);
        }

        // Equipment becomes part of base from here on, so later HP caps and clamps that read
        // statsBase include it.
        statsBase = statsBase + equippmentStats;

        if (debug)
        {

            Debug.LogWarning("BaseStats AFTER equipmentStats - Block Chance : " + statsBase.BlCh);
        }

        // Actions attached directly to the entity, with no owning skill, follow the same
        // conditional-or-effect split as perks.
        foreach (var action in Entity.Actions)
        {
            action.importActionDerivedData( null);

            BattleSlots tTargets = refineSlotsByAction(slots, action.Effect, action.Stats);
            tTargets = tTargets.WithTargetAndSelected(this, action, this, null);

            if(action.HasCondition)
            {
                tTargets.Append(this);
                var info = ApplyActionInfo.New(action, this, tTargets, false, true, slots, null, Entity.Level, Relation, Fraction, null);
                info.ignoreConditionCheck = true;
                BattleHandler.Instance.callConditianalActionAdded(info);
                if (debug)
                {
                    Debug.Log("[APPLY ACTION FOR TARGETS] - CANCELLED - ACTION HAS CONDITION THUS WILL BE APPLIED WHEN TRIGGERRED");
                }
            }
            else
            {
                var eff = applyEffect(action, this, false, slots, null, Relation, Fraction, Entity.Level, false, false);
            }
        }

        // An Empty stat refreshes INT, DEX, STR and VIT in turn, and VIT also refreshes Health, so
        // every derived stat reflects the perks and equipment just applied.
        updateStats(SkillStats.Empty, SkillEffects.boost);
          
    }


    /// <summary>
    /// Applies player-wide persistent actions to this slot. Coin and item actions are skipped
    /// because they are not stat changes. Each remaining action is turned by Copy into a persistent
    /// action with Targets.Self and applied straight away, flagged as global and with condition
    /// checks skipped. Needs Entity for its level.
    /// </summary>
    public void applyGlobalEffects(BattleSlots slots, PersistentActionList list)
    {
        foreach (var action in list)
        {
            if(action.Stats == SkillStats.Coins)
            {
                if(debug)
                    Debug.Log("FOUND GOLD ACTION ");
                continue;
            }

            if (action.Stats == SkillStats.Items)
            {
                if (debug)
                    Debug.Log("FOUND ITEMS ACTION ");
                continue;
            }

            action.importActionDerivedData(null);

            BattleSlots tTargets = refineSlotsByAction(slots, action.Effect, action.Stats);
            var act = action.Copy(true, Targets.Self).AsPersistentAction;
            tTargets = tTargets.WithTargetAndSelected(this, act, this, null);

            ApplyActionInfo ai =  ApplyActionInfo.New(act, this, tTargets, false, false, slots, null, Entity.Level, Relation, Fraction, null);
            ai.isGlobalAction = true;
            ai.ignoreConditionCheck = true;
            applyActionForTargets(ai);

        }
        updateStats(SkillStats.Empty, SkillEffects.boost);
        if (debug)
            Debug.Log("FOUND ITEMS ACTION ");
    }

    /// <summary>
    /// Drops every effect whose action Type is Global and refreshes stats. Effects that applyEffect
    /// only classed as global because of a Special duration are kept if their action Type differs.
    /// </summary>
    public void clearGlobalEffects()
    {
        if (debug)
        {
            Debug.Log("Clearing global effects for " + Title + " finished!");
        }

        effects.RemoveAll(x => x.action.Type == SkillTypes.Global);
        updateStats(SkillStats.Empty, SkillEffects.boost);
    }

    /// <summary>
    /// Read by updateTurns: a charged slot that did not act this turn loses its charge.
    /// </summary>
    public void setMoved(bool moved)
    {
        _movedThisTurn = moved;
    }

    public virtual void updateEffects()
    {
        
    }

    public virtual void addEffect(Effect temp)
    {

    }

    /// <summary>
    /// Pushes the current Cooldown to the display hook without changing any value.
    /// </summary>
    public void updateCooldownRate()
    {
        setActualCooldown(Cooldown);
    }

        /// <summary>
        /// Restarts the wait: -1 uses the active skill's Rate, any other value is used as given.
        /// Example: Rate 3 and statsActual.Cooldown 0.4 give ActualCooldown 3 and Cooldown 3.
        /// </summary>
        public void resetCooldownRate(int newRate = -1)
        {
            if(newRate == -1)
            { ActualCooldown = Rate; }
            else
            { ActualCooldown = newRate; }
            setActualCooldown(Cooldown);
        }

        /// <summary>
        /// The base slot is never hit, so findOtherSlotAt finds only slots whose subclass overrides
        /// this.
        /// </summary>
        public virtual bool hitTest(Vector2 position)
        {
            return false;
        }

        /// <summary>
        /// Depth-first collection of the renderer on the parent and on every descendant; used to
        /// raise or lower the whole slot's draw order together.
        /// </summary>
        List<Renderer> findAllRenderers(Transform parent = null)
        {
            if (parent == null)
            {
                parent = transform;
            }

            List<Renderer> sprites = new List<Renderer>();
            Renderer sprite = parent.GetComponent<Renderer>();
            if (sprite != null)
            {
                sprites.Add(sprite);
            }

            foreach (Transform child in parent)
            {
                List<Renderer> spritesInChildren = findAllRenderers(child);
                if (spritesInChildren.Count > 0)
                {
                    sprites.AddRange(spritesInChildren);
                }
            }

            return sprites;
        }

        /// <summary>
        /// Returns the first other unit whose hitTest accepts the point, in the controller's Units
        /// order, or null if none does.
        /// </summary>
        BattleSlotBase findOtherSlotAt(Vector2 position)
        {
            foreach (var slot in BattleController.Instance.Units)
            {
                if (slot != this)
                {
                    if (slot.hitTest(position))
                    {
                        return slot;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Turns touch input on or off through the ITouchable2D component; without that component
        /// only a debug error is logged.
        /// </summary>
        public virtual void setInput(bool inputActive)
        {
            var t2d = GetComponent<ITouchable2D>();
            if (t2d)
            {
                if (debug)
                { Debug.Log( "Input activity = " + inputActive); }
                t2d.enabled = inputActive;
            }
            else
            {
                if (debug)
                { Debug.LogError("No ITouchable2D detected!"); }
            }
        }

        public virtual bool getInput()
        {
            var t2d = GetComponent<ITouchable2D>();
            if (t2d)
            {
                return t2d.enabled;
            }
            return false;
        }

        /// <summary>
        /// True when the stats mark the subtype of the active skill's main action as frozen; no
        /// active skill counts as not frozen.
        /// </summary>
        public bool checkActiveSkillIsFrozen()
        {
            if (ActiveSkill != null)
            {
                if (statsActual.getIsFrozen(ActiveSkill.mainAction.SubType))
                    return true;
            }
            else
            {
                Debug.LogError("Active skill IS NULL!");
            }
            return false;
        }

        /// <summary>
        /// A slot may act only with an entity, while alive, at Cooldown 0 and with its active
        /// skill's subtype not frozen. Example: ActualCooldown 0 but a cooldown stat of 1.2 gives
        /// Cooldown 1, so it cannot act yet.
        /// </summary>
        public bool canMove()
        {
            if (Entity == null)
            {
                return false;
            }

            if (!Alive)
            {
                return false;
            }

            if (Cooldown > 0)
            {
                return false;
            }

            return !checkActiveSkillIsFrozen();
        }

        public virtual void setAsAOETarget(bool value)
        {

        }

        /// <summary>
        /// The base only stores state and action; overrides are expected to update visuals and
        /// should keep storing them, since updateState and the move-back restore read State and
        /// Action back.
        /// </summary>
        public virtual void setState(BattleSlotStates newState, ActionDescriptor newAction = null)
        {
            State = newState;
            Action = newAction;
        }

        /// <summary>
        /// Clears the slot to an empty state: no entity, zero stats, zero health and cooldown, and
        /// the first four skill views cleared through setSkill.
        /// </summary>
        public virtual void setEmpty()
        {
            Entity = null;
            statsBase = BattleStats.zero;
            statsRel = BattleStats.zero;
            statsEffectsRel = BattleStats.zero;
            setTotalLife(0);
            setActualLife(0);

            for (int i = 0; i < 4; i++)
            {
                setSkill(i, null);
            }

            setTotalCooldown(0);
            setActualCooldown(0);
        }

        /// <summary>
        /// Undoes selection first, otherwise an active drag, otherwise returns to Default; a dead
        /// slot that was a selectable target goes to Dead instead. The AOE highlight is always
        /// cleared.
        /// </summary>
        public virtual void reset()
        {
            _wasSelected = false;
            if (_isSelected)
            {
                setDeselected();
            }
            else if (_isDragging)
            {
                finishDragging();
            }
            else
            {
                BattleSlotStates state = BattleSlotStates.Default;
                if (State == BattleSlotStates.SelectedWithAction && !Alive)
                {
                    state = BattleSlotStates.Dead;
                }
                setState(state);
            }
            setAsAOETarget(false);
        }

        /// <summary>
        /// Re-runs setState with the current values so that overrides redraw.
        /// </summary>
        public virtual void updateState()
        {
            setState(State, Action);
        }

        public virtual void setSkin(string value)
        {
        }

        /// <summary>
        /// Keeps the entity's ActualHealth in step with the slot's value.
        /// </summary>
        public virtual void setActualLife(float value)
        {
            if (Entity != null)
            {
                Entity.ActualHealth = value;
            }
            ActiveHealth = value;
        }

        /// <summary>
        /// The entity and TotalHealth get the raw value, but the bar maximum is floored at 0.1.
        /// Example: 0 gives TotalHealth 0 and a bar maximum of 0.1.
        /// </summary>
        public virtual void setTotalLife(float value)
        {
            _healthBarTotalValue = value;
            if (Entity != null)
            {
                Entity.Health = value;
            }
            if (_healthBarTotalValue <= 0)
            {
                _healthBarTotalValue = 0.1f;
            }
            TotalHealth = value;
        }

        public virtual void setColorForHealthBar(Color color)
        {
        }

        public virtual void setActualCooldown(int value)
        {
        }

        public virtual void setTotalCooldown(int value)
        {
        }

        public virtual void setSkill(int skillIndex, SkillInfo value)
        {
        }

        public virtual void updateSkill()
        {
        }

        /// <summary>
        /// Adds 10 to every renderer's order so the selected slot draws above its neighbours;
        /// moveToBack takes the same 10 off, so the two calls must stay paired.
        /// </summary>
        void moveToFront()
        {
            List<Renderer> sprites = findAllRenderers();
            foreach (Renderer sprite in sprites)
            {
                sprite.sortingOrder += 10;
            }
        }

        void moveToBack()
        {
            List<Renderer> sprites = findAllRenderers();
            foreach (Renderer sprite in sprites)
            {
                sprite.sortingOrder -= 10;
            }
        }

        /// <summary>
        /// Eases from the start point to _animationPositionTo with SmoothStep. Example: total 0.5 s
        /// and 0.25 s elapsed give a ratio of 0.5 and SmoothStep(0,1,0.5) = 0.5, halfway. Clamp01
        /// makes t exactly 1 at the end, which ends the animation.
        /// </summary>
        void updateAnimations()
        {
            if (_animateMoveBack)
            {
                _animationTimeElapsed += Time.deltaTime;
                float t = Mathf.SmoothStep(0, 1, Mathf.Clamp01(_animationTimeElapsed / _animationTimeTotal));
                transform.position = Vector3.Lerp(_animationPositionFrom, _animationPositionTo, t);
                if (t == 1)
                {
                    stopAnimationMoveBack();
                }
            }
        }

        /// <summary>
        /// Ignored while a move-back is already running. The duration is the controller's move-back
        /// time times k, the slot goes Inactive and units become non-interactable until
        /// stopAnimationMoveBack restores them.
        /// </summary>
        public void startAnimationMoveBack(float k, bool callUnitDraggingEnded = false)
        {
            if (!_animateMoveBack)
            {
                _animateMoveBack = true;
                _callUnitDraggingEnded = callUnitDraggingEnded;
                _animationTimeElapsed = 0;
                _animationTimeTotal = BattleController.Instance.timeForAnimationMoveBack * k;
                _animationPositionFrom = transform.position;
                setState(BattleSlotStates.Inactive);          
                if (AsUnit)
                {
                    AsUnit.helper.setNotInteractable();
                }
            }
        }

        /// <summary>
        /// Arms a state that stopAnimationMoveBack applies instead of Default, so that a swapped
        /// slot returns to the state it showed before the drag.
        /// </summary>
        protected void saveStateAfterAnimateMoveBack(BattleSlotStates state, ActionDescriptor desc = null)
        {
            _setStateAfterAnimateMoveBack = true;
            _slotAfterAnimateMoveBack = state;
            _actionAfterAnimateMoveBack = desc;
        }

        protected void restoreSavedStateAfterAnimateMoveBack()
        {
            _setStateAfterAnimateMoveBack = false;
            setState(_slotAfterAnimateMoveBack, _actionAfterAnimateMoveBack);
        }

        /// <summary>
        /// Ends the animation: it applies the saved state or Default, refreshes the cooldown
        /// display, re-enables unit input and, if asked, reports the drag end once by clearing the
        /// flag first.
        /// </summary>
        protected void stopAnimationMoveBack()
        {
            if (_animateMoveBack)
            {
                if (_setStateAfterAnimateMoveBack)
                {
                    restoreSavedStateAfterAnimateMoveBack();
                }
                else
                {
                    setState(BattleSlotStates.Default, null);
                }

                updateCooldownRate();
                _animateMoveBack = false;

                if (AsUnit)
                {
                    AsUnit.helper.setInteractable();
                }

                if (_callUnitDraggingEnded)
                {
                    _callUnitDraggingEnded = false;
                    BattleHandler.Instance.callUnitDraggingEnded(this);
                }
            }
        }

        public virtual void startIdle()
        {
        }

        public virtual float startAttack()
        {
            return 0;
        }

        public virtual float startGetHit()
        {
            return 0;
        }

        public virtual float startDeath()
        {
            return 0;
        }

        /// <summary>
        /// Scales to 1.1 times the rest scale and draws in front; selecting twice would raise the
        /// draw order twice, so a second call is refused.
        /// </summary>
        public virtual void setSelected()
        {
            if (!_isSelected)
            {
                _isSelected = true;
                transform.localScale = _initialScale * 1.1f;
                moveToFront();
                setState(BattleSlotStates.Selected);
            }
            else if(debug)
            {
                Debug.LogErrorFormat("Trying to select a slot that is allready selected! [{0}]", Title);
            }
        }

        /// <summary>
        /// Restores the rest scale and draw order; only a selected slot is changed.
        /// </summary>
        public virtual void setDeselected()
        {
            if (_isSelected)
            {
                transform.localScale = _initialScale * 1f;
                moveToBack();
                _isSelected = false;
                setState(BattleSlotStates.Default);
            }
            else if (debug)
            {
                Debug.LogErrorFormat("Trying to deselect a slot that is not selected! [{0}]", Title);
            }

        }

        /// <summary>
        /// Selection goes through the controller, which decides whether this slot becomes the
        /// caster.
        /// </summary>
        void OnSelected()
        {
            if (!_isSelected)
            {
                BattleController.Instance.SelectCaster(this);
            }
        }

        void OnDeselected()
        {
            if (_isSelected)
            {
                BattleController.Instance.DeselectCaster(this);
            }
            else
            {
                UnityEngine.Debug.LogError("_isSelected = false");
            }
        }

        /// <summary>
        /// An action with no caster comes from an item, so the tap is sent to item targeting
        /// instead of skill targeting.
        /// </summary>
        protected void OnSelectedAsTarget()
        {
            if (Action != null)
            {
                if (Action.caster != null)
                {
                    BattleController.Instance.SelectTarget(this);
                }
                else
                {
                    BattleController.Instance.SelectItemTarget(this);
                }
            }
            else if (debug)
            {
                Debug.LogError("Action is null!");
            }
        }

        protected void OnCantBeSelected()
        {
            Debug.LogWarningFormat("THis {0} CANT BE SELECTED AS TARGET!", Title);
            BattleHandler.Instance.callCantBeSelectedAsTarget(this);
        }
        protected void startDragging()
        {
        }

        /// <summary>
        /// A fresh stack per skill performance drops any casts left over from a sequence that did
        /// not finish.
        /// </summary>
        public static void resetCastStack()
        {
            CurrentStack = new Stack<CasterActionSelectedTarget>();
        }

        public static void pushCast(CasterActionSelectedTarget cast)
        {
            CurrentStack.Push(cast);
        }

        /// <summary>
        /// Stack.Pop throws on an empty stack, so callers check hasCast first; peekCast does this
        /// check itself and returns null instead.
        /// </summary>
        public static CasterActionSelectedTarget popCast()
        {
            return CurrentStack.Pop();
        }
        public static CasterActionSelectedTarget peekCast()
        {
            if(hasCast())
                return CurrentStack.Peek();
            return null;
        }
        public static bool hasCast()
        {
            return CurrentStack.Count > 0;
        }

        /// <summary>
        /// Starts a skill: it saves skill and main target, clears the cast stack and marks the slot
        /// as having moved. It then fires the start event, plays the attack and schedules
        /// OnPrePerformMainStarted after the attack time returned by startAttack. Input layer 0 is
        /// turned off for the whole sequence.
        /// </summary>
        public virtual void performSkill(SkillInfo skillInfo, BattleSlots targets, BattleSlotBase selected)
        {
            _savedMainTarget = selected;
            _savedSkill = skillInfo;

            resetCastStack();
            setActiveTargets(targets);
            setMoved(true);
            if (skillInfo != null)
            {
                if (skillInfo.mainAction != null)
                {
                    // When the main action's Target flags include Select and targets were given,
                    // the first of them replaces the selected argument as the main target.
                    if (((int)skillInfo.mainAction.Target & (int)Targets.Select) == (int)Targets.Select && targets != null && targets.Count > 0)
                    {
                        _savedMainTarget = targets[0];
                    }
                }
            }

            BattleHandler.Instance.callSkillPerformStarted(this, _savedMainTarget, _savedSkill);
            float dt = startAttack();
            Invoke("OnPrePerformMainStarted", dt);
            if (debug)
            {
                Debug.LogFormat("  PERFORM SKILL BY {0} on {1}", Title, targets.ToString());
            }
              
            InputLayers.setLayerActivity(0,false);
        }

        /// <summary>
        /// Second step of a skill. Unless the main action has the Must flag, a random roll below
        /// statsActual.MiCh counts as a miss and ends the skill at once. Otherwise each further
        /// action in the skill, from index 1, picks its target from the previous action's target,
        /// so the casts form a chain. The chain is pushed on the stack, which pops last-in first,
        /// so secondary actions later run in reverse index order. Trails for the main action are
        /// spawned before moving on.
        /// </summary>
        void OnPrePerformMainStarted()
        {
            if (debug)
            {
                Debug.LogFormat("  SAVED MAIN TARGET: {0} ", _savedMainTarget.Title);
            }

            float t = 0;
            var act = _savedSkill.mainAction;
            bool isMust = ((int)act.ActionParamaters & (int)ActionTypeFlags.Must) == (int)ActionTypeFlags.Must;
            var hzrd = UnityEngine.Random.value;
            // Example: MiCh 0.2 and a roll of 0.15 is a miss; a roll of 0.25 goes ahead.
            if (!isMust && hzrd < statsActual.MiCh)
            {
                BattleHandler.Instance.callSkillMissed(this, _savedMainTarget, _savedSkill);
                Invoke("OnPerformSkillEnded", t);
                return;
            }
            else
            {
                var targets = BattleSlots.WithSlotsOrNull(_savedMainTarget);
                for (int i = 1; i < _savedSkill.Actions.Count; i++)
                {
                    var selected = BattleController.Instance.AllSlots.FindSelectedTarget(this, _savedSkill.Actions[i], targets,false);
                    if (selected != null)
                    {
                        pushCast(CasterActionSelectedTarget.New(this, selected, _savedSkill.Actions[i], targets));
                        // The next chained action searches from this one's chosen target.
                        targets = BattleSlots.WithSlotsOrNull(selected);
                    }
                }
                var cast = CasterActionSelectedTarget.New(this, _savedMainTarget, _savedSkill.mainAction, null);
                t = Mathf.Max(t, spawnTrailsForActionIndex(cast));
                // The main action's affected slots, found while spawning trails, become the active
                // targets that OnPerformMainStarted applies to.
                setActiveTargets(cast.savedTargetsAffectedByAction);
                BattleHandler.Instance.callMainActionStarted(this, _savedMainTarget, _savedSkill, _savedSkill.mainAction);
                // The main action waits until the longest trail has arrived.
                Invoke("OnPerformMainStarted", t);
            }
        }

        /// <summary>
        /// Applies the main action to the active targets as a main action, then fires per-target
        /// events: the first target also gets the applied-on-target event. With no affected targets
        /// the main target is added to the same list so the events still fire. The next step waits
        /// for the longest hit or death animation.
        /// </summary>
        void OnPerformMainStarted()
        {
            if (debug)
            {
                Debug.LogFormat("------------------------------------------------------------------------");
            }

            if (debug)
            {
                Debug.LogFormat("  PERFORM MAIN STARTED BY {0} on {1}", Title, getActiveTargets().ToString());              
            }

            float t = 0.1f;
            BattleSlotBase target = _savedMainTarget;
            if (target == null)
            {
                if (debug)
                {
                    Debug.LogError("Somehow we got a null target!");
                }
                Invoke("OnPerformSkillEnded", t);
                return;
            }

            var action = _savedSkill.mainAction;
            var targetds = getActiveTargets();
            t = applyActionForTargets(ApplyActionInfo.New(action, this, targetds, true, false, BattleController.Instance.AllSlots, null, Entity.Level, Relation, Fraction, _savedSkill));

            // targetds is the same list as the saved active targets, so this addition also changes
            // what getActiveTargets returns later.
            if(targetds.Count == 0)
            {
                targetds.Add(_savedMainTarget);
            }
            for (int i = 0; i < targetds.Count; i++)
            {
                if (i == 0)
                {
                    BattleHandler.Instance.callMainActionAppliedOnTarget(this, targetds[0], _savedSkill, action);
                }
                else if(debug)
                {
                    Debug.LogWarningFormat("Target {0} is not : {1}", targetds[i], targetds[0]);
                }
                BattleHandler.Instance.callMainActionApplied(this, targetds[i], _savedSkill, action);
            }
            Invoke("OnPerformAOEStarted", t);
        }

        /// <summary>
        /// Works out and stores the slots a cast affects, then spawns one trail per slot, each
        /// taking distance divided by the controller's trailSpeed. Example: a distance of 6 at
        /// trailSpeed 12 gives 0.5 s. With no affected slots the chosen target is used alone.
        /// Returns the longest trail time, and at least 0.1 (also for a null cast).
        /// </summary>
        public float spawnTrailsForActionIndex(CasterActionSelectedTarget cast)
        {
            float t = 0.1f;
            if (cast != null)
            {
                BattleSlots tTargets = refineSlotsByAction(cast.action.Effect, cast.action.Stats);
                cast.savedTargetsAffectedByAction = tTargets.WithTargetAndSelected(cast.caster, cast.action, cast.target, cast.previous);

                if (cast.savedTargetsAffectedByAction.Count > 0)
                {
                    foreach (var target in cast.savedTargetsAffectedByAction)
                    {
                        float dist = Vector3.Distance(cast.caster.center.position, target.center.position);
                        float d = dist / BattleController.Instance.trailSpeed;
                        float t2 = BattleController.Instance.SpawnTrail(target, cast.action.trail, cast.caster.center.position, d);
                        t = Mathf.Max(t2, t);
                    }
                }
                else
                {
                    Debug.LogWarning("NO TARGETS!");
                    cast.savedTargetsAffectedByAction.Add(cast.target);
                    float dist = Vector3.Distance(cast.caster.center.position, cast.target.center.position);
                    float d = dist / BattleController.Instance.trailSpeed;
                    float t2 = BattleController.Instance.SpawnTrail(cast.target, cast.action.trail, cast.caster.center.position, d);
                    t = Mathf.Max(t2, t);

                }
            }
            return t;
        }

        /// <summary>
        /// One step of the secondary loop: it pops a cast, applies it if it found targets, and
        /// spawns the next cast's trails straight away so they fly during the wait. It then
        /// schedules itself again through OnPerformAOEContinued, waiting at least 0.25 s. An empty
        /// stack ends the skill.
        /// </summary>
        void OnPerformAOEStartedEach()
        {
            float t = 0.25f;

            if (hasCast())
            {
                var cast = popCast();
                if (cast.savedTargetsAffectedByAction.Count != 0)
                {
                    var info = ApplyActionInfo.New(cast.action, cast.caster, cast.savedTargetsAffectedByAction, false, false, BattleController.Instance.AllSlots, cast.previous,
                        cast.caster.Entity.Level, cast.caster.Relation, cast.caster.Fraction, _savedSkill);
                    info.flag = cast.flag;
                    t = Mathf.Max(t, applyActionForTargets(info));
                    BattleHandler.Instance.callSecondaryActionApplied(cast.caster, cast.target, _savedSkill, cast.action);
                }


                if (hasCast())
                {
                    var trailTime = spawnTrailsForActionIndex(peekCast());
                    t = Mathf.Max(t, trailTime);
                }
                Invoke("OnPerformAOEContinued", t);

            }
            else
            {
                Invoke("OnPerformSkillEnded", t);

            }

        }

        /// <summary>
        /// Invoke needs a method name, so this separate name lets the loop schedule its next step.
        /// </summary>
        void OnPerformAOEContinued()
        {
            OnPerformAOEStartedEach();
        }

        /// <summary>
        /// Spawns trails for the top cast, if any, and starts the loop after they have flown.
        /// </summary>
        void OnPerformAOEStarted()
        {
            if (debug)
            {
                Debug.LogFormat("------------------------------------------------------------------------");
            }

            if (debug)
            {
                Debug.LogFormat("PERFORM AOE BY {0} ", Title);
            }

            float t = spawnTrailsForActionIndex(peekCast());
            Invoke("OnPerformAOEContinued", t);
        }

        /// <summary>
        /// Sets the cooldown from the active skill's Rate and reports the skill as performed, which
        /// closes the chain begun by performSkill.
        /// </summary>
        public virtual void OnPerformSkillEnded()
        {
            resetCooldownRate(-1);
            BattleHandler.Instance.callSkillPerformed(this, _savedMainTarget, _savedSkill);
        }

        public void setActiveTargets(BattleSlots slots)
        {
            _savedTargets = slots;
            if (debug)
            {
                Debug.LogFormat("SETTING ACTIVE TARGETS FOR '{0}' -> [{1}]", Title, getActiveTargets().ToString());
            }
        }

        public BattleSlots getActiveTargets()
        {
            return _savedTargets;
        }

        /// <summary>
        /// Uses all slots of the current battle, or an empty set when there is no controller.
        /// </summary>
        public static BattleSlots refineSlotsByAction(SkillEffects effect, SkillStats stats = SkillStats.Empty)
        {
            return refineSlotsByAction(BattleController.Instance ? BattleController.Instance.AllSlots : new BattleSlots(), effect, stats);
        }
        /// <summary>
        /// True when a slot with this relation and position holds an entity that is alive.
        /// </summary>
        static bool hasAliveUnitOnSlot(BattleSlots slots, Relation relation, Slots slot)
        {
            foreach (var s in slots)
            {
                if (s.Relation == relation && s.Slot == slot)
                {
                    if (s.Entity != null && s.Alive)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Narrows candidate slots by effect: resurrect keeps dead slots, summon keeps slots with
        /// no living unit on either side, and every other effect keeps living slots. Stats is not
        /// used by the filter.
        /// </summary>
        public static BattleSlots refineSlotsByAction(BattleSlots others, SkillEffects effect, SkillStats stats = SkillStats.Empty)
        {
            if (effect == SkillEffects.ResurrectSlot7)
            {
                others = others.Dead();
            }
            else if (effect == SkillEffects.SummonAll)
            {
                var freeSlots = new BattleSlots();
                var slots = new Slots[] { Slots.Character1, Slots.Character2, Slots.Character3, Slots.Character4, Slots.Character5 };
                var relations = new Relation[] { Relation.Friendly, Relation.Hostile};
                // Two relations times five character positions gives ten checks; each free
                // position adds the matching slot from others.
                for (int i = 0; i < 2; i++)
                {
                    var rel = relations[i];
                    for (int j = 0; j < 5; j++)
                    {
                        var slot = slots[j];
                        if (!hasAliveUnitOnSlot(others, rel, slot))
                        {
                            freeSlots.Append(others.WithRelation(rel).AtSlot(slot));
                        }
                    }
                }

                if (BattleSlots.DebugTargets)
                {
                    Debug.LogErrorFormat("EFFECT IS SUMMON;\nFREE: {0}\nNOW = {1}", freeSlots, others);
                }

                return freeSlots;
            }
            else
            {
                others = others.Alive();
            }
            return others;
        }

        /// <summary>
        /// Clears the effect-relative part before rebuildLocalEffects re-applies effects, so
        /// effects never add up across rebuilds.
        /// </summary>
        public void resetLocalEffects()
        {
            statsEffectsRel = BattleStats.zero;
        }

        /// <summary>
        /// Decides whether an effect reaches a relation. Both always matches; otherwise a friendly
        /// action reaches its owner's side and any other action the opposite side. Example: effect
        /// on a Friendly slot with a Hostile action matches only Hostile.
        /// </summary>
        bool checkRelation(Relation applyTo, Effect effect)
        {
            if (applyTo == Relation.Both) return true;
            if (effect.slot.Relation == Relation.Friendly)
            {
                if (effect.action.Relation == Relation.Friendly)
                {
                    return Relation.Friendly == applyTo;
                }
                return Relation.Hostile == applyTo;
            }
            else
            {
                if (effect.action.Relation == Relation.Friendly)
                {
                    return Relation.Hostile == applyTo;

                }
                return Relation.Friendly == applyTo;
            }
        }

        /// <summary>
        /// Rebuilds statsEffectsRel from zero by re-applying every effect, passive positive ones
        /// first, with this slot as the only affected target. applyCooldown decides whether effect
        /// durations tick during the rebuild. With no effects the part is still reset, but no
        /// events fire.
        /// </summary>
        public void rebuildLocalEffects(BattleSlots characters, bool applyCooldown)
        {
            if(EffectList.debug)
                Debug.LogFormat("REBUILDING LOCAL EFFECTS {0}", Title);
            resetLocalEffects();
            if (effects.Count > 0)
            {
                if (EffectList.debug)
                    Debug.LogFormat("APPLYING PASSIVE EFFECTS FOR {0}", Title);

                BattleHandler.Instance.callEffectUpdateStarted(this);

                var sort = effects.passivePositiveFirst();
                var savedTargetsAffectedByAction = BattleSlots.WithSlots(this);
                foreach (var effect in sort)
                {
                    effects.updateSingleEffect(effect, this, characters, applyCooldown, true, false, savedTargetsAffectedByAction);
                }
                updateEffects();
                updateVisualStates();

                BattleHandler.Instance.callEffectUpdateEnded(this);
            }
        }

       /// <summary>
       /// Refreshes frozen, rooted and immune displays after effects change.
       /// </summary>
       public void updateVisualStates()
        {
            updateIsFrozen();
            updateIsRooted();
            updateIsImmune();
        }

         /// <summary>
         /// End-of-turn tick. The charge check reads _movedThisTurn before it is reset, so a
         /// charged slot that did not act loses its charge. The cooldown then drops by one and
         /// effects tick.
         /// </summary>
         public virtual void updateTurns()
         {
             if (!_movedThisTurn)
             {
                 if (IsCharged)
                     resetChargedState(false);
             }

             decreaseCooldown();

             effects.updateEffect(this, true, true);
             updateEffects();

             _movedThisTurn = false;
         }

        /// <summary>
        /// Lowers the remaining turns by one without going below 0, then refreshes the display.
        /// Example: 2 becomes 1, 0 stays 0.
        /// </summary>
        public virtual void decreaseCooldown()
        {
            if (ActualCooldown >= 1)
            {
                ActualCooldown--;
            }
            updateCooldownRate();
            
        }

        /// <summary>
        /// Clears the charge and restarts the super skill wait at its full rate, so the text shows
        /// 0 progress. The normal cooldown is then set to 2 turns after using the super skill, or 1
        /// turn when the charge was simply lost.
        /// </summary>
        public virtual void resetChargedState(bool skillUsed)
        {
            if (IsCharged)
            {
                BattleHandler.Instance.callSkillUncharged(this, SuperSkill, _movedThisTurn);
            }
            IsCharged = false;
            updateSkill();
            SuperSkillCooldown = SuperSkillRate;
            updateSuperSkillCooldownText(SuperSkillRate - SuperSkillCooldown);
            if (skillUsed)
            {
                OnSkillUncharged(2);
                return;
            }
            OnSkillUncharged(1);
        }

        /// <summary>
        /// Counts the super skill down by one per call; at 0 the slot becomes charged. Example with
        /// rate 4: 4 becomes 3 and the text shows 1, and the fourth call reaches 0, charges the
        /// slot and shows 4.
        /// </summary>
        public virtual void decreaseChargeCooldown()
        {
            if (debug)
            {
                Debug.LogFormat("Decreasing cooldown for {0}", LocalLang.findTextWithStringId(Entity.Name));
            }
            SuperSkillCooldown--;
            if (SuperSkillCooldown <= 0)
            {
                SuperSkillCooldown = 0;
                IsCharged = true;
                updateSkill();
                if (debug)
                {
                    Debug.LogFormat("ON SKILL CHARGED");
                }
                OnSkillCharged();
            }
            updateSuperSkillCooldownText(SuperSkillRate - SuperSkillCooldown);
        }

        public virtual void updateSuperSkillCooldownText(int cooldown)
        {
            if (debug)
            {
                Debug.LogFormat("UPDATE SKILL COOLDOWN TEXT {0} / {1}", LocalLang.findTextWithStringId(Entity.Name), cooldown);
            }
        }

        /// <summary>
        /// A freshly charged slot may act at once, since its ActualCooldown is cleared.
        /// </summary>
        public virtual void OnSkillCharged()
        {
            ActualCooldown = 0;
            setActualCooldown(Cooldown);
            updateSkill();
            BattleHandler.Instance.callSkillCharged(this, SuperSkill);
        }

        public virtual void OnSkillUncharged(int cooldown)
        {
            resetCooldownRate(cooldown);
            updateSkill();
        }

        /// <summary>
        /// Moves the slot by the given offset and updates the highlighted slot under it. Events
        /// fire only on a change and only for friendly slots. Moving from one slot straight onto
        /// another fires only Started for the new one; Ended fires only when the pointer leaves all
        /// slots.
        /// </summary>
        protected void doDraggingRel(Vector2 delta)
        {
            Vector2 newPosition = transform.position + new Vector3(delta.x, delta.y, 0);
            transform.position = newPosition;

            var otherSlot = findOtherSlotAt(newPosition);
            _dragInfo.setHighlitedSlot(otherSlot);

            if (_dragInfo.didSlotChanged)
            {
                if (_dragInfo.highlightedSlot)
                {
                    if (_dragInfo.highlightedSlot.Relation == Relation.Friendly)
                    {
                        BattleHandler.Instance.callUnitDraggingOverSlotStarted(this, _dragInfo.highlightedSlot.Slot);
                    }
                }
                else
                {
                    if (_dragInfo.lastHighlightedSlot)
                    {
                        if (_dragInfo.lastHighlightedSlot.Relation == Relation.Friendly)
                        {
                            BattleHandler.Instance.callUnitDraggingOverSlotEnded(_dragInfo.lastHighlightedSlot, _dragInfo.lastHighlightedSlot.Slot);
                        }
                    } 
                }
            }
        }
        /// <summary>
        /// Same as doDraggingRel but places the slot at an absolute point.
        /// </summary>
        protected void doDraggingTo(Vector2 newPosition)
        {
            transform.position = newPosition;

            var otherSlot = findOtherSlotAt(newPosition);
            _dragInfo.setHighlitedSlot(otherSlot);

            if (_dragInfo.didSlotChanged)
            {
                if (_dragInfo.highlightedSlot)
                {
                    if (_dragInfo.highlightedSlot.Relation == Relation.Friendly)
                    {
                        BattleHandler.Instance.callUnitDraggingOverSlotStarted(this, _dragInfo.highlightedSlot.Slot);
                    }
                }
                else
                {
                    if (_dragInfo.lastHighlightedSlot)
                    {
                        if (_dragInfo.lastHighlightedSlot.Relation == Relation.Friendly)
                        {
                            BattleHandler.Instance.callUnitDraggingOverSlotEnded(_dragInfo.lastHighlightedSlot, _dragInfo.lastHighlightedSlot.Slot);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends a drag. Dropped on a slot of the same relation, the two swap Slot values and rest
        /// positions: the other slot animates at half duration and restores its pre-drag state,
        /// while this one animates with the drag-ended callback. Dropped on the other side, only
        /// the other slot's saved state is restored. With no slot, this slot just returns home.
        /// </summary>
        protected void finishDragging(BattleSlotBase battleSlot = null)
        {
            _isDragging = false;

            var otherSlot = battleSlot;
            if (otherSlot != null)
            {
                var thisSlot = this;
                if (thisSlot.Relation == otherSlot.Relation)
                {
                    // Swap slots
                    var tempSlot = thisSlot.Slot;
                    thisSlot.Slot = otherSlot.Slot;
                    otherSlot.Slot = tempSlot;

                    var tempVec3 = thisSlot._animationPositionTo;
                    // This slot's new rest point is the other slot's current position, while the
                    // other slot takes this slot's old rest point.
                    thisSlot._animationPositionTo = otherSlot.transform.position;
                    otherSlot._animationPositionTo = tempVec3;

                    otherSlot.saveStateAfterAnimateMoveBack(_dragInfo.highlightedSlotState, _dragInfo.highlightedSlotAction);
                    otherSlot.startAnimationMoveBack(0.5f, false);
                    startAnimationMoveBack(1, true);
                }
                else if (thisSlot.Relation != otherSlot.Relation)
                {
                    otherSlot.restoreSavedStateAfterAnimateMoveBack();
                    startAnimationMoveBack(1, true);
                }
            }
            else
            {
                startAnimationMoveBack(1, true);
            }
        }

        /// <summary>
        /// The slot-changed event reports Slot before the swap, as finishDragging runs afterwards.
        /// Both slots refresh their skill views, since SkillsBySlots makes the skill depend on the
        /// slot.
        /// </summary>
        public virtual void OnDraggedOver(BattleSlotBase other)
        {
            BattleHandler.Instance.callUnitSlotChanged(this, Slot);

            //because dragging changes the slot we should update the selecte Unit Caster
            //if this unit was selected it means that the cast button was pressed and should work for the slot it dragged over
            BattleController.Instance.SelectCaster(this);

            finishDragging(other);
            
            updateSkill();
            other.updateSkill();
        }

        /// <summary>
        /// Only friendly slots can be dragged; a dead one always can, a living one only if not
        /// rooted.
        /// </summary>
        public bool canDragSlot(BattleSlotBase aSlot)
        {
            //! we can drag only a friendly slot
            if (aSlot.Relation != Relation.Friendly)
                return false;

            //! we can drag only a non-rooted slot
            if (!aSlot.Alive)
                return true;
            if (aSlot.statsActual.getIsRooted())
                return false;

            return true;
        }

        /// <summary>
        /// Same rule as canDragSlot, applied to the slot being dropped on.
        /// </summary>
        public bool canDragOverSlot(BattleSlotBase aSlot)
        {
            //! we should drag over only a friendly slot
            if (aSlot.Relation != Relation.Friendly)
                return false;

            //! we can drag over only a non-rooted slot
            if (!aSlot.Alive)
                return true;
            if (aSlot.statsActual.getIsRooted())
                return false;

            return true;
        }

        /// <summary>
        /// The Regain effect refreshes health without the Damage-only checkAlive call, so reviving
        /// does not re-enter the death check.
        /// </summary>
        public virtual void setAlive()
        {
            Alive = true;
            updateStats(SkillStats.Health, SkillEffects.Regain);
            setState(BattleSlotStates.Default);
            OnResurrected();
        }

        public virtual void setDead()
        {
            Alive = false;
            setState(BattleSlotStates.Dead);
            OnDeadth();
        }

        /// <summary>
        /// Compares the HP total with the Alive flag and switches only on a mismatch; HP of exactly
        /// 0 counts as dead. Example: Alive with HP -3 calls setDead, dead with HP 10 calls
        /// setAlive.
        /// </summary>
        public void checkAlive()
        {
            if (Entity != null)
            {
                bool isAlive = statsActual.HP > 0;
                if (Alive && !isAlive)
                {
                    setDead();
                }
                else if (!Alive && isAlive)
                {
                    setAlive();
                }
            }
        }

        /// <summary>
        /// Drops any charge, then sets statsRel HP to minus the base HP so the base part of HP
        /// cancels out. The death notification is sent 0.1 s after the death animation.
        /// </summary>
        public virtual void OnDeadth()
        {
            if(debug)
                Debug.Log("ON DEATH! " + Entity.SoundDie);
            
            resetChargedState(false);

            statsRel.HP = -statsBase.HP;
            float t = startDeath();
            t += 0.1f;
            Invoke("OnDeathEnded", t);
        }

        /// <summary>
        /// Clears skipDeathSound once a death plays out, so later deaths are heard.
        /// </summary>
        public virtual void OnDeathEnded()
        {
            BattleHandler.Instance.callUnitDied(this);
            skipDeathSound = false;
        }

        /// <summary>
        /// Returns to idle and sends the revive notification after 0.1 s.
        /// </summary>
        public virtual void OnResurrected()
        {
            startIdle();
            float t = 0.1f;
            Invoke("OnResurrectEnded", t);
        }

        public virtual void OnResurrectEnded()
        {
            BattleHandler.Instance.callUnitRevived(this);
        }

        public virtual void OnEffectRemoved(Effect effect)
        {
            updateVisualStates();
        }

        /// <summary>
        /// Stores the signed damage value for isPrev power before reporting it.
        /// </summary>
        public virtual void OnDamage(BattleSlotBase caster, Saga.Database.Entities.Action action, float value, SkillPerformFlag flag)
        {
            setLastDamage(value);
            BattleHandler.Instance.callDamageReceived(caster, this, action, flag, value);
        }

        /// <summary>
        /// Effect-driven refreshes (resurrect, root, immunity, freeze) run first, then stat-driven
        /// ones. Empty refreshes INT, DEX, STR and VIT in turn, and VIT also refreshes Health; SPD
        /// refreshes INT, DEX and STR. Health display updates only while alive, and only a Damage
        /// effect runs the death check.
        /// </summary>
        public virtual void updateStats(SkillStats lastModifiedStat, SkillEffects lastEffect)
        {
            if (lastEffect == SkillEffects.ResurrectSlot7)
            {
                setAlive();
            }
            else if (lastEffect == SkillEffects.Root)
            {
                if( debug)
                    Debug.Log("UPDATE STATS ROOT");
                updateIsRooted();
            }
            else if (lastEffect == SkillEffects.Immunity)
            {
                if (debug)
                    Debug.Log("UPDATE IMMUNE");
                updateIsImmune();
            }
            else if (lastEffect == SkillEffects.Freezed)
            {
                if (debug)
                    Debug.Log("UPDATE STATS IS FROZEN");
                updateIsFrozen();
            }

            if (lastModifiedStat == SkillStats.Health)
            {
                if (Alive)
                {
                    setTotalLife(statsBase.HP);
                    setActualLife(statsActual.HP);
                    if (lastEffect == SkillEffects.Damage)
                    {
                        checkAlive();
                    }
                }
            }
            else if (lastModifiedStat == SkillStats.STR)
            {
                BattleStats.updateStatForUnit(lastModifiedStat, Entity, ref statsBase, statsActual,balance);
            }
            else if (lastModifiedStat == SkillStats.DEX)
            {
                BattleStats.updateStatForUnit(lastModifiedStat, Entity, ref statsBase, statsActual,balance);
            }
            else if (lastModifiedStat == SkillStats.VIT)
            {
                BattleStats.updateStatForUnit(lastModifiedStat, Entity, ref statsBase, statsActual,balance);
                updateStats(SkillStats.Health, SkillEffects.Gain);
            }
            else if (lastModifiedStat == SkillStats.INT)
            {
                BattleStats.updateStatForUnit(lastModifiedStat, Entity, ref statsBase, statsActual,balance);
            }
            else if (lastModifiedStat == SkillStats.Cooldown)
            {
                setActualCooldown(Cooldown);
            }
            else if (lastModifiedStat == SkillStats.Empty)
            {
                updateStats(SkillStats.INT, lastEffect);
                updateStats(SkillStats.DEX, lastEffect);
                updateStats(SkillStats.STR, lastEffect);
                updateStats(SkillStats.VIT, lastEffect);
            } else if (lastModifiedStat == SkillStats.SPD) {
                updateStats(SkillStats.INT, lastEffect);
                updateStats(SkillStats.DEX, lastEffect);
                updateStats(SkillStats.STR, lastEffect);
            }
        }

        /// <summary>
        /// Calls the hook only when the rooted state changes, then remembers it.
        /// </summary>
        public void updateIsRooted()
        {
            bool nowIsRooted = statsActual.getIsRooted();
            if (_oldIsRooted != nowIsRooted)
            {
                if(debug)
                    Debug.Log("UPDATE STATS IS ROOTED FUNC WAS = " + _oldIsRooted.ToString() + " NOW = " + nowIsRooted.ToString());
                OnIsRootedChanged(nowIsRooted);
                _oldIsRooted = nowIsRooted;
            }
        }

        /// <summary>
        /// Frozen is judged for the active skill's subtype, so it can change when the slot, and
        /// with it the skill, changes.
        /// </summary>
        public void updateIsFrozen()
        {
            bool nowIsFrozen = checkActiveSkillIsFrozen();
            
            if (debug)
                Debug.Log("UPDATE STATS IS FROZEN FUNC WAS = " + _oldIsFrozen.ToString() + " NOW = " + nowIsFrozen.ToString());
            OnIsFrozenChanged(nowIsFrozen);
            _oldIsFrozen = nowIsFrozen;
        }

        /// <summary>
        /// Only physical immunity is reported to the hook.
        /// </summary>
        public void updateIsImmune()
        {
            bool nowIsImune = statsActual.getIsImmuneTo(SkillStats.Immunity_Physical);
            if (debug)
                Debug.Log("UPDATE STATS IS IMMUNE FUNC WAS = " + _oldIsImmune.ToString() + " NOW = " + nowIsImune.ToString());
            OnIsImmuneChanged(nowIsImune);
            _oldIsImmune = nowIsImune;
        }

        public virtual void OnIsRootedChanged(bool isNowRooted)
        {
        }

        public virtual void OnIsFrozenChanged(bool isNowFrozen)
        {
        }

        public virtual void OnIsImmuneChanged(bool isNowFrozen)
        {
        }

        /// <summary>
        /// Looks the id up among the current wave's monsters; if several match, the loop keeps
        /// going and the clone of the last match is returned. Null when there is no battle, wave
        /// list or match.
        /// </summary>
        public static MonsterInfo getMonsterInfoById(string id)
        {
            MonsterInfo mi = null;
            if (BattleController.Instance != null)
                if (BattleController.Instance.battle != null)
                    if (BattleController.Instance.battle.WaveInfo.Monsters != null)
                        foreach (var mmi in BattleController.Instance.battle.WaveInfo.Monsters)
                        {
                            if (mmi.CharacterID == id)
                            {
                                mi = mmi.Clone<MonsterInfo>();

                            }
                        }
            return mi;
        }

        /// <summary>
        /// Applies one instant action to this slot, writing stat changes into statsLocal. It runs
        /// in order: the proc roll, immunity, the power roll, scaling by subtype, the special
        /// effects (root, silence, moves, summon, resurrect) which return early, and then the
        /// change for each stat. Every path reports through callActionPerformed with the flags
        /// collected. Returns whether the change was applied.
        /// </summary>
        public bool applyAction(Saga.Database.Entities.Action action, BattleSlotBase caster, ref BattleStats statsLocal, ref SkillPerformFlag flag, ref float dt,bool isMainAction= false,float damageReduction= 0.0f)
        {
            BattleSlotBase target = this;
            action._editorFlag = 1; //!for debug purposes
            var casterName = "Player";
            // Without a caster the action counts as coming from "Player": the target's own stats
            // stand in for the caster's, and the level is the target's, or 1 without an entity.
            var casterLevel = Entity != null ? Entity.Level : 1;
            var casterStatsActual = target.statsActual;
            if (caster != null)
            {
                casterStatsActual = caster.statsActual;
                casterLevel = caster.Entity.Level;
                casterName = caster.Title;
            }

            bool isSucceded = false;
            float value = 0;
            var targetStatsActual = statsActual;

            bool failedByProc = false;
            float probRand = UnityEngine.Random.value;
            float thresholdProc = action.ProcChance;
            // Only a ProcChance below 1 is rolled. Example: ProcChance 0.3 and a roll of 0.5 fail
            // and add the Proc flag; a ProcChance of 1 or more always goes ahead.
            if (action.ProcChance < 1.0f)
            {
                failedByProc = !(probRand < thresholdProc);
            }
            if (failedByProc)
            {
                flag |= SkillPerformFlag.Proc;
                isSucceded = false;
                if (debug)
                {
                    Debug.LogFormat("Action NOT PROCCED");
                }
                BattleHandler.Instance.callActionPerformed(caster, target, action, flag, value);
                return isSucceded;
            }
            //if immune to all or frozen to subtype
            if (targetStatsActual.getIsImmuneTo(action.SubType))
            {
                flag |= SkillPerformFlag.Resisted;
                isSucceded = false;
                if (debug)
                {
                    Debug.LogFormat("Action IMMUNITY");
                }

                BattleHandler.Instance.callActionPerformed(caster, target, action, flag, value);
                return isSucceded;
            }

            //instant power calculation or fixed
            float power = 0;
            float c_value0 = 0;
            float c_value1 = 0;
            // A caster's stats drive power unless the power is a ratio; ratio power, or an action
            // with no caster, scales from the target's own stats.
            if (caster && !action.Power.isRatio)
            {
                power = getPowerValueForAction(caster, target, action, ref c_value0, ref c_value1);
            }
            else
            {
                power = getPowerValueForAction(target, target, action, ref c_value0, ref c_value1);
            }
            // AllAbilities scales every subtype except the default branch, which uses the raw
            // power.
            float value4Ability = power * casterStatsActual.AllAbilities;

            if (debug)
            {
                Debug.LogFormat("{0} * casterStatsActual.AllAbilities * (1 - targetStatsActual.isImmuneToAll) * (1 - casterStatsActual.isFrozenAll) = {1}", power, value4Ability);
            }
            float value4AbilityComputed = 0;
            float valueAfterDamageReduction = 0;
            switch (action.SubType)
            {
                case SkillSubTypes.Strike:
                    // Example: value4Ability 100, AbilityStrike 1.2, StrikeResistance 0.25 and
                    // AllResistances 0 give 100 * 1.2 * 0.75 * 1 = 90; a damageReduction of 0.2
                    // leaves 72. Clamping resistances to -1..1 keeps each factor between 0 and 2.
                    value4AbilityComputed =
                        value4Ability * casterStatsActual.AbilityStrike
                        * (1 - Mathf.Clamp( targetStatsActual.StrikeResistance,-1.0f,1.0f))
                        * (1 - Mathf.Clamp(targetStatsActual.AllResistances ,-1.0f,1.0f));
                    valueAfterDamageReduction = value4AbilityComputed *
                        Mathf.Clamp01(1 - damageReduction);
                    if (debug)
                    {
                        Debug.LogFormat("Strike: {0} * {1} * (1-{2}) * (1-{3}) * (1 - {4}) * (1 - {5}) = {6}",
                    value4Ability, casterStatsActual.AbilityStrike,
                    targetStatsActual.isImmuneToStrike,
                    casterStatsActual.isFrozenStrike,
                    targetStatsActual.StrikeResistance, damageReduction, valueAfterDamageReduction);
                    }

                    break;
                case SkillSubTypes.Spell:
                    value4AbilityComputed =
                        value4Ability * casterStatsActual.AbilitySpell *
                        (1 - Mathf.Clamp(targetStatsActual.SpellResistance, -1.0f, 1.0f))
                        * (1 - Mathf.Clamp(targetStatsActual.AllResistances, -1.0f, 1.0f));
                    valueAfterDamageReduction = value4AbilityComputed *
                        Mathf.Clamp01(1 - damageReduction);
                    if (debug)
                    {
                        Debug.LogFormat("Spell: {0} * {1} * (1-{2}) * (1-{3}) * (1 - {4}) * (1 - {5}) = {6}",
                              value4Ability, casterStatsActual.AbilitySpell,
                              targetStatsActual.isImmuneToSpell,
                              casterStatsActual.isFrozenSpell,
                              targetStatsActual.SpellResistance, damageReduction, valueAfterDamageReduction);
                    }
                    break;
                case SkillSubTypes.Technique:
                    value4AbilityComputed =
                        value4Ability * casterStatsActual.AbilityTechnique *
                        (1 - Mathf.Clamp(targetStatsActual.TechniqueResistance, -1.0f, 1.0f))
                        * (1 - Mathf.Clamp(targetStatsActual.AllResistances, -1.0f, 1.0f));
                    valueAfterDamageReduction = value4AbilityComputed *
                        Mathf.Clamp01(1 - damageReduction);
                    if (debug)
                    {
                        Debug.LogFormat("Technique: {0} * {1} * (1-{2}) * (1-{3}) * (1 - {4}) * (1 - {5}) = {6}",
                              value4Ability, casterStatsActual.AbilityTechnique,
                              targetStatsActual.isImmuneToTechnique,
                              casterStatsActual.isFrozenTechnique,
                              targetStatsActual.TechniqueResistance, damageReduction, valueAfterDamageReduction);
                    }
                    break;
                case SkillSubTypes.Curse:
                    value4AbilityComputed =
                        value4Ability * casterStatsActual.AbilityCurse *
                        (1 - Mathf.Clamp(targetStatsActual.CurseResistance, -1.0f, 1.0f))
                        * (1 - Mathf.Clamp(targetStatsActual.AllResistances, -1.0f, 1.0f));

                    valueAfterDamageReduction = value4AbilityComputed *
                        Mathf.Clamp01(1 - damageReduction);
                    if (debug)
                    {
                        Debug.LogFormat("Curse: {0} * {1} * (1-{2}) * (1-{3}) * (1 - {4}) * (1 - {5}) = {6}",
                            value4Ability, casterStatsActual.AbilityCurse,
                               targetStatsActual.isImmuneToCurse,
                               casterStatsActual.isFrozenCurse,
                               targetStatsActual.CurseResistance, damageReduction, valueAfterDamageReduction);
                    }
                    break;
                // Blessing ignores resistances and damage reduction.
                case SkillSubTypes.Blessing://Item
                    value4AbilityComputed =
                        value4Ability * casterStatsActual.AbilityBlessing;

                    valueAfterDamageReduction = value4AbilityComputed;
                    if (debug)
                    {
                        Debug.LogFormat("Blessing or Item: {0} * {1} * (1-{2}) * (1-{3}) * (1 - {4}) * (1 - {5}) = {6}",
                             value4Ability, casterStatsActual.AbilityBlessing,
                              targetStatsActual.isImmuneToBlessing,
                              casterStatsActual.isFrozenBlessing,
                              0, 0, valueAfterDamageReduction);
                    }
                    break;
                default:
                    value4AbilityComputed = power;
                    valueAfterDamageReduction = value4AbilityComputed;
                    break;
            }

            if (debug)
            {
                Debug.LogFormat("Default power = {0} Multiplied power = {1} Power = {2} Power with DRed = {3}",
                         power, value4Ability, value4AbilityComputed,
                          valueAfterDamageReduction);
            }

            // Root only sets the rooted flag; power is not used.
            if (action.Effect == SkillEffects.Root)
            {
                applyActionRoot(target, ref statsLocal, ref dt);
                flag |= SkillPerformFlag.Default;
                BattleHandler.Instance.callActionPerformed(caster, target, action, flag, value);
                return true;
            }
            else if (action.Effect == SkillEffects.Silence)
            {
                applyActionRemove(target, action.Effect2, action.Stats);
                flag |= SkillPerformFlag.Default;
                BattleHandler.Instance.callActionPerformed(caster, target, action, flag, value);
                return true;
            }
            else if (action.Effect == SkillEffects.BackLeft
                || action.Effect == SkillEffects.BackRight
                || action.Effect == SkillEffects.ChangeBack
                || action.Effect == SkillEffects.ChangeFront)
            {
                if (!statsActual.getIsRooted())
                {
                    SlotsList slots = getMoveEffectTarget(action.Effect, target.Fraction, target.Slot, caster.Slot);
                    if (BattleController.Instance)
                    {
                        slots = removeRootedSlots(slots, BattleController.Instance.AllSlots.WithFraction(target.Fraction));
                    }
                    if (!slots.IsEmpty)
                    {
                        if (BattleController.Instance)
                        {
                            var targetSlot = slots.Random;

                            if (action.Effect == SkillEffects.ChangeFront && target.Fraction == Fractions.Monster
                                && target.AsMonster.Unit.isBoss
                                && slots.Contains(Slots.Character1))
                            {
                                targetSlot = Slots.Character1; //should be first
                            }
                            // The occupant of the chosen position is looked up with this slot's
                            // Relation and may be null, in which case applyActionMove moves into
                            // the empty slot.
                            BattleSlotBase targ = BattleController.Instance.AllSlots.WithRelation(Relation).AtSlot(targetSlot);
                            applyActionMove(target, targetSlot, ref dt, targ);
                            flag |= SkillPerformFlag.Default;
                            BattleHandler.Instance.callActionPerformed(caster, target, action, flag, value);
                            return true;
                        }
                    }
                    else
                    {
                        if (debug)
                        {
                            Debug.LogWarning("Couldn't find a slot to move in!");
                        }

                        flag |= SkillPerformFlag.Default;
                        BattleHandler.Instance.callActionPerformed(caster, target, action, flag, value);
                        return true;
                    }
                }
                else
                {
                    if (debug)
                    {
                        Debug.LogWarning("Target is rooted!");
                    }

                    flag |= SkillPerformFlag.Default;// Needed so that we don't apply the damage next
                    BattleHandler.Instance.callActionPerformed(caster, target, action, flag, value);
                    return true;
                }

                // Reached only when positions were found but there is no BattleController; the
                // action then counts as not applied.
                flag |= SkillPerformFlag.None;
                return false;
            }
            else if (action.Effect == SkillEffects.SummonAll) //dead slots check comes by default
            {
                if (debug)
                {
                    Debug.Log("SUMMONNING!!! " + target.Slot);
                }

                if (!string.IsNullOrEmpty(action.Spawns))
                {
                    MonsterInfo mi = getMonsterInfoById(action.Spawns);
                    if (mi != null)
                    {
                        applyActionSummon(target, mi, ref dt);
                        flag |= SkillPerformFlag.Default;
                    }
                    else
                    {
                        Debug.LogErrorFormat("Invalid monster info for spawn action!");
                        flag |= SkillPerformFlag.Default;
                    }
                }
                else
                {

                    if (debug)
                    {
                        Debug.LogError("SUMMONNING FAILED. No MonsterInfo Found");
                    }

                    flag |= SkillPerformFlag.Default;
                }
                BattleHandler.Instance.callActionPerformed(caster, target, action, flag, value);
                return true;
            }

            // A failed revive adds the Proc flag but still returns true, so callers do not treat
            // it as an unapplied action.
            if (action.Effect == SkillEffects.ResurrectSlot7)
            {
                if (debug)
                {
                    Debug.Log("RESURECTING!!! " + target.Slot);
                }
                if (applyActionResurect(target, ref dt))
                {
                    flag |= SkillPerformFlag.Default;
                }
                else
                {
                    flag |= SkillPerformFlag.Proc;
                }
                BattleHandler.Instance.callActionPerformed(caster, target, action, flag, value);
                return true;
            }
            switch (action.Stats)
            {
                // Cooldown actions work on turns rather than stat totals: Regain adds the rounded
                // power to the wait and Damage subtracts it, stopping at 0. Example: power 1.6
                // adds or removes 2 turns.
                case SkillStats.Cooldown:
                    if (action.Effect == SkillEffects.Regain)
                    {
                        int near = Mathf.RoundToInt(power);
                        ActualCooldown += near;
                        isSucceded = true;
                        value = near;
                        if (debug)
                        {
                            Debug.Log("AFFECTING COOLDOWN FOR " + Title + " for +" + near);
                        }
                    }
                    else if (action.Effect == SkillEffects.Damage)
                    {
                        int near = Mathf.RoundToInt(power);
                        ActualCooldown -= near;
                        if (ActualCooldown < 0)
                        {
                            ActualCooldown = 0;
                        }
                        isSucceded = true;
                        value = -near;
                        if (debug)
                        {
                            Debug.Log("AFFECTING COOLDOWN FOR " + Title + " for -" + near);
                        }
                    }
                    else
                    {
                        if (debug)
                        {
                            Debug.LogErrorFormat("Invalid effect {0} for action stat {1}", action.Effect.ToString(), action.Stats.ToString());
                        }
                    }

                    if (isSucceded)
                    {
                        updateStats(action.Stats, (SkillEffects)action.Effect);
                    }
                    break;

                // Regain and Gain add the computed value, Damage and Reduce subtract it. Only
                // Damage is floored: if STR would go below zero, the statsLocal part is set to
                // minus the base STR. statsLocal is this slot's statsRel when called from
                // applyActionForTargets, so statsActual already shows the subtraction.
                case SkillStats.STR:
                    if (action.Effect == SkillEffects.Regain)
                    {
                        statsLocal.affectStatWithValue(action.Stats, value4AbilityComputed, true);
                        isSucceded = true;
                        value = value4AbilityComputed;
                    }
                    else if (action.Effect == SkillEffects.Damage)
                    {
                        statsLocal.affectStatWithValue(action.Stats, -value4AbilityComputed, true);
                        if (statsActual.STR < 0)
                        {
                            statsLocal.STR = -statsBase.STR;
                        }
                        isSucceded = true;
                        value = -value4AbilityComputed;
                    }
                    else if (action.Effect == SkillEffects.Gain)
                    {
                        statsLocal.affectStatWithValue(action.Stats, value4AbilityComputed, true);
                        isSucceded = true;
                        value = value4AbilityComputed;
                    }
                    else if (action.Effect == SkillEffects.Reduce)
                    {
                        statsLocal.affectStatWithValue(action.Stats, -value4AbilityComputed, true);
                        isSucceded = true;
                        value = -value4AbilityComputed;
                    }
                    if (isSucceded)
                    {
                        updateStats(action.Stats, (SkillEffects)action.Effect);
                    }
                    break;

                case SkillStats.DEX:
                    if (action.Effect == SkillEffects.Regain)
                    {
                        statsLocal.affectStatWithValue(action.Stats, value4AbilityComputed, true);
                        isSucceded = true;
                        value = value4AbilityComputed;
                    }
                    else if (action.Effect == SkillEffects.Damage)
                    {
                        statsLocal.affectStatWithValue(action.Stats, -value4AbilityComputed, true);
                        if (statsActual.DEX < 0)
                        {
                            statsLocal.DEX = -statsBase.DEX;
                        }
                        isSucceded = true;
                        value = -value4AbilityComputed;
                    }
                    else if (action.Effect == SkillEffects.Gain)
                    {
                        statsLocal.affectStatWithValue(action.Stats, value4AbilityComputed, true);
                        isSucceded = true;
                        value = value4AbilityComputed;
                    }
                    else if (action.Effect == SkillEffects.Reduce)
                    {
                        statsLocal.affectStatWithValue(action.Stats, -value4AbilityComputed, true);
                        isSucceded = true;
                        value = -value4AbilityComputed;
                    }
                    if (isSucceded)
                    {
                        updateStats(action.Stats, (SkillEffects)action.Effect);
                    }
                    break;

                case SkillStats.INT:
                    if (action.Effect == SkillEffects.Regain)
                    {
                        statsLocal.affectStatWithValue(action.Stats, value4AbilityComputed, true);
                        isSucceded = true;
                        value = value4AbilityComputed;
                    }
                    else if (action.Effect == SkillEffects.Damage)
                    {
                        statsLocal.affectStatWithValue(action.Stats, -value4AbilityComputed, true);
                        if (statsActual.INT < 0)
                        {
                            statsLocal.INT = -statsBase.INT;
                        }
                        isSucceded = true;
                        value = -value4AbilityComputed;
                    }
                    else if (action.Effect == SkillEffects.Gain)
                    {
                        statsLocal.affectStatWithValue(action.Stats, value4AbilityComputed, true);
                        isSucceded = true;
                        value = value4AbilityComputed;
                    }
                    else if (action.Effect == SkillEffects.Reduce)
                    {
                        statsLocal.affectStatWithValue(action.Stats, -value4AbilityComputed, true);
                        isSucceded = true;
                        value = -value4AbilityComputed;
                    }
                    if (isSucceded)
                    {
                        updateStats(action.Stats, (SkillEffects)action.Effect);
                    }
                    break;

                case SkillStats.VIT:
                    if (action.Effect == SkillEffects.Regain)
                    {
                        statsLocal.affectStatWithValue(action.Stats, value4AbilityComputed, true);
                        isSucceded = true;
                        value = value4AbilityComputed;
                    }
                    else if (action.Effect == SkillEffects.Damage)
                    {
                        statsLocal.affectStatWithValue(action.Stats, -value4AbilityComputed, true);
                        if (statsActual.VIT < 0)
                        {
                            statsLocal.VIT = -statsBase.VIT;
                        }
                        isSucceded = true;
                        value = -value4AbilityComputed;
                    }
                    else if (action.Effect == SkillEffects.Gain)
                    {
                        statsLocal.affectStatWithValue(action.Stats, value4AbilityComputed, true);
                        isSucceded = true;
                        value = value4AbilityComputed;
                    }
                    else if (action.Effect == SkillEffects.Reduce)
                    {
                        statsLocal.affectStatWithValue(action.Stats, -value4AbilityComputed, true);
                        isSucceded = true;
                        value = -value4AbilityComputed;
                    }
                    if (isSucceded)
                    {
                        updateStats(action.Stats, (SkillEffects)action.Effect);
                    }
                    break;

                // For immunity stats, Freezed and Immunity set a flag rather than a number; the
                // other four effects change the stat's value like any other stat.
                case SkillStats.Immunity_Physical:
                case SkillStats.Immunity_Spell:
                case SkillStats.Immunity_Tech:
                case SkillStats.Immunity_Curse:
                case SkillStats.Immunity_Blessing:
                case SkillStats.Immunity_Item:

                    if (action.Effect == SkillEffects.Freezed)
                    {
                        statsLocal.setIsFrozen(action.Stats, true);
                        isSucceded = true;
                        updateStats(action.Stats, (SkillEffects)action.Effect);
                    }
                    else if (action.Effect == SkillEffects.Immunity)
                    {
                        statsLocal.setIsImmuneTo(action.Stats, true);
                        isSucceded = true;
                        updateStats(action.Stats, (SkillEffects)action.Effect);
                    }
                    else //use power to increment value if it effects 
                    {
                        if (action.Effect == SkillEffects.Gain)
                        {
                            statsLocal.affectStatWithValue(action.Stats, value4AbilityComputed, true);
                            isSucceded = true;
                            value = value4AbilityComputed;
                        }
                        else if (action.Effect == SkillEffects.Reduce)
                        {
                            statsLocal.affectStatWithValue(action.Stats, -value4AbilityComputed, true);
                            isSucceded = true;
                            value = -value4AbilityComputed;
                        }
                        else if (action.Effect == SkillEffects.Regain)
                        {
                            statsLocal.affectStatWithValue(action.Stats, value4AbilityComputed, true);
                            isSucceded = true;
                            value = value4AbilityComputed;
                        }
                        else if (action.Effect == SkillEffects.Damage)
                        {
                            statsLocal.affectStatWithValue(action.Stats, -value4AbilityComputed, true);
                            isSucceded = true;
                            value = -value4AbilityComputed;
                        }
                        if (isSucceded)
                        {
                            updateStats(action.Stats, (SkillEffects)action.Effect);
                        }
                    }
                    break;
                // Resistance changes are not floored, so Damage or Reduce can make a resistance
                // negative; applyAction later clamps resistances to -1..1 when it uses them.
                case SkillStats.Resistance_Physical:
                case SkillStats.Resistance_Spell:
                case SkillStats.Resistance_Tech:
                case SkillStats.Resistance_Curse:
                case SkillStats.Resistance_All:
                    if (action.Effect == SkillEffects.Gain)
                    {
                        statsLocal.affectStatWithValue(action.Stats, value4AbilityComputed, true);
                        isSucceded = true;
                        value = value4AbilityComputed;
                    }
                    else if (action.Effect == SkillEffects.Reduce)
                    {
                        statsLocal.affectStatWithValue(action.Stats, -value4AbilityComputed, true);
                        isSucceded = true;
                        value = -value4AbilityComputed;
                    }
                    else if (action.Effect == SkillEffects.Regain)
                    {
                        statsLocal.affectStatWithValue(action.Stats, value4AbilityComputed, true);
                        isSucceded = true;
                        value = value4AbilityComputed;
                    }
                    else if (action.Effect == SkillEffects.Damage)
                    {
                        statsLocal.affectStatWithValue(action.Stats, -value4AbilityComputed, true);
                        isSucceded = true;
                        value = -value4AbilityComputed;
                    }
                    if (isSucceded)
                    {
                        updateStats(action.Stats, (SkillEffects)action.Effect);
                    }
                    break;
                // Only Gain and Reduce change recharge time; other effects leave isSucceded false.
                case SkillStats.RechargeTime:
                    if (action.Effect == SkillEffects.Gain)
                    {
                        statsLocal.affectStatWithValue(action.Stats, value4AbilityComputed, true);
                        isSucceded = true;
                        value = value4AbilityComputed;
                    }
                    else if (action.Effect == SkillEffects.Reduce)
                    {
                        statsLocal.affectStatWithValue(action.Stats, -value4AbilityComputed, true);
                        isSucceded = true;
                        value = -value4AbilityComputed;
                    }
                    if (isSucceded)
                    {
                        updateStats(action.Stats, (SkillEffects)action.Effect);
                    }
                    break;


                // Same as the attributes, with the Damage floor done through getStatValue and
                // setStatValue.
                case SkillStats.SPD:
                    if (action.Effect == SkillEffects.Regain)
                    {
                        statsLocal.affectStatWithValue(action.Stats, value4AbilityComputed, true);
                        isSucceded = true;
                        value = value4AbilityComputed;
                    }
                    else if (action.Effect == SkillEffects.Damage)
                    {
                        statsLocal.affectStatWithValue(action.Stats, -value4AbilityComputed, true);
                        if (statsActual.getStatValue(action.Stats)< 0)
                        {
                            statsLocal.setStatValue(action.Stats,-statsBase.getStatValue(action.Stats));
                        }
                        isSucceded = true;
                        value = -value4AbilityComputed;
                    }
                    else if (action.Effect == SkillEffects.Gain)
                    {
                        statsLocal.affectStatWithValue(action.Stats, value4AbilityComputed, true);
                        isSucceded = true;
                        value = value4AbilityComputed;
                    }
                    else if (action.Effect == SkillEffects.Reduce)
                    {
                        statsLocal.affectStatWithValue(action.Stats, -value4AbilityComputed, true);
                        isSucceded = true;
                        value = -value4AbilityComputed;
                    }
                    if (isSucceded)
                    {
                        updateStats(action.Stats, (SkillEffects)action.Effect);
                    }
                    break;
                case SkillStats.AGIL:
                case SkillStats.Charge:
                case SkillStats.CooldownAdditionalBuff:
                case SkillStats.CooldownAdditionalDebuff:
                    if (action.Effect == SkillEffects.Regain)
                    {
                        statsLocal.affectStatWithValue(action.Stats, value4AbilityComputed, true);
                        isSucceded = true;
                        value = value4AbilityComputed;
                    }
                    else if (action.Effect == SkillEffects.Damage)
                    {
                        statsLocal.affectStatWithValue(action.Stats, -value4AbilityComputed, true);
                        if (statsActual.getStatValue(action.Stats) < 0)
                        {
                            statsLocal.setStatValue(action.Stats, -statsBase.getStatValue(action.Stats));
                        }
                        isSucceded = true;
                        value = -value4AbilityComputed;
                    }
                    else if (action.Effect == SkillEffects.Gain)
                    {
                        statsLocal.affectStatWithValue(action.Stats, value4AbilityComputed, true);
                        isSucceded = true;
                        value = value4AbilityComputed;
                    }
                    else if (action.Effect == SkillEffects.Reduce)
                    {
                        statsLocal.affectStatWithValue(action.Stats, -value4AbilityComputed, true);
                        isSucceded = true;
                        value = -value4AbilityComputed;
                    }
                    if (isSucceded)
                    {
                        updateStats(action.Stats, (SkillEffects)action.Effect);
                    }
                    break;

                // These removal stats do nothing here and leave the action not applied.
                case SkillStats.Remove_Blessing:
                case SkillStats.Remove_Curse:
                case SkillStats.Remove_Tech:
                    if (debug)
                    {
                        Debug.LogWarningFormat("Not supported (YET) effect {0} for action stat {1}", action.Effect.ToString(), action.Stats.ToString());
                    }
                    break;
                // All other stats, Health among them, come here, and the HP checks run whatever
                // stat is named. Regain skips dead targets and resets the statsLocal HP to 0 if it
                // would go over base. Example: base 100, relative HP -30, heal 50 gives 120 and is
                // reset to 100 when the other parts are zero.
                default:
                    if (action.Effect == SkillEffects.Regain)
                    {
                        if (debug)
                            Debug.Log("AFFECTING HEALTH RESTORE...");

                        if (statsActual.HP <= 0)
                        {
                            break;
                        }
                        statsLocal.affectStatWithValue(action.Stats, value4AbilityComputed, true);
                        if (statsActual.HP > statsBase.HP)
                        {
                            statsLocal.HP = 0;
                        }

                        value = value4AbilityComputed;
                        isSucceded = true;
                    }
                    else if (action.Effect == SkillEffects.Damage)
                    {
                        // Only Strike and Spell damage can crit; the Crit flag makes it certain. A
                        // crit multiplies the reduced damage by the caster's CrChM.
                        if (action.SubType == SkillSubTypes.Strike || action.SubType == SkillSubTypes.Spell)
                        {
                            bool alwaysCrit = ((int)action.ActionParamaters & (int)ActionTypeFlags.Crit) == (int)ActionTypeFlags.Crit;
                            float critChance = alwaysCrit ? 1 : caster.statsActual.calcCrCh(casterLevel, Entity.Level);
                            float baseCrCh = caster.statsActual.CrCh;

                            if (debug)
                            {
                                Debug.LogFormat("CRITICAL CHANCE FOR CASTER LEVEL {0} and TARGET LEVEL {1} IS {2} : BASE ({3})",
                                    casterLevel, Entity.Level, critChance, baseCrCh);
                            }
                            float random = UnityEngine.Random.value;
                            if (critChance > 0 && critChance >= random)
                            {
                                valueAfterDamageReduction *= casterStatsActual.CrChM;
                                flag |= SkillPerformFlag.Crit;
                                if (debug)
                                {
                                    Debug.Log("CRITICAL\n" + string.Format("CrCh = {0}, random = {1}, Mult = {2} : new power with damage reduction = {3}",
                                        critChance, random, casterStatsActual.CrChM, valueAfterDamageReduction));
                                }
                            }
                        }
                        // HP below zero adds Fatal and floors the statsLocal part at minus the
                        // base HP; HP of exactly 0 adds no Fatal flag, though checkAlive still
                        // treats it as dead.
                        statsLocal.affectStatWithValue(action.Stats, -valueAfterDamageReduction, true);
                        if (statsActual.HP < 0)
                        {
                            flag |= SkillPerformFlag.Fatal;
                            statsLocal.HP = -statsBase.HP;
                        }

                        value = -valueAfterDamageReduction;
                        // OnDamage stores the negative value as LastDamage and fires the damage
                        // event before the stat refresh runs the death check.
                        OnDamage(caster, action, value, flag);
                        isSucceded = true;
                    }
                    else if (action.Effect == SkillEffects.Gain)
                    {
                        if (statsActual.HP <= 0)
                        {
                            break;
                        }
                        statsLocal.affectStatWithValue(action.Stats, value4AbilityComputed, true);

                        value = value4AbilityComputed;
                        isSucceded = true;
                    }
                    else if (action.Effect == SkillEffects.Reduce)
                    {
                        if (statsActual.HP <= 0)
                        {
                            break;
                        }
                        statsLocal.affectStatWithValue(action.Stats, -value4AbilityComputed, true);
                        if (statsActual.HP < 0)
                        {
                            flag |= SkillPerformFlag.Fatal;
                        }

                        value = -value4AbilityComputed;
                        isSucceded = true;
                    }

                    if (isSucceded)
                    {
                        updateStats(action.Stats, (SkillEffects)action.Effect);
                    }
                    break;
            }

            // Default is added only when the change was applied; the performed event fires in
            // either case.
            if (isSucceded)
            {
                flag |= SkillPerformFlag.Default;
            }

            BattleHandler.Instance.callActionPerformed(caster, target, action, flag, value);

            return isSucceded;
        }

        /// <summary>
        /// Removing a passive effect rebuilds all effect stats without ticking durations, so its
        /// bonus disappears at once.
        /// </summary>
        public void removeEffect(Effect effect)
        {
            effects.removeEffect(effect, this);
            if (effect.action.IsPassive)
            {
                rebuildLocalEffects(BattleController.Instance.AllSlots,false);
                updateVisualStates();
            }
        }

        /// <summary>
        /// Adds or refreshes an effect on this slot and returns it. The effect is classed from the
        /// action: Perk, Equipment, Global (which wins for Global type or Special duration) or
        /// Persistent for RealTime. A RealTime action is turned into a PersistentAction stamped
        /// with server time. An existing persistent effect is replaced, an existing timed effect
        /// only has its duration reset, and an existing permanent one is left alone.
        /// </summary>
        public Effect applyEffect(Saga.Database.Entities.Action action, BattleSlotBase caster, bool immediate, BattleSlots characters, BattleSlots previous, 
            Relation casterRelation, Fractions casterFraction, int casterLevel ,bool dontApplyNow  = false, bool _isConditional = false)
        {
            if (debug)
            {
                Debug.LogFormat("[APPLY EFFECT] Caster [{0}] applies effect on [{1}]", caster ? caster.LocalizedName : "Unknown", LocalizedName);
            }

            ActionType effType = ActionType.Skill;

            if (action.Type == SkillTypes.Perk)
            {
                effType = ActionType.Perk;
            }
            else if (action.Type == SkillTypes.Equippment)
            {
                effType = ActionType.Equippment;
            }

            if (action.Type == SkillTypes.Global || action.Duration == Duration.Special)
            {
                effType = ActionType.Global;
            }else if(action.Duration == Duration.RealTime)
            {
                effType = ActionType.Persistent;
                PersistentAction pac = null;
                // A plain action is rebuilt as a PersistentAction by parsing its JSON, so that
                // AppliedOn can be stamped.
                if(action is PersistentAction)
                {
                    pac = action.AsPersistentAction;
                }
                else
                {
                    pac = new PersistentAction();
                    pac.Parse(action.ToJSON);
                    pac.AppliedOn = PlayerInfo.GetServerTime();
                    pac.importActionDerivedData(action.getSkill());
                    action = pac;
                }
                if (debug)
                {
                    Debug.Log("[APPLY EFFECT] Applied realtime effect until " + (pac.AppliedOn + pac.RealDuration));
                }
            }

            Effect effect = null;
            // Boost actions are matched with their own lookup; all others with findEffect for the
            // same action and caster.
            if (action.Type == SkillTypes.Boost)
            {
                effect = effects.findBoostEffect(action, caster);
            }
            else
                effect = effects.findEffect(action, caster);
            
            // An existing persistent effect is removed so the new one starts from a fresh
            // AppliedOn time.
            if(effect != null)
                if (effect.action is PersistentAction)
                {
                    effects.removeEffect(effect, this);
                    effect = null;
                }
             

            if (effect == null)
            {
                if (caster)
                {
                    effect = effects.addEffect(action, caster, this, effType);
                }
                else
                {
                    effect = effects.addEffect(action, casterRelation, casterFraction, casterLevel, this, effType);
                }
                effect.owner = this;
                addEffect(effect);
                effect.isConditional = _isConditional;
                effect.performed = false;

                effect.previous = previous;
                    
                //!if must effect be applied immediate
                if (immediate && characters != null && !dontApplyNow)
                {
                    if (debug)
                    {
                        Debug.LogFormat("[APPLY EFFECT] {0} will be applied IMMEDIATELY!", LocalLang.findTextWithStringId(action.getTitleId()));
                    }
                    var tTargets = refineSlotsByAction(characters, action.Effect, action.Stats);
                    effect.performed = false;
                    effects.updateSingleEffect(effect, this, tTargets, false, true);
                    effect.performed = true;
                }
                else
                {
                    if (effect.action.Rate == Rates.STAYS && effect.durationElapsed == 0)
                    {
                        if (debug)
                        {
                            Debug.LogFormat("[APPLY EFFECT] {0} will NOT be applied next update! [DUR:{1}]", LocalLang.findTextWithStringId(action.getTitleId()), effect.action.getDurationInTurns());
                        }
                    }
                    else if (debug)
                    {
                        Debug.LogFormat("[APPLY EFFECT] {0} will be applied next update! [IMM:{1}] [DONTAPPLYNOW:{2}]",  LocalLang.findTextWithStringId(action.getTitleId()), immediate,dontApplyNow);
                    }
                }
            }
            else if (!effect.isPermanent)
            {
                // Re-applying refreshes rather than stacks: elapsed duration is set to the
                // action's turn count.
                effect.durationElapsed = action.getDurationInTurns();
                BattleHandler.Instance.callEffectUpdated(effect);
                if (debug)
                {
                    Debug.LogFormat("[APPLY EFFECT] ADDING DURATION TO EFFECT {0}", LocalLang.findTextWithStringId(action.getTitleId()));
                }
            }
            else if(debug)
            {
                Debug.LogFormat("[APPLY EFFECT] IGNORING ACTION {0} IT IS THE SAME AS {1}", LocalLang.findTextWithStringId(action.getTitleId()),LocalLang.findTextWithStringId(effect.action.getTitleId()));
            }

            return effect;
        }

        /// <summary>
        /// Applies an action to every target in info and returns the longest hit, death or move
        /// time, so callers can delay the next step. Conditional actions are only registered and
        /// return 0. Actions with a duration, or passive ones, become effects on each target; the
        /// rest change statsRel at once. For Strike or Spell Health damage or reduction, each
        /// target first rolls evasion and block.
        /// </summary>
        public static float applyActionForTargets(ApplyActionInfo info)
        {
            if (debug)
            {
                Debug.LogFormat("-- [APPLY ACTION FOR TARGETS] - {0}({1}{2}) by {3} on {4}\n",
                    LocalLang.findTextWithStringId(info.action.getTitleId()),
                    info.action.Effect.ToString(), info.action.Stats.ToString(),
                    info.caster ? info.caster.Title : "GOD", info.targets.ToString());
            }

            float afterEffectTime = 0;

            if (info.action.HasCondition)
            {
                BattleHandler.Instance.callConditianalActionAdded(info);
                if (debug)
                {
                    Debug.Log("[APPLY ACTION FOR TARGETS] - CANCELLED - ACTION HAS CONDITION THUS WILL BE APPLIED WHEN TRIGGERRED");
                }
                return afterEffectTime;
            } 

            string casterString = "Player";
            if( info.caster != null)
            {
                // A caster's own level replaces the level stored in info.
                info.casterLevel = info.caster.Entity.Level;
                casterString = info.caster.Title;
            }

            var flag = info.flag;
            foreach (var target in info.targets)
            {
                // Flags start again from the incoming value for each target, so one target's crit
                // or evade does not leak into the next.
                info.flag = flag;
                if (info.isMainAction)
                {
                    info.flag |= SkillPerformFlag.Main;
                    // isMainAction needs a caster, since the Selected flag compares against its
                    // saved main target.
                    if(target == info.caster._savedMainTarget)
                        info.flag |= SkillPerformFlag.Selected;
                }

                if (info.isGlobalAction)
                {
                    info.flag |= SkillPerformFlag.PlayerEffect;
                }

                if(info.trigger != ActionConditionTrigger.None)
                {
                    info.flag |= SkillPerformFlag.Conditional;
                    ((DbBase)info.action)._userData = info.conditionAction;
                    if(((DbBase)info.action)._userData == null)
                    {
                        if(debug)
                        {
                            Debug.LogError("[APPLY ACTION FOR TARGETS] info.conditionAction was null");
                        }
                    }
                }

                if (info.action.HasDuration || info.action.IsPassive)
                {
                    bool applyImmediate = info.action.ApplyEffectImmediate;
                    if(debug)
                        Debug.LogFormat("[APPLY ACTION FOR TARGETS] - APPLYING EFFECT {0} on {1} IsImmediate = {2} ApplyConditions = {3} IsPassive = {4} HasDuration = {5}",
                            info.action.Effect.ToString(), target.Entity != null? LocalLang.findTextWithStringId( target.Entity.Name) : string.Empty,
                            applyImmediate, info.applyConditions, info.action.IsPassive, info.action.HasDuration);

                    Effect eff = null;
                    // The effect copy targets Self with a Friendly relation, since it lives on the
                    // target and acts on its holder; RealTime copies are added without applying
                    // them now.
                    var actionCopy = info.action.Copy(info.applyConditions, 0);
                    actionCopy.Relation = Relation.Friendly;
                    actionCopy.Target = Targets.Self;
                    actionCopy._userData = info.action._userData;
                    // With no caster, the target stands in as caster; info is changed, so later
                    // targets in the same loop also use this first target.
                    if (info.caster == null)
                    {
                        info.caster = target;
                    }
                    actionCopy.importActionDerivedData(info.skill);
                    eff = target.applyEffect(actionCopy, info.caster, applyImmediate, info.characters, info.previous, info.casterRelation, info.casterFraction, info.casterLevel, actionCopy.Duration == Duration.RealTime);
                    eff.performed = false;
                    info.AddEffect(eff);
                }
                else
                {
                    float damageReduction = 0;
                    if (info.action.Stats == SkillStats.Health)
                    {
                        if(info.action.Effect == SkillEffects.Damage || info.action.Effect == SkillEffects.Reduce)
                        {
                            //check for evasion and block chances only for sword and magic
                            if (info.action.SubType == SkillSubTypes.Strike || info.action.SubType == SkillSubTypes.Spell)
                            {
                                //check for evasion
                                float random = UnityEngine.Random.value;

                                // Example: evCh 0.15 and a roll of 0.1 means an evasion, which
                                // adds Evaded, clears LastDamage and skips this target.
                                float evCh = target.statsActual.calcEvCh(info.casterLevel, target.Entity.Level);

                                if (random < evCh)
                                {
                                    if (debug)
                                    {
                                        Debug.LogFormat("[APPLY ACTION FOR TARGETS] EVASION: {0} evaded attack of {1} (Ch0:{2}, ChTotal:{3}, targetDEX:{4}, casterLvl:{5}) random Ch = {6}",
                                           target.Title, casterString,
                                           target.statsActual.EvCh, evCh,
                                           target.statsActual.DEX,
                                           info.casterLevel, random);
                                    }

                                    info.flag |= SkillPerformFlag.Evaded;
                                    target.resetLastDamage();
                                    BattleHandler.Instance.callActionPerformed(info.caster, target, info.action, info.flag, 0);
                                    continue;
                                }
                                else
                                {
                                    //set damage reduction for block

                                    float blockChance = target.statsActual.calcBlCh(info.casterLevel, target.Entity.Level);

                                    if (UnityEngine.Random.value < blockChance)
                                    {
                                        // A block doubles the target's damage reduction, capped at
                                        // 1. Example: 0.3 becomes 0.6 and 0.7 becomes 1.0, a full
                                        // block; without a block the plain reduction applies.
                                        damageReduction = Mathf.Clamp01(target.statsActual.calcDamageReduction(info.casterLevel, target.Entity.Level) * 2.0f);
                                        if (debug)
                                        {
                                            Debug.LogFormat("[APPLY ACTION FOR TARGETS] BLOCKED: {0} blocked attack of {1} (reduction:{2})",
                                            target.Title, casterString,
                                            damageReduction);
                                        }

                                        info.flag |= SkillPerformFlag.Blocked;
                                    }
                                    else
                                    {
                                        damageReduction = target.statsActual.calcDamageReduction(info.casterLevel, target.Entity.Level);
                                    }
                                }
                            }
                            else //reduce damage
                            {
                                    // Other subtypes of damage or reduction get the plain damage
                                    // reduction with no evade or block roll.
                                    damageReduction = target.statsActual.calcDamageReduction(info.casterLevel, target.Entity.Level);
                            }
                        }
                    }

                    if (debug)
                    {
                        Debug.LogFormat("[APPLY ACTION FOR TARGETS] Applying {0} by {1} on {2}",
                            info.action.ToString(), info.caster ? info.caster.Title : "GOD", target.Title);
                    }
                    // Health and life are recorded before the change so the health event fires
                    // only on a real change, and the death animation and kill event only when this
                    // action killed the target.
                    float oldHealth = target.ActiveHealth;
                    bool oldIsAlive = target.Alive;

                    if (target.applyAction(info.action, info.caster, ref target.statsRel, ref info.flag, ref afterEffectTime, info.isMainAction, damageReduction))
                    {
                        if (oldHealth != target.ActiveHealth)
                        {
                            BattleHandler.Instance.callUnitHealthChanged(info.caster, target);
                        }

                        if (target.Alive)
                        {
                            // A living target plays the hit animation only for main Health damage.
                            if(info.isMainAction && info.action.Stats == SkillStats.Health && info.action.Effect == SkillEffects.Damage)
                                afterEffectTime = Mathf.Max(afterEffectTime, target.startGetHit());
                        }
                        else if(oldIsAlive)
                        {
                            afterEffectTime = Mathf.Max(afterEffectTime, target.startDeath());

                            if (info.caster != null)
                            {
                                BattleHandler.Instance.callUnitKilled(info.caster, target);
                            }
                        }
                    }
                }
            }
            return afterEffectTime;
        }

        /// <summary>
        /// Revives a dead target and sets dt to 0.5 on success. A character gets its HP parts
        /// cleared, base stats rebuilt and perks, equipment and global effects re-applied. A
        /// monster is revived in place from a cloned entity with no rewards when no living monster
        /// holds its position. Otherwise it is moved to the first free monster position; with none
        /// free, or no controller, the revive fails.
        /// </summary>
        public static bool applyActionResurect(BattleSlotBase target, ref float dt)
        {
            if (target.Fraction == Fractions.Character)
            {
                if (debug)
                {
                    Debug.Log("Reviving unit: " + target.Title);
                }

                dt = 0.5f;
                target.statsEffectsRel.HP = 0;
                target.statsRel.HP = 0;

                if (BattleController.Instance)
                {
                    target.statsBase = BattleStats.statsForUnit(target.Entity, target.balance);
                    target.inintializePerksAndEquippment(BattleController.Instance.AllSlots);
                    target.applyGlobalEffects(BattleController.Instance.AllSlots, BattleController.Instance.battle.PersistentPlayerActions);
                }

                target.setAlive();
                target._oldAlive = true;
                BattleHandler.Instance.callUnitRevived(target);

                return true;
            }
            else if (BattleController.Instance)
            {
                // The dead target is not counted by Alive(), so only another living monster on
                // this position blocks an in-place revive.
                if (BattleController.Instance.AllSlots.WithFraction(Fractions.Monster).Alive().AtSlot(target.Slot) == null)
                {
                    if (debug)
                    {
                        Debug.Log("Reviving monster: " + target.Title + " ON THE SAME SLOT (" + target.Slot.ToString() + ")");
                    }
                    dt = 0.5f;
                    var mi = target.Entity.Clone<MonsterInfo>();
                    mi.Rewards = new InventoryItemInfoList();

                    target.Entity = mi;
                    target.statsEffectsRel.HP = 0;
                    target.statsRel.HP = 0;
                    target.setAlive();
                    target._oldAlive = true;
                    BattleHandler.Instance.callUnitRevived(target);
                    return true;
                }
                else
                {

                    if (debug)
                    {
                        Debug.Log("Reviving monster: " + target.Title + " ON A DIFFERENT SLOT");
                    }
                    var battleSlots = BattleController.Instance.AllSlots.WithFraction(Fractions.Monster).Alive();

                    Slots emptySlot = Slots.NONE;
                    // Searched in order, so the free position with the lowest index is taken.
                    Slots[] slots = new Slots[] { Slots.Monster1, Slots.Monster2, Slots.Monster3, Slots.Monster4, Slots.Monster5 };
                    foreach (var slot in slots)
                    {
                        if (battleSlots.AtSlot(slot) == null)
                        {
                            emptySlot = slot;
                            break;
                        }
                    }

                    if (emptySlot != Slots.NONE)
                    {
                        BattleSlotBase other = BattleController.Instance.AllSlots.WithFraction(Fractions.Monster).AtSlot(emptySlot);
                        var thisSlot = target;
                        if (debug)
                        {
                            Debug.Log("Reviving monster: " + target.Title + " ON " + emptySlot.ToString() + "(" + other.Slot.ToString() + ")");
                        }
                        // Swap slots
                        var tempSlot = target.Slot;
                        target.Slot = other.Slot;
                        other.Slot = tempSlot;

                        var tempVec3 = thisSlot.transform.position;
                        var otherVec3 = other.transform.position;

                        var thisParent = thisSlot.transform.parent;
                        var otherParent = other.transform.parent;
                        // Parents are swapped without keeping world position, then the saved world
                        // positions are set crosswise so each slot lands at the other's former
                        // spot.
                        thisSlot.transform.SetParent(otherParent,false);
                        other.transform.SetParent(thisParent,false);

                        thisSlot.transform.position = otherVec3;
                        other.transform.position = tempVec3;

                        if (thisSlot is BattleSlotMonster)
                        {
                            (thisSlot as BattleSlotMonster).updateSortingOrders();
                            (thisSlot as BattleSlotMonster).updateInputPriority();
                        }
                        if (other is BattleSlotMonster)
                        {
                            (other as BattleSlotMonster).updateSortingOrders();
                            (other as BattleSlotMonster).updateInputPriority();
                        }

                        dt = 0.5f;
                        var mi = target.Entity.Clone<MonsterInfo>();
                        mi.Rewards = new InventoryItemInfoList();

                        target.Entity = mi;
                        target.statsEffectsRel.HP = 0;
                        target.statsRel.HP = 0;
                        target.setAlive();
                        target._oldAlive = true;
                        BattleHandler.Instance.callUnitRevived(target);
                        return true;
                    }
                    else
                    {
                        if (debug)
                        {
                            Debug.LogError("Can not revive monster: " + target.Title + " NO FREE SLOT FOUND [" + battleSlots.ToString() + "]");
                        }
                    }
                }
            }
            else
            {
                if (debug)
                {
                    Debug.LogError("Can not revive monster: " + target.Title + " Battle is NULL");
                }
            }
            return false;
        }

        /// <summary>
        /// Spawns a monster into the target's position unless a living unit already holds it. The
        /// new slot is always registered as Hostile, gets its perks and equipment, and grows in
        /// over at least 0.5 s.
        /// </summary>
        public static void applyActionSummon(BattleSlotBase target, MonsterInfo mi, ref float dt)
        {
            if (BattleController.Instance)
            {
                BattleSlotBase checker = BattleController.Instance.AllSlots.WithRelation(target.Relation).AtSlot(target.Slot);
                if (checker && checker.Entity != null && checker.Alive)
                {
                    Debug.LogErrorFormat("This slot: '{0}' allready has a unit in it!", checker.Title);
                    return;
                }
            }

            if (mi != null)
            {
                BattleSlotMonster bsm = (BattleSlotMonster)BattleController.Instance.spawnMonster(target.Slot);
                if (bsm)
                {
                    bsm.Entity = mi;
                    BattleController.Instance.SetUnit(Relation.Hostile, bsm.Slot, bsm);
                    bsm.inintializePerksAndEquippment(BattleController.Instance.AllSlots);
                    if (debug)
                        Debug.Log("Monster spawned!");
                    dt = Mathf.Max(dt, 0.5f);

                    bsm.startGrowAnimation(dt);
                    BattleHandler.Instance.callUnitSpawned(bsm);
                }
                else if (debug)
                {
                    Debug.LogWarning("SUMMONNING FAILED. Couldn't spawn monster at specified slot");
                }
            }
            else if (debug)
                Debug.LogWarning("SUMMONNING FAILED. Null Monster Info");
            
        }
        /// <summary>
        /// Replaces the target with a newly spawned monster at the same position and relation. On
        /// the friendly side, only the new slot receives the player's global persistent actions.
        /// </summary>
        public static void applyActionTransform(BattleSlotBase target,MonsterInfo mi, ref float dt)
        {
            if (target)
            {
                BattleController.Instance.RemoveUnit(target);
            }
            if (mi != null)
            {
                BattleSlotMonster bsm = (BattleSlotMonster)BattleController.Instance.spawnMonster(target.Slot);
                if (bsm)
                {
                    bsm.Entity = mi;
                    BattleController.Instance.SetUnit(target.Relation, target.Slot, bsm);
                    bsm.inintializePerksAndEquippment(BattleController.Instance.AllSlots);
                    if (bsm.Relation == Relation.Friendly)
                    {
                        bsm.applyGlobalEffects(BattleSlots.WithSlots(bsm), BattleController.Instance.battle.PersistentPlayerActions);
                    }
                    if (debug)
                        Debug.LogFormat("{0} spawned!",bsm.Title);
                    dt = Mathf.Max(dt, 0.5f);

                    bsm.startGrowAnimation(dt);
                    BattleHandler.Instance.callUnitSpawned(bsm);
                }
                else if (debug)
                {
                    Debug.LogWarning("SUMMONNING FAILED. Couldn't spawn monster at specified slot");
                }
            }
            else if (debug)
                Debug.LogWarning("SUMMONNING FAILED. Null Monster Info");
        }

        /// <summary>
        /// Sets the rooted flag in the given stats part and refreshes through the Root effect, so
        /// updateIsRooted reports the change.
        /// </summary>
        public static void applyActionRoot(BattleSlotBase target, ref BattleStats localStats, ref float dt)
        {
            if (debug)
            {
                Debug.Log("Appliying ROOT on " + target.Title);
            }
            localStats.setIsRooted(true);
            target.updateStats(SkillStats.Empty, SkillEffects.Root);

            if (debug)
            {
                Debug.Log("ROOT Applied");
            }
        }

        /// <summary>
        /// Removes effects from skills or focus only, optionally only those with the given effect,
        /// then by category: blessing, curse, technique or focus subtype, or all of them for an
        /// Empty stat. Any other stat removes nothing. FindAll returns new lists, so removing from
        /// target.effects while looping over them is allowed.
        /// </summary>
        public static void applyActionRemove(BattleSlotBase target, SkillEffects effect, SkillStats stat)
        {
            List<Effect> finded = target.effects;
            finded = finded.FindAll(x => x.action.Type == SkillTypes.Skill || x.action.Type == SkillTypes.Focus);

            if (effect != SkillEffects.Empty)
            {
                finded = finded.FindAll(x => x.action.Effect == effect);
            }

            if (stat == SkillStats.Remove_Blessing)
            {
                var p_finded = finded.FindAll(x => x.action.SubType == SkillSubTypes.Blessing);
                foreach (var eff in p_finded)
                {
                    target.effects.removeEffect(eff, target);
                }
            }
            else if (stat == SkillStats.Remove_Curse)
            {
                var p_finded = finded.FindAll(x => x.action.SubType == SkillSubTypes.Curse);
                foreach (var eff in p_finded)
                {
                    target.effects.removeEffect(eff, target);
                }
            }
            else if (stat == SkillStats.Remove_Tech)
            {
                var p_finded = finded.FindAll(x => x.action.SubType == SkillSubTypes.Technique);
                foreach (var eff in p_finded)
                {
                    target.effects.removeEffect(eff, target);
                }
            }
            else if (stat == SkillStats.Remove_Focus)
            {
                var p_finded = finded.FindAll(x => x.action.Type == SkillTypes.Focus);
                foreach (var eff in p_finded)
                {
                    target.effects.removeEffect(eff, target);
                }
            }
            else if (stat == SkillStats.Empty)
            {
                var all_finded = finded;
                foreach (var eff in all_finded)
                {
                    target.effects.removeEffect(eff, target);
                }
            }
        }

        /// <summary>
        /// Moves a slot to a formation position. Nothing happens while either slot is moving or
        /// either is rooted. With an occupant, the two swap Slot values and parents, keeping world
        /// position, and both animate to their new slot positions. With no occupant, the slot takes
        /// the empty position under the controller's hostile monster slot of that index. dt grows
        /// to the move time.
        /// </summary>
        public static void applyActionMove(BattleSlotBase battleSlotFrom, Saga.Common.Slots destSlot, ref float dt, BattleSlotBase battleSlotTo)
        {
            if (battleSlotFrom.isMoving)
            {
                if (debug)
                {
                    Debug.LogWarning("SLOT FROM " + battleSlotFrom.Title + " IS ALLREADY MOVING");
                }
                return;
            }
            if (battleSlotTo != null)
            {
                if (battleSlotTo.isMoving)
                {
                    if (debug)
                    {
                        Debug.LogWarning("SLOT TO " + battleSlotTo.Title + " IS ALLREADY MOVING");
                    }
                    return;
                }
                if (debug)
                {
                    Debug.LogFormat("Moving slot {0} from {1} to {2}:{3}",
                        battleSlotFrom.Title,
                        battleSlotFrom.Slot,
                        destSlot,
                        battleSlotTo.Title);
                }
                if (battleSlotFrom.statsActual.getIsRooted())
                {
                    if (debug)
                    {
                        Debug.LogWarning("SLOT FROM " + battleSlotFrom.Title + " IS ROOTED");
                    }
                    return;
                }
                if(battleSlotTo.statsActual.getIsRooted())
                {
                    if (debug)
                    {
                        Debug.LogWarning("SLOT TO " + battleSlotTo.Title + " IS ROOTED");
                    }
                    return;
                }
                
                if(debug)
                    Debug.Log("Moving " + battleSlotFrom.Slot.ToString() + " to (NOT EMPTY) " + destSlot.ToString());

                Slots sourceSlot = battleSlotFrom.Slot;
                battleSlotFrom.Slot = battleSlotTo.Slot;
                battleSlotTo.Slot = sourceSlot ;

                Transform parentFrom = battleSlotFrom.transform.parent;
                Transform parentTo = battleSlotTo.transform.parent;
                battleSlotFrom.transform.SetParent(parentTo,true);
                battleSlotTo.transform.SetParent(parentFrom,true );

                Vector3 fromPosInit = battleSlotFrom.transform.position;
                Vector3 fromPosDest = BattleController.getPositionForUnitAndSlot( battleSlotFrom,battleSlotFrom.Slot );

                Vector3 toPosInit = battleSlotTo.transform.position;
                Vector3 toPosDest = BattleController.getPositionForUnitAndSlot(battleSlotTo, battleSlotTo.Slot);

                // The duration is the distance times the controller's move-back time. Example: a
                // distance of 2 and a time of 0.3 give 0.6 s; the occupant uses the same duration.
                float distFrom = Vector3.Distance(fromPosInit,fromPosDest) * BattleController.Instance.timeForAnimationMoveBack;
                dt = Mathf.Max(dt, distFrom);
                MoveAnimation.CreateOrAdd(battleSlotFrom.gameObject, fromPosInit, fromPosDest, distFrom, true).OnFinishedEvent += BattleSlotBase_OnFinishedEvent;
                battleSlotFrom.isMoving = true;

                MoveAnimation.CreateOrAdd(battleSlotTo.gameObject, toPosInit, toPosDest, distFrom, true).OnFinishedEvent += BattleSlotBase_OnFinishedEvent;
                battleSlotTo.isMoving = true;

                if (battleSlotFrom is BattleSlotMonster)
                {
                    (battleSlotFrom as BattleSlotMonster).updateSortingOrders();
                    (battleSlotFrom as BattleSlotMonster).updateInputPriority();
                }

                if (battleSlotTo is BattleSlotMonster)
                {
                    (battleSlotTo as BattleSlotMonster).updateSortingOrders();
                    (battleSlotTo as BattleSlotMonster).updateInputPriority();
                }
            }
            else
            {
                if (debug)
                {
                    Debug.LogFormat("Moving slot {0} from {1} to {2}",
                        battleSlotFrom.Title,
                        battleSlotFrom.Slot,
                        destSlot);
                }

                if (battleSlotFrom.statsActual.getIsRooted())
                {
                    return;
                }

                if (debug)
                {
                    Debug.Log("Moving " + battleSlotFrom.Slot.ToString() + " to (EMPTY) " + destSlot.ToString());
                }
                battleSlotFrom.Slot = destSlot;
                if (debug)
                {
                    Debug.Log(destSlot.ToString());
                }
                int slotInt = BattleController.Instance.slotToIndex(destSlot);
                Transform parent = BattleController.Instance.hostileMonstersSlots[slotInt].transform;
                Transform parentfrom = battleSlotFrom.transform.parent;

                battleSlotFrom.transform.SetParent(parent,true);

                Vector3 fromPosInit = battleSlotFrom.transform.position;
                Vector3 fromPosDest = BattleController.getPositionForUnitAndSlot(battleSlotFrom, battleSlotFrom.Slot);

                float distFrom = Vector3.Distance(fromPosInit, fromPosDest) * BattleController.Instance.timeForAnimationMoveBack;
                dt = Mathf.Max(dt, distFrom);
                MoveAnimation.CreateOrAdd(battleSlotFrom.gameObject, fromPosInit, fromPosDest, distFrom, true).OnFinishedEvent += BattleSlotBase_OnFinishedEvent;
                battleSlotFrom.isMoving = true;

                if (battleSlotFrom is BattleSlotMonster)
                {
                    (battleSlotFrom as BattleSlotMonster).updateSortingOrders();
                    (battleSlotFrom as BattleSlotMonster).updateInputPriority();
                }
            }
        }

        /// <summary>
        /// Clears isMoving when a MoveAnimation ends, so the slot can be moved again.
        /// </summary>
        static void BattleSlotBase_OnFinishedEvent(GameObject go)
        {
            var bsb = go.GetComponent<BattleSlotBase>();
            if (bsb)
            {
                bsb.isMoving = false;
            }
        }

        /// <summary>
        /// Rolls an action's power. Ratio power is fixedValue times a stat, actual or base
        /// according to UseActual. isPrev power is fixedValue times the target's LastDamage, or 0
        /// with no target. Fixed power is fixedValue itself. Otherwise it is the four actual
        /// attributes, each weighted. The result is multiplied by the action Level and spread by
        /// spreadRange. Example: fixed 10 at level 3 gives 30, and a spread of 0.1 rolls between 27
        /// and 33. Level 0 gives 0; a null power gives 0 without a roll.
        /// </summary>
        public static float getPowerValueForAction(BattleStats casterStatsActual, BattleStats casterStatsBase, Saga.Database.Entities.Action action, ref float value0, ref float value1, BattleSlotBase target)
        {
            float power = 0.0f;

            //if target == null, no need for PREV power

            if (action != null)
                if (action.Power != null)
                {
                    if (action.Power.isRatio)
                    {
                        power = action.Power.fixedValue * (action.UseActual ? casterStatsActual.getStatValue(action.Stats) : casterStatsBase.getStatValue(action.Stats));
                    }
                    else if (action.Power.isPrev)
                    {
                        if (target)
                        {
                            power = action.Power.fixedValue * target.getLastDamage();
                        }
                        else
                        {
                            power = 0;
                        }
                    }
                    else if (action.Power.isFixed)
                    {
                        power = action.Power.fixedValue;
                    }
                    else
                    {
                        float STR =  casterStatsActual.ActualSTR * action.Power.kSTR;
                        float DEX =  casterStatsActual.ActualDEX * action.Power.kDEX;
                        float INT =  casterStatsActual.ActualINT * action.Power.kINT;
                        float VIT =  casterStatsActual.ActualVIT * action.Power.kVIT;
                        power = STR + DEX + INT + VIT;
                    }

                    if (action.Level == 0)
                    {
                        if(debug)
                        {
                            Debug.LogWarning("This action is Level 0 BITCH!!");
                        }
                    }
                    //apply level multiplier
                    float totalValue = power * action.Level;

                    float deviation = totalValue * action.Power.spreadRange;
                    // value0 and value1 return the roll's bounds to the caller.
                    value0 = totalValue - deviation;
                    value1 = totalValue + deviation;

                    return UnityEngine.Random.Range(value0, value1);
                }

            if (debug)
            {
                Debug.LogWarning("This stat has no power data!");
            }
            return 0;
        }

        /// <summary>
        /// Uses the caster's actual and base stats; target is only used for isPrev power.
        /// </summary>
        public static float getPowerValueForAction(BattleSlotBase caster, BattleSlotBase target, Saga.Database.Entities.Action action, ref float value0, ref float value1)
        {
            return getPowerValueForAction(caster.statsActual, caster.statsBase, action, ref value0, ref value1, target);
        }



        public static bool isSkillEffectMove(SkillEffects eff)
        {
            if (eff == SkillEffects.BackLeft) return true;
            if (eff == SkillEffects.BackRight) return true;
            if (eff == SkillEffects.ChangeBack) return true;
            if (eff == SkillEffects.ChangeFront) return true;
            return false;
        }


        /// <summary>
        /// Random.Range with ints excludes the upper bound, so every index is valid; an empty array
        /// cannot be used.
        /// </summary>
        public static Slots getRandomSlot(params Slots[] slots)
        {
            return slots[UnityEngine.Random.Range(0, slots.Length)];
        }

        /// <summary>
        /// Removes positions whose occupant is rooted. They are collected first because a list
        /// cannot change while it is enumerated. The same list is changed and returned.
        /// </summary>
        public static SlotsList removeRootedSlots(SlotsList slots, BattleSlots characters)
        {
            SlotsList r_slots = new SlotsList();
            foreach (var slot in slots)
            {
                var item = characters.AtSlot(slot);
                if (item != null)
                {
                    if (item.statsActual.getIsRooted())
                    {
                        r_slots.Add(slot);
                    }
                }
            }

            foreach (var slot in r_slots)
            {
                slots.Remove(slot);
            }

            return slots;
        }

        /// <summary>
        /// Table of allowed destinations. Monsters: BackLeft from 1-3 goes to 4 or 5; ChangeFront
        /// goes from 4 to 1 or 2, and from 5 to 1 or 3; ChangeBack swaps 4 with 5 and 2 with 3;
        /// BackRight goes to the other target's slot. Characters: BackLeft from 1-3 goes to 4;
        /// ChangeFront from 4 goes to 1-3; ChangeBack swaps 2 with 3; BackRight only to 2 or 3. Any
        /// other case gives an empty list.
        /// </summary>
        public static SlotsList getMoveEffectTarget(SkillEffects actionEffect, Fractions fraction, Slots targetSlot, Slots otherTargetSlot)
        {
            SlotsList slots = new SlotsList();
            if (fraction == Fractions.Monster)
            {
                if (actionEffect == SkillEffects.BackLeft)
                {
                    if (targetSlot == Slots.Monster1 || targetSlot == Slots.Monster2 || targetSlot == Slots.Monster3)
                    {
                        slots = new SlotsList(Slots.Monster4, Slots.Monster5);
                    }
                }
                else if (actionEffect == SkillEffects.ChangeFront)
                {
                    if (targetSlot == Slots.Monster4) slots = new SlotsList(Slots.Monster1, Slots.Monster2);
                    else if (targetSlot == Slots.Monster5) slots = new SlotsList(Slots.Monster1, Slots.Monster3);
                }
                else if (actionEffect == SkillEffects.ChangeBack)
                {
                    if (targetSlot == Slots.Monster4) slots = new SlotsList(Slots.Monster5);
                    else if (targetSlot == Slots.Monster5) slots = new SlotsList(Slots.Monster4);
                    else if (targetSlot == Slots.Monster2) slots = new SlotsList(Slots.Monster3);
                    else if (targetSlot == Slots.Monster3) slots = new SlotsList(Slots.Monster2);
                }
                else if (actionEffect == SkillEffects.BackRight)
                {
                    slots = new SlotsList(otherTargetSlot);
                }
            }
            else if (fraction == Fractions.Character)
            {
                if (actionEffect == SkillEffects.BackLeft)
                {
                    if (targetSlot == Slots.Character1 || targetSlot == Slots.Character2 || targetSlot == Slots.Character3)
                    {
                        slots = new SlotsList(Slots.Character4);
                    }
                }
                else if (actionEffect == SkillEffects.ChangeFront)
                {
                    if (targetSlot == Slots.Character4) slots = new SlotsList(Slots.Character1, Slots.Character2, Slots.Character3);
                }
                else if (actionEffect == SkillEffects.ChangeBack)
                {
                    if (targetSlot == Slots.Character2) slots = new SlotsList(Slots.Character3);
                    else if (targetSlot == Slots.Character3) slots = new SlotsList(Slots.Character2);
                }
                else if (actionEffect == SkillEffects.BackRight)
                {
                    if (otherTargetSlot == Slots.Character2) slots = new SlotsList(Slots.Character2);
                    else if (otherTargetSlot == Slots.Character3) slots = new SlotsList(Slots.Character3);
                }
            }
            return slots;
        }

        #region Interfaces
        /// <summary>
        /// A tap while the slot is offered as a target picks it as target. Otherwise, with no item
        /// selected, it selects the slot as caster, and with an item selected it deselects the
        /// item. Monsters react only while alive, and an Inactive monster also reports that it
        /// cannot be selected. _wasSelected records whether the slot was already selected, so that
        /// OnTouchEnded can toggle it off.
        /// </summary>
        public void OnTouchBegan(Vector2 @where)
        {
            if( Fraction == Fractions.Monster)
            {
                if (Alive)
                {
                    if (State == BattleSlotStates.DeadWithAction || State == BattleSlotStates.SelectedWithAction)
                    {
                        OnSelectedAsTarget();
                    }
                    else
                    {
                        if(State == BattleSlotStates.Inactive)
                        {
                            OnCantBeSelected();
                        }
                       
                        if (BattleController.Instance.SelectedItem == null)
                        {
                            if (Entity != null)
                            {
                                _wasSelected = _isSelected;
                                OnSelected();
                            }
                        }else
                        {
                            BattleController.Instance.DeselectItem();
                        }
                            
                    }
                }
            }
            else
            {
                if (State == BattleSlotStates.DeadWithAction || State == BattleSlotStates.SelectedWithAction)
                {
                    OnSelectedAsTarget();
                }
                else
                {
                    if (BattleController.Instance.SelectedItem == null)
                    {
                        if (Entity != null)
                        {
                            _wasSelected = _isSelected;
                            OnSelected();
                        }
                    }
                    else
                    {
                        BattleController.Instance.DeselectItem();
                    }
                }
            }
        }
        
        /// <summary>
        /// The argument is used as a world position by doDraggingTo, which is what OnDrag passes
        /// in.
        /// </summary>
        public void OnTouchMoved(Vector2 delta)
        {
            if(Initialized && Alive)
            {
                if (_isDragging)
                {
                    doDraggingTo(delta);
                }
                else if (canDragSlot(this))
                {
                    startDragging();
                }
            }
          }
        
        /// <summary>
        /// A drag dropped on a slot that may be dragged onto counts as a swap; otherwise the slot
        /// returns home. A tap on a slot that was already selected deselects it on release.
        /// </summary>
        public void OnTouchEnded(Vector2 where)
        {
            if (_isDragging)
            {
                _wasSelected = false;
                var other = findOtherSlotAt(transform.position);
                if (other)
                {
                    if (canDragOverSlot(other))
                    {
                        OnDraggedOver(other);
                    }
                    else
                    {
                        finishDragging(null);
                    }
                }
                else
                {
                    finishDragging(null);
                }
            }
            if (_wasSelected)
            {
                OnDeselected();
            }
        }

        public virtual void OnStupidMouseDown(PointerEventData eventData)
        {
        }


        /// <summary>
        /// Only units whose selector is interactable react; monsters have no AsUnit and are ignored
        /// here.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            var us = AsUnit;
            if( us)
            if(us.helper)
            if (us.helper.selector.interactable)
            {
                OnTouchBegan(Vector2.zero);
                OnStupidMouseDown(eventData);
            }
        }

        /// <summary>
        /// Clearing the EventSystem selection triggers OnDeselect, which runs OnTouchEnded.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            if (_isSelected)
                EventSystem.current.SetSelectedGameObject(null);

        }

        /// <summary>
        /// While selected, turns the screen point into a world point on the hovered UI rect and
        /// passes it on as the drag position.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if(_isSelected)
            if (eventData.pointerEnter != null && eventData.pointerEnter.transform as RectTransform != null)
            {
                RectTransform rectTransform = eventData.pointerEnter.transform as RectTransform;

                RectTransform rect = GetComponent<RectTransform>();
                Vector3 localPos;
                if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, eventData.position,
                    eventData.pressEventCamera, out localPos))
                {
                    OnTouchMoved(localPos);
                }
            }

        }

        public void OnBeginDrag(PointerEventData eventData)
        {


        }

        public void OnEndDrag(PointerEventData eventData)
        {


        }


        public void OnSelect(BaseEventData eventData)
        {
        }

        public void OnDeselect(BaseEventData eventData)
        {
            OnTouchEnded(Vector2.zero);
        }

        #endregion Interfaces

        /// <summary>
        /// Sets HP to an exact value by solving for statsRel. Example: base 100 and effect HP 20
        /// with a target of 50 give statsRel HP -70, so HP is 50 plus the equipment-exclusive part.
        /// Negative targets become 0, which the death check treats as dead when canDie is set.
        /// </summary>
        public void setActualLifeTo(float targetLife, bool update = true, bool canDie = true)
        {
            targetLife = Mathf.Max(0, targetLife);
            float base_limit = statsBase.HP + statsEffectsRel.HP;
            statsRel.HP = targetLife - base_limit;
            if (update)
            {
                setActualLife(statsActual.HP);
            }

            if (canDie)
            {
                checkAlive();
            }

        }

        public virtual void ping(float dt, float m)
        {
        }

        /// <summary>
        /// One cast in a skill sequence: who acts, on whom, with which action, the previous target
        /// set the chain came from, and the slots affected once spawnTrailsForActionIndex has
        /// filled them in.
        /// </summary>
        public class CasterActionSelectedTarget
        {
            public BattleSlotBase caster;
            public BattleSlotBase target;
            public Saga.Database.Entities.Action action;
            public BattleSlots previous;
            public BattleSlots savedTargetsAffectedByAction;
            public SkillPerformFlag flag;

            public override string ToString()
            {
                return string.Format("{0} > {1} : {2} #{3}",
                    caster.Title, target.Title, LocalLang.findTextWithStringId(action.getTitleId()), flag);
            }

            public static CasterActionSelectedTarget New(BattleSlotBase caster, BattleSlotBase target, Saga.Database.Entities.Action action, BattleSlots previous, SkillPerformFlag flag = SkillPerformFlag.None)
            {
                return new CasterActionSelectedTarget()
                {
                    caster = caster, target = target, action = action, previous = previous, flag = flag
                };
            }
        }

        /// <summary>
        /// List of positions that AddSlot keeps free of NONE and duplicates; the inherited Add does
        /// not check, which is why RemoveSlot removes every copy.
        /// </summary>
        public class SlotsList : List<Slots>
        {
            public SlotsList()
            {
            }

            public SlotsList(params Slots[] slots)
            {
                foreach (var slot in slots)
                {
                    AddSlot(slot);
                }
            }

            public void AddSlot(Slots slot)
            {
                if (slot != Slots.NONE && !Contains(slot))
                {
                    Add(slot);
                }
            }

            public void RemoveSlot(Slots slot)
            {
                while (Contains(slot))
                {
                    Remove(slot);
                }
            }

            /// <summary>
            /// A random entry, or NONE when the list is empty; the int overload of Random.Range
            /// excludes Count, so every index is valid.
            /// </summary>
            public Slots Random
            {
                get
                {
                    if (IsEmpty)
                    {
                        return Slots.NONE;
                    }

                    return this[UnityEngine.Random.Range(0, Count)];
                }
            }

            public bool IsEmpty { get { return Count == 0; } }
        }
}

/*
 * Tracks buffs, debuffs and other timed actions on battle slots and advances them turn by turn or
 * by server time. Effect takes an action and records the caster's level, relation and fraction
 * when it is created, then sets turn counters or a real-time start according to the action's
 * duration kind. EffectList holds a slot's effects and offers lookups by effect, stat, subtype or
 * caster. A turn update walks a copy of the list through updateSingleEffect, which resolves
 * targets, removes finished effects, counts down duration and rate, and calls applyEffect. Adding,
 * removing, updating, applying and activation changes are reported to BattleHandler so listeners
 * stay in step.
 */
using System.Collections.Generic;

public class Effect
{
	/// <summary>
	/// Not assigned by the constructor; updateSingleEffect passes it to FindAffectedTargets and to
	/// removeEffect when a turn-based effect runs out.
	/// </summary>
	public BattleSlotBase owner;
	/// <summary>
	/// May be null for effects created without a caster, in which case the three caster fields
	/// below hold the values given to the constructor.
	/// </summary>
	public BattleSlotBase caster;
	/// <summary>
	/// The target given at creation; SELF effects are applied to it, and real-time or WHILE_ACTIVE
	/// effects are removed from it when finished.
	/// </summary>
	public BattleSlotBase slot;
	public Saga.Database.Entities.Action action;
	public Saga.Common.Relation casterRelation;
	public Saga.Common.Fractions casterFractions;
	/// <summary>
	/// -1 means no level was supplied; applyEffectForTarget then falls back to the target's own
	/// level.
	/// </summary>
	public int casterLevel;
	/// <summary>
	/// Turns left, decremented by updateSingleEffect; -1 for persistent, PERMANENT_REALTIME and
	/// WHILE_ACTIVE effects.
	/// </summary>
	public int durationElapsed;
	/// <summary>
	/// Turns until the next rate cycle; stays 0 when the action has no rate.
	/// </summary>
	public int rateElapsed;
	public bool showsIcon = true;
	public bool isPermanent;
	public bool isRealtime;
	public ActionType effectType;
	/// <summary>
	/// A rate-based effect is applied only after its first rate cycle has completed and set this
	/// flag.
	/// </summary>
	public bool effectFirstRateDone = false;

	/// <summary>
	/// When set, the next updateSingleEffect clears it and skips the effect for that update.
	/// </summary>
	public bool performed = false;
	/// <summary>
	/// Passed as the previous targets when targets are resolved for an effect without a caster.
	/// </summary>
	public BattleSlots previous;

	/// <summary>
	/// Used only by real-time effects; TimeFinished adds the action's RealDuration to it.
	/// </summary>
	public System.DateTime start;
	public bool conditionPerformed = false;
	public bool isConditional = false;
	private bool _Active = false;
	//set while_active reference
	public bool whileActiveEffectActive;
	public BattleConditionsController.ConditionCasterAndAction parentConditionCasterAndAction;
	/// <summary>
	/// Caster values are read from the caster slot when it evaluates as true; otherwise the
	/// optional arguments are kept, so a caster-less effect defaults to level -1 and UNDEFINED
	/// relation and fraction.
	/// </summary>
	public Effect(Saga.Database.Entities.Action aAction, BattleSlotBase aCaster, BattleSlotBase aTarget, ActionType aEffectType, int aCasterLevel = -1, Saga.Common.Relation aCasterRelation = Saga.Common.Relation.UNDEFINED, Saga.Common.Fractions aCasterFraction = Saga.Common.Fractions.UNDEFINED)
	{
		action = aAction;
		caster = aCaster;
		slot = aTarget;
		effectType = aEffectType;
		if (caster)
		{
			casterLevel = caster.Entity.Level;
			casterRelation = caster.Relation;
			casterFractions = caster.Fraction;
		}
		else
		{
			casterLevel = aCasterLevel;
			casterRelation = aCasterRelation;
			casterFractions = aCasterFraction;
		}

		//REAL TIME EFFECT
		if (aAction is Saga.Database.Entities.PersistentAction)
		{
			effectType = ActionType.Persistent;
			isRealtime = true;
			start = (aAction as Saga.Database.Entities.PersistentAction).AppliedOn;
			isPermanent = true;
			durationElapsed = -1;
			rateElapsed = -1;
			showsIcon = false;
		}
		else
		{
			// The branches are checked in order, so a WHILE_ACTIVE remove-effects action is
			// treated as WHILE_ACTIVE; the remove and no-icon cases still count turns but hide
			// their icon.
			if (action.Duration == Saga.Common.Duration.PERMANENT_REALTIME)
			{
				durationElapsed = -1;
				isPermanent = true;
				showsIcon = false;
			}
			else if (action.Duration == Saga.Common.Duration.WHILE_ACTIVE)
			{
				durationElapsed = -1;
				isPermanent = true;
				setWhileAtive(true);
				showsIcon = true;
			}
			else if (action.Effect == Saga.Common.SkillEffects.REMOVE_POSITIVE_EFFECTS || action.Effect == Saga.Common.SkillEffects.REMOVE_NEGATIVE_EFFECTS)
			{
				durationElapsed = action.getDurationInTurns();
				showsIcon = false;
			}
			else if (string.IsNullOrEmpty(action.getSmallIcon()))
			{
				durationElapsed = action.getDurationInTurns();
				showsIcon = false;
			}
			else
			{
				durationElapsed = action.getDurationInTurns();
				isPermanent = false;
			}
			if (action.Rate != Saga.Common.Rates.UNDEFINED)
			{
				rateElapsed = action.getRateInTurns();
			}
		}
	}
	/// <summary>
	/// Negative once the finish time has passed; measured against server time, not the local clock.
	/// </summary>
	public System.TimeSpan TimeLeft
	{
		get
		{
			return TimeFinished - PlayerInfo.GetServerTime();
		}
	}
	public System.DateTime TimeFinished
	{
		get
		{
			return start + action.RealDuration;
		}
	}
	/// <summary>
	/// The callback fires only on an actual change, so setting the same value each turn sends no
	/// repeat notification.
	/// </summary>
	public bool Active
	{
		get
		{
			return _Active;
		}
		set
		{
			if (_Active != value)
			{
				_Active = value;
				OnEffectStateChanged();
			}
		}
	}

	/// <summary>
	/// True when there is no action, or when the action has no rate and its duration is not
	/// PERMANENT_REALTIME, WHILE_ACTIVE or PERPETUAL.
	/// </summary>
	public bool IsActionFinite
	{
		get
		{
			if (action != null)
			{
				if (action.Rate != Saga.Common.Rates.UNDEFINED)
				{
					return false;
				}
				if (action.Duration == Saga.Common.Duration.PERMANENT_REALTIME)
				{
					return false;
				}
				if (action.Duration == Saga.Common.Duration.WHILE_ACTIVE)
				{
					return false;
				}
				if (action.Duration == Saga.Common.Duration.PERPETUAL)
				{
					return false;
				}
			}
			return true;
		}
	}

	public void OnEffectStateChanged()
	{
		BattleHandler.Instance.callEffectActiveChanged(this);
	}

	public string Title
	{
		get
		{
			return LocalLang.findTextWithStringId(action.getTitleId());
		}
	}

	/// <summary>
	/// Real-time effects finish by the clock and WHILE_ACTIVE effects when their flag is cleared; a
	/// WHILE_ACTIVE effect whose caster is present but not alive, and every turn-based effect,
	/// report false here and expire through updateSingleEffect instead.
	/// </summary>
	public bool Finished
	{
		get
		{
			if (isRealtime)
			{
				return TimeLeft <= System.TimeSpan.Zero;
			}
			else if (action.Duration == Saga.Common.Duration.WHILE_ACTIVE)
			{
				if (caster != null)
				{
					//if caster is alive we check if the while_active is active
					if (caster.Alive)
					{
						return !whileActiveEffectActive;
					}
				}
				else
				{
					//scenario where the object was destroyed (normally)
					return !whileActiveEffectActive;
				}
			}

			return false;
		}
	}
	/// <summary>
	/// Builds the copy by a JSON round trip, so clearing its conditions and changing its type leave
	/// the stored action as it was.
	/// </summary>
	public Saga.Database.Entities.Action getActionWithoutConditions()
	{
		Saga.Database.Entities.Action copyAction = new Saga.Database.Entities.Action();
		copyAction.Parse(action.ToJSON);

		copyAction.Conditions = new Saga.Database.Entities.ActionConditionList();
		copyAction.Type = Saga.Common.SkillTypes.ACTIVE_SKILL;

		return copyAction;
	}
	//setter for while_active potential complications
	public void setWhileAtive(bool value)
	{
		whileActiveEffectActive = value;
	}
}

/// <summary>
/// List of effects on one slot; the BattleHandler notifications go through addEffect and
/// removeEffect, while the clear methods remove silently.
/// </summary>
public class EffectList : List<Effect>
{
	/// <summary>
	/// Shared by all lists; turns on the diagnostic logging in the lookup and update methods.
	/// </summary>
	public static bool debug = false;
	public EffectList()
	{
	}
	//organize so positive effects should be first..
	public EffectList positiveFirst()
	{
		EffectList els = new EffectList();

		EffectList positiveEffects = new EffectList();
		EffectList otherEffects = new EffectList();

		foreach (Effect e in this)
		{
			switch (e.action.Effect)
			{
				case Saga.Common.SkillEffects.BUFF:
				case Saga.Common.SkillEffects.OTHER:
				case Saga.Common.SkillEffects.REVIVE:
					positiveEffects.Add(e);
					break;
				default:
					otherEffects.Add(e);
					break;

			}
		}
		els.AddRange(positiveEffects);
		els.AddRange(otherEffects);

		return els;
	}
	/// <summary>
	/// Same ordering as positiveFirst, but effects whose action is not passive are left out of the
	/// result.
	/// </summary>
	public EffectList passivePositiveFirst()
	{
		EffectList els = new EffectList();

		EffectList positiveEffects = new EffectList();
		EffectList otherEffects = new EffectList();

		foreach (Effect e in this)
		{
			//make sure they are passive..
			if (e.action.IsPassive)
				switch (e.action.Effect)
				{
					case Saga.Common.SkillEffects.BUFF:
					case Saga.Common.SkillEffects.OTHER:
					case Saga.Common.SkillEffects.REVIVE:
						positiveEffects.Add(e);
						break;
					default:
						otherEffects.Add(e);
						break;
				}
		}
		els.AddRange(positiveEffects);
		els.AddRange(otherEffects);

		return els;
	}
	/// <summary>
	/// Does not check for an existing matching effect; callers can use findEffect first to avoid
	/// stacking duplicates.
	/// </summary>
	public Effect addEffect(Saga.Database.Entities.Action action, BattleSlotBase caster, BattleSlotBase target, ActionType type)
	{
		Effect e = new Effect(action, caster, target, type);
		Add(e);
		BattleHandler.Instance.callEffectAdded(e, target);
		return e;
	}
	/// <summary>
	/// Caster-less variant; the stored relation, fraction and level are what later target
	/// resolution and damage reduction use in place of a caster slot.
	/// </summary>
	public Effect addEffect(Saga.Database.Entities.Action action, Saga.Common.Relation casterRelation, Saga.Common.Fractions casterFraction, int casterLevel, BattleSlotBase target, ActionType type)
	{
		Effect e = new Effect(action, null, target, type, casterLevel, casterRelation, casterFraction);
		Add(e);
		BattleHandler.Instance.callEffectAdded(e, target);
		return e;
	}
	/// <summary>
	/// SkillStats.UNDEFINED acts as a wildcard that matches any stat for the given effect.
	/// </summary>
	public EffectList findEffects(Saga.Common.SkillEffects effect, Saga.Common.SkillStats stat)
	{
		EffectList effects = new EffectList();
		foreach (Effect e in this)
		{
			if (e.action.Effect == effect)
			{
				if (e.action.Stats == stat || stat == Saga.Common.SkillStats.UNDEFINED)
					effects.Add(e);
			}
		}
		return effects;
	}
	public Effect findEffect(Saga.Database.Entities.Action action)
	{
		return null;
	}
	/// <summary>
	/// Returns the first effect from the same enabled caster unit whose action matches on effect,
	/// stat, condition count, title id and rate; with debug on, each rejected effect logs which
	/// check failed.
	/// </summary>
	public Effect findEffect(Saga.Database.Entities.Action action, BattleSlotBase caster)
	{

		if (caster != null && caster.Entity != null)
		{
			foreach (Effect e in this)
			{
				if (e.caster)
				{
					if (e.caster.enabled)
					{
						if (e.caster.Entity.UnitID == caster.Entity.UnitID)
						{
							if (e.action.Effect == action.Effect)
							{
								if (e.action.Stats == action.Stats)
								{
									if (e.action.Conditions.Count == action.Conditions.Count)
									{
										if (e.action.getTitleId() == action.getTitleId())
										{
											if (e.action.Rate == action.Rate)
											{
												return e;
											}
											else
											{
												if (debug)
													UnityEngine.Debug.LogErrorFormat("Find effect {0} - NULL - DIFFERENT RATE {1}/{2}", e.Title, e.action.Rate, action.Rate);
											}
										}
										else
										{
											if (debug)
												UnityEngine.Debug.LogErrorFormat("Find effect {0} - NULL - DIFFERENT TITLE ID {1}/{2}", e.Title, e.action.getTitleId(), action.getTitleId());
										}
									}
									else
									{
										if (debug)
											UnityEngine.Debug.LogErrorFormat("Find effect {0} - NULL - DIFFERENT CONDITIONS {1}/{2}", e.Title, e.action.Conditions.Count, action.Conditions.Count);
									}
								}
								else
								{
									if (debug)
										UnityEngine.Debug.LogErrorFormat("Find effect {0} - NULL - DIFFERENT STAT {1}/{2}", e.Title, e.action.Stats, action.Stats);
								}
							}
							else
							{
								if (debug)
									UnityEngine.Debug.LogErrorFormat("Find effect {0} - NULL - DIFFERENT EFFECT {1}/{2}", e.Title, e.action.Effect, action.Effect);
							}
						}
						else
						{
							if (debug)
								UnityEngine.Debug.LogErrorFormat("Find effect {0} - NULL - DIFFERENT CASTER", e.Title);
						}
					}
					else
					{
						if (debug)
							UnityEngine.Debug.LogErrorFormat("Find effect {0} - NULL - CASTER NOT ENABLED", e.Title);
					}
				}
				else
				{
					if (debug)
						UnityEngine.Debug.LogErrorFormat("Find effect {0} - NULL - NO CASTER", e.Title);
				}
			}
		}
		else
		{
			if (debug)
				UnityEngine.Debug.LogErrorFormat("Find effect {0} - DOESN'T HAVE A CASTER!", LocalLang.findTextWithStringId(action.getTitleId()));
		}

		return null;
	}
	/// <summary>
	/// Matches only BOOST actions with the same effect, stat and fixed power value.
	/// </summary>
	public Effect findBoostEffect(Saga.Database.Entities.Action action, BattleSlotBase caster)
	{
		foreach (Effect e in this)
		{
			if (e.action.Type == Saga.Common.SkillTypes.BOOST)
			{
				if (e.action.Effect == action.Effect)
				{
					if (e.action.Stats == action.Stats)
					{
						if (e.action.Power.fixedValue == action.Power.fixedValue)
						{
							return e;
						}
					}
				}
			}
		}
		return null;
	}
	/// <summary>
	/// Unlike findEffects, UNDEFINED here matches only effects whose stat is UNDEFINED.
	/// </summary>
	public bool hasEffect(Saga.Common.SkillEffects effect, Saga.Common.SkillStats stat)
	{
		foreach (Effect e in this)
		{
			if (e.action.Effect == effect)
			{
				if (e.action.Stats == stat)
				{
					return true;
				}
			}
		}
		return false;
	}
	public bool hasEffect(Saga.Common.SkillSubTypes type)
	{
		foreach (Effect e in this)
		{
			if (e.action.SubType == type)
				return true;
		}
		return false;
	}
	public bool hasEffect(Saga.Common.SkillEffects effect)
	{
		foreach (Effect e in this)
		{
			if (e.action.Effect == effect)
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// A null action returns false; an effect counts when type and effect match and the condition
	/// counts are equal.
	/// </summary>
	public bool hasEffect(Saga.Database.Entities.Action action)
	{
		if (action != null)
		{
			foreach (Effect e in this)
			{
				if (e.action.Type == action.Type)
				{
					if (e.action.Effect == action.Effect)
					{
						if (e.action.Conditions.Count != action.Conditions.Count)
							continue;
						return true;
					}
				}
			}
		}
		return false;
	}
	/// <summary>
	/// The target may be null; OnEffectRemoved then is skipped but BattleHandler is still told.
	/// </summary>
	public void removeEffect(Effect effect, BattleSlotBase target)
	{
		GameConsole.Log("Effect " + effect.action.Title + " removed!");
		Remove(effect);
		if (target)
		{
			target.OnEffectRemoved(effect);
		}
		BattleHandler.Instance.callEffectRemoved(effect, target);
	}
	/// <summary>
	/// Walks a copy because removing from the list during its own enumeration would throw; effects
	/// with conditions are kept even when not permanent.
	/// </summary>
	public void clearNotPermanent()
	{
		List<Effect> copyList = new List<Effect>(this);
		foreach (Effect e in copyList)
		{
			if (e.isPermanent == false && e.action.HasCondition == false)
			{
				Remove(e);
			}
		}
	}
	/// <summary>
	/// Removes without OnEffectRemoved or BattleHandler notifications, unlike removeEffect.
	/// </summary>
	public void clearAll()
	{
		List<Effect> copyList = new List<Effect>(this);
		foreach (Effect e in copyList)
		{
			Remove(e);
		}
	}

	/// <summary>
	/// Runs one update step for an effect: resolve targets, remove it if finished, skip it once if
	/// already performed, then run either the rate cycle or the duration countdown and apply it
	/// where allowed.
	/// </summary>
	public void updateSingleEffect(Effect effect, BattleSlotBase selected, BattleSlots characters, bool canUpdateCooldown, bool canApply, bool canApplyConditions = false, BattleSlots allowedTargets = null)
	{
		BattleSlots targets = null;
		//if the effect come from an skill, then just update itself
		if (effect.caster)
		{
			// Effects with a caster resolve targets from their owner; caster-less ones use the
			// relation and fraction saved at creation.
			targets = characters.FindAffectedTargets(effect.owner, effect.action, selected, true);
		}//if is coming from flag like condition, use the one we saved when creating the condition
		else
		{
			targets = characters.WithTargetAndSelected(effect.action.Target, effect.casterRelation, effect.action.Relation, effect.casterFractions, Saga.Common.Slots.UNDEFINED, selected, effect.previous);
		}

		// Keeps only targets also present in allowedTargets, preserving the resolved order.
		if (allowedTargets != null)
		{
			BattleSlots t = targets.Copy();
			targets.Clear();
			foreach (BattleSlotBase s in t)
			{
				//we can only target what's in the allowed targets, so if not in allowed targets, we remove it to not be affected
				if (allowedTargets.Contains(s))
					targets.Append(s);
			}
		}
		// Finished is true only for real-time or WHILE_ACTIVE effects, so both cases are removed
		// here and the former targets get their stats recomputed.
		if (effect.Finished)
		{
			if (effect.isRealtime)
			{
				GameConsole.Log(string.Concat("Effect ", effect.action.ToString(), "\nStart: ", effect.start.ToLongTimeString(), "\nDuration: ", effect.action.RealDuration.ToString(), "\nFinish: ", effect.TimeFinished.ToString(), "\nLeft: ", effect.TimeLeft.ToString(), "\nNow: ", System.DateTime.Now.ToLongTimeString()));

				removeEffect(effect, effect.slot);

				foreach (BattleSlotBase s in targets)
				{
					s.updateStats(effect.action.Stats, effect.action.Effect);
				}
				return;
			}
			else if (effect.action.Duration == Saga.Common.Duration.WHILE_ACTIVE)
			{
				GameConsole.Log(string.Concat("Effect ", effect.action.ToString(), "\nDuration: WHILE_ACTIVE\n"));
				removeEffect(effect, effect.slot);

				foreach (BattleSlotBase s in targets)
				{
					s.updateStats(effect.action.Stats, effect.action.Effect);
				}
				return;
			}

		}
		if (effect.performed)
		{
			effect.performed = false;
			if (debug)
				UnityEngine.Debug.Log("Effect " + LocalLang.findTextWithStringId(effect.action.getTitleId()) + " allready performed!");

			return;
		}
		// Example with duration 2 and rate 3, both flags true: counters start 2/3; updates give
		// 1/2 (not applied yet), 0/1 (off), then -1/0 resets to 2/3, marks the first rate done and
		// applies; then 1/2 applies, 0/1 deactivates, and so on, so it acts on two of every three
		// turns.
		if (effect.action.Rate != Saga.Common.Rates.UNDEFINED)
		{
			if (canUpdateCooldown)
			{
				effect.durationElapsed--;
				effect.rateElapsed--;
				if (effect.rateElapsed <= 0)
				{
					effect.durationElapsed = effect.action.getDurationInTurns();
					effect.rateElapsed = effect.action.getRateInTurns();

					if (!effect.effectFirstRateDone)
					{
						effect.effectFirstRateDone = true;
						if (debug)
						{
							UnityEngine.Debug.LogErrorFormat("Effect '{0}' first rate done!", LocalLang.findTextWithStringId(effect.action.getTitleId()));
						}
					}
				}
				BattleHandler.Instance.callEffectUpdated(effect);
			}
			if (effect.durationElapsed > 0)
			{
				if (canApply && effect.effectFirstRateDone)
				{
					effect.Active = true;
					applyEffect(effect, targets);
				}
			}
			else
			{
				if (canApply && effect.effectFirstRateDone)
				{
					effect.Active = false;
				}
				foreach (BattleSlotBase s in targets)
				{
					s.updateStats(effect.action.Stats, effect.action.Effect);
				}
			}

		}
		else if (effect.durationElapsed <= 0 && !effect.isPermanent && effect.action.Duration != Saga.Common.Duration.WHILE_ACTIVE)
		{
			effect.Active = false;
			removeEffect(effect, effect.owner);
			foreach (BattleSlotBase s in targets)
			{
				s.updateStats(effect.action.Stats, effect.action.Effect);
			}
		}
		else
		{
			// Applies first, then counts down. With duration 2, a DAMAGE or BUFF effect is applied
			// twice and removed right after the second; other effects reach 0 and are removed on
			// the following update by the branch above.
			if (canApply)
			{
				effect.Active = true;
				applyEffect(effect, targets);
			}
			else
			{
				if (debug)
					UnityEngine.Debug.Log("Can not apply " + effect.action.ToString() + " / " + effect.action.Stats.ToString());
			}
			if (canUpdateCooldown && !effect.isPermanent)
			{
				effect.durationElapsed--;

				if (effect.durationElapsed == 0)
				{
					if (effect.action.Effect == Saga.Common.SkillEffects.DAMAGE
						|| effect.action.Effect == Saga.Common.SkillEffects.BUFF)
					{
						if (debug)
							UnityEngine.Debug.LogErrorFormat("Effect {0} FINISHED. UPDATING TARGETS: {1}. REMOVING...", effect.action.ToString(), targets.ToString());

						effect.Active = false;
						removeEffect(effect, effect.owner);
					}

				}
			}
		}
	}


	/// <summary>
	/// Iterates a copy because updateSingleEffect can remove effects; target serves as the selected
	/// slot, and a null target does nothing.
	/// </summary>
	public void updateEffect(BattleSlotBase target, BattleSlots characters, bool canUpdateCooldown, bool canApply, bool canApplyConditions)
	{
		if (target != null)
		{
			EffectList copyList = new EffectList();
			copyList.AddRange(this);
			foreach (Effect e in copyList)
			{
				updateSingleEffect(e, target, characters, canUpdateCooldown, canApply, canApplyConditions);
			}
		}
	}
	/// <summary>
	/// SELF actions go to the effect's own slot and ignore the resolved targets; the result is the
	/// longest hit or death animation time among the targets.
	/// </summary>
	float applyEffect(Effect effect, BattleSlots targets)
	{
		BattleHandler.Instance.callEffectPerformed(effect);

		float dt = 0.0f;

		if (effect.action.Target == Saga.Common.Targets.SELF)
		{
			if (debug)
				UnityEngine.Debug.LogFormat("EFFECT {0} TARGET (SELF) = {1}", LocalLang.findTextWithStringId(effect.action.getTitleId()), effect.slot);

			applyEffectForTarget(effect, effect.slot, ref dt);
		}
		else
		{
			if (debug)
				UnityEngine.Debug.LogFormat("EFFECT {0} TARGETS = {1}", LocalLang.findTextWithStringId(effect.action.getTitleId()), targets.ToString());

			foreach (BattleSlotBase target in targets)
			{
				applyEffectForTarget(effect, target, ref dt);
			}
		}
		return dt;
	}

	/// <summary>
	/// Skips dead targets unless the effect is REVIVE. Level comes from the caster, else the stored
	/// level, else the target's level.
	/// </summary>
	public void applyEffectForTarget(Effect effect, BattleSlotBase target, ref float dt)
	{
		if (target.Alive || (!target.Alive && effect.action.Effect == Saga.Common.SkillEffects.REVIVE))
		{
			int casterLevel = effect.caster ? effect.caster.Entity.Level : (effect.casterLevel >= 0 ? effect.casterLevel : target.Entity.Level);
			float reduction = 0.0f;

			if (effect.action.Stats == Saga.Common.SkillStats.VITAL_POINTS)
				if (effect.action.Effect == Saga.Common.SkillEffects.DAMAGE || effect.action.Effect == Saga.Common.SkillEffects.DEBUFF)
				{
					// Reduction applies only to VITAL_POINTS damage or debuffs and is clamped to
					// the range 0 to 1.
					reduction = UnityEngine.Mathf.Clamp01(target.statsActual.calcDamageReduction(casterLevel, target.Entity.Level));
				}

			SkillPerformFlag flag = SkillPerformFlag.Effect;

			if (effect.action._userData is Saga.Database.Entities.ActionCondition)
			{
				flag |= SkillPerformFlag.Conditional;
			}

			bool wasAlive = target.Alive;
			float hp = target.ActiveHealth;
			bool performed = false;
			// Passive actions write into statsEffectsRel and others into statsRel, keeping passive
			// modifiers apart from the rest.
			if (effect.action.IsPassive)
			{
				if (debug)
					UnityEngine.Debug.Log("Effect " + LocalLang.findTextWithStringId(effect.action.getTitleId()) + " APPLYING IN APPLY EFFECT");

				performed = target.applyAction(effect.action, effect.caster, ref target.statsEffectsRel, ref flag, ref dt, false, reduction);
			}
			else
			{
				performed = target.applyAction(effect.action, effect.caster, ref target.statsRel, ref flag, ref dt, false, reduction);
			}
			if (performed)
			{
				if (debug)
					UnityEngine.Debug.LogFormat("EFFECT {0} PERFORMED ON {1} OWNER = {2}", LocalLang.findTextWithStringId(effect.action.getTitleId()), LocalLang.findTextWithStringId(target.Entity.Name), LocalLang.findTextWithStringId(effect.slot.Entity.Name));

				// Health is compared with the value captured before applying, so the health
				// callback fires only on a real change.
				if (hp != target.ActiveHealth)
					BattleHandler.Instance.callUnitHealthChanged(effect.caster, target);


				if (target.Alive)
				{
					if (effect.action.Stats == Saga.Common.SkillStats.VITAL_POINTS && effect.action.Effect == Saga.Common.SkillEffects.DAMAGE)
						dt = UnityEngine.Mathf.Max(dt, target.startGetHit());
				}
				else if (wasAlive)
				{
					dt = UnityEngine.Mathf.Max(dt, target.startDeath());
					if (effect.caster != null)
						BattleHandler.Instance.callUnitKilled(effect.caster, target);
				}
			}
			else
			{
				if (debug)
					UnityEngine.Debug.Log("Effect " + LocalLang.findTextWithStringId(effect.action.getTitleId()) + " was smowewhat not applied!");
			}


		}
	}
	/// <summary>
	/// Convenience overload that updates against every non-empty, alive slot on the battlefield.
	/// </summary>
	public void updateEffect(BattleSlotBase target, bool canUpdateCooldown, bool canApply, bool canApplyConditions = false)
	{
		updateEffect(target, BattleController.Instance.AllSlots.AllNotEmpty().Alive(), canUpdateCooldown, canApply, canApplyConditions);
	}
}

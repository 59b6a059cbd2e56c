/*
 * Holds a unit's combat numbers as public float fields: primary attributes, chances derived from
 * them, ability and resistance multipliers, and 0/1 status flags for freeze, immunity and root.
 * statsForUnit builds a base set from UnitInfo and BalanceAsset rows chosen by level, then
 * updateStatForUnit turns the scaled attributes into block, evade, crit, HP and damage reduction.
 * Single stats are changed through the SkillStats-keyed accessors, and whole sets are combined
 * with the + and - operators, which clamp chances and flags in different ways.
 * getPowerValueForAction reads the Actual* attributes to roll a skill's power inside a spread
 * range.
 */
using UnityEngine;
using AE;
using Saga.Common;
using Saga.Database.Entities;

/// <summary>
/// Класс для хранения характеристик, баффов и дебаффов юнита
/// </summary>
public class BattleStats
{
	/* ПРИМЕРНЫЕ КОЭФФИЦИЕНТЫ УМЕНЬШЕНИЯ/УВЕЛИЧЕНИЯ:
	 * (-1.0f - 100%, 0.0f - 0%, 0.2f - 20%, ...)
	 * 
	 * Коэффициенты находятся в зависимости от характеристик юнита и объекта.
	*/
	
	/// <summary>
	/// STR-коэффициент урона атак юнита.
	/// </summary>
	public float STR = 0f;
	/// <summary>
	/// INT-коэффициент урона заклинаний юнита
	/// </summary>
	public float INT = 0f;
	/// <summary>
	/// Коэффициент DEX точности атак юнита.
	/// </summary>
	public float DEX = 0f;
	/// <summary>
	/// VIT-коэффициент защиты юнита от любых атак.
	/// </summary>
	public float VIT = 0f;
	
	/// <summary>
	/// Multiplier applied to STR, DEX and INT by the Actual* getters, but not to VIT. statsForUnit
	/// sets it to 1 so the base values pass through unchanged, while at 0 (a fresh instance or
	/// zero) those three Actual values are 0.
	/// </summary>
	public float StatsExceptVIT = 0f;
	
	/// <summary>
	/// Абсолютные единицы healthPoints юнита.
	/// </summary>
	public float HP = 0f;
	
	/// <summary>
	/// Коэффициент уменьшения кулдауна умений.
	/// </summary>
	public float Cooldown = 0f;
	/// <summary>
	/// Коэффициент шанса пробивки атаки юнита.
	/// </summary>
	public float PrCh = 0f;
	/// <summary>
	/// Коэффициент шанса блока, блокирующего атаку юнита.
	/// </summary>
	public float BlCh = 0f;
	/// <summary>
	/// Коэффициент шанса сделать атаку юнита критической.
	/// </summary>
	public float CrCh = 0f;
	/// <summary>
	/// Коэффициент урона, который юнит наносит критической атакой.
	/// </summary>
	public float CrChM = 2.0f;
	/// <summary>
	/// Коэффициент шанса промаха атаки юнита.
	/// </summary>
	public float MiCh = 0f;
	/// <summary>
	/// Коэффициент шанса уклонения атаки юнита.
	/// </summary>
	public float EvCh = 0f;
	/// <summary>
	/// Коэффициент снижения получаемого урона юнитом
	/// </summary>
	public float DamageReduction = 0f;
	/// <summary>
	/// Коэффициент умножения сотворяемого юнитом благословения
	/// </summary>
	public float EffectBlessing = 0f;
	/// <summary>
	/// Коэффициент умножения сотворяемого юнитом проклятья
	/// </summary>
	public float EffectCurse = 0f;
	/// <summary>
	/// Коэффициент умножения соторяемой юнитом техники
	/// </summary>
	public float EffectTechnique = 0f;

	/// <summary>
	/// Кодффициенты умения, свойственного юниту. В данном случае - Strike.
	/// </summary>
	public float AllAbilities = 0f;
	/// <summary>
	/// Per-subtype ability multipliers. statsForUnit starts each of these and AllAbilities at 1,
	/// while a fresh instance or zero leaves them at 0.
	/// </summary>
	public float AbilityStrike = 0f;
	public float AbilitySpell = 0f;
	public float AbilityTechnique = 0f;
	public float AbilityCurse = 0f;
	public float AbilityBlessing = 0f;

	/// <summary>
	/// Кодффициенты сопротивлений юнита к умениям.
	/// </summary>
	public float AllResistances = 0f;
	/// <summary>
	/// Per-subtype resistances, read and changed through the Resistance_* members of SkillStats;
	/// statsForUnit starts each of them at 0.
	/// </summary>
	public float StrikeResistance = 0f;
	public float SpellResistance = 0f;
	public float TechniqueResistance = 0f;
	public float CurseResistance = 0f;

	/// <summary>
	/// Коэффициенты заморозки юнита за счет умений.
	/// </summary>
	public float isFrozenAll = 0f;
	/// <summary>
	/// Freeze flags are stored as floats: setIsFrozen writes exactly 0 or 1, the operators clamp
	/// sums and differences to 0..1, and getIsFrozen treats any value above 0 as frozen.
	/// </summary>
	public float isFrozenBlessing = 0f;
	public float isFrozenStrike = 0f;
	public float isFrozenSpell = 0f;
	public float isFrozenCurse = 0f;
	public float isFrozenTechnique = 0f;

	/// <summary>
	/// Коэффициенты иммунитетов юнита к умениям.
	/// </summary>
	public float isImmuneToAll = 0f;
	/// <summary>
	/// Immunity flags follow the same 0/1 float rule as the freeze flags: setIsImmuneTo writes 0 or
	/// 1, the operators clamp to 0..1, and a value above 0 means immune.
	/// </summary>
	public float isImmuneToStrike = 0f;
	public float isImmuneToSpell = 0f;
	public float isImmuneToCurse = 0f;
	public float isImmuneToTechnique = 0f;
	public float isImmuneToBlessing = 0f;

	/// <summary>
	/// Коэффициент удержания юнита за счет умений
	/// </summary>
	public float isRooted = 0f;

	/// <summary>
	/// Проверяет, заморожен ли юнит для умений данного типа.
	/// </summary>
	/// <returns><c>true</c>, если юнит заморожен; иначе, <c>false</c>.</returns>
	public bool getIsFrozen(SkillSubTypes type){
		// The global freeze wins over every subtype, so a unit with isFrozenAll set reports frozen
		// even when the subtype flag is 0.
		if (isFrozenAll > 0f){
			return true;
		} else if (type == SkillSubTypes.Strike){
			return isFrozenStrike > 0f;
		} else if (type == SkillSubTypes.Spell){
			return isFrozenSpell > 0f;
		} else if (type == SkillSubTypes.Curse){
			return isFrozenCurse > 0f;
		} else if (type == SkillSubTypes.Technique){
			return isFrozenTechnique > 0f;
		} else if (type == SkillSubTypes.Blessing){
			return isFrozenBlessing > 0f;
		}
		// Subtypes not listed above report not frozen unless isFrozenAll was already set.
		return false;
	}
	/// <summary>
	/// Sets whether target is frozen for particular skill subtype
	/// </summary>

	/// <param name="stat">Skill stat by which we define skillSubtype</param>
	public void setIsFrozen(SkillStats stat, bool value)
	{
		// Logs, then overwrites one flag with 1 or 0. It keeps no count, so one call with false
		// clears the flag however many times true was set before.
		GameConsole.LogFormat("SET IS FROZEN " + stat.ToString() + " = " + value.ToString());
		// The checks are separate ifs, but stat holds one value, so at most one branch runs; stats
		// that are not Freeze_* change nothing.
		if (stat == SkillStats.Freeze_All){
			isFrozenAll = value ? 1 : 0;
		}
		if (stat == SkillStats.Freeze_Strike){
			isFrozenStrike = value ? 1 : 0;
		}
		if (stat == SkillStats.Freeze_Spell){
			isFrozenSpell = value ? 1 : 0;
		}

		if (stat == SkillStats.Freeze_Curse){
			isFrozenCurse = value ? 1 : 0;
		}
		if (stat == SkillStats.Freeze_Technique){
			isFrozenTechnique = value ? 1 : 0;
		}
		if (stat == SkillStats.Freeze_Blessing){
			isFrozenBlessing = value ? 1 : 0;
		}
	}



	/// <summary>
	/// Проверяет, удерживается ли юнит на месте.
	/// </summary>
	/// <returns><c>true</c>, если юнит удержан; иначе, <c>false</c>.</returns>
	public bool getIsRooted(){
		// Any positive value counts as rooted, whether it came from setIsRooted or from combining
		// sets with the operators.
		return isRooted > 0f;
	}

	/// <summary>
	/// Устанавливает полученный статус удержания.
	/// </summary>
	public void setIsRooted(bool value)
	{
		GameConsole.LogFormat("SET IS ROOTED " + value.ToString());
		isRooted = value ? 1 : 0;
	}
		
	/// <summary>
	/// Проверяет, невосприимчив ли юнит к данному скиллу.
	/// </summary>
	/// <returns><c>true</c>, если юнит невосприимчив; иначе, <c>false</c>.</returns>
	public bool getIsImmuneTo(SkillStats stat){
		// Unlike the SkillSubTypes overload, this looks only at the flag named by stat: asking for
		// Immunity_Strike returns false even when isImmuneToAll is set.
		if (stat == SkillStats.Immunity_All){
			return isImmuneToAll > 0f;
		} else if (stat == SkillStats.Immunity_Strike){
			return isImmuneToStrike > 0f;
		} else if (stat == SkillStats.Immunity_Spell){
			return isImmuneToSpell > 0f;
		} else if (stat == SkillStats.Immunity_Curse){
			return isImmuneToCurse > 0f;
		} else if (stat == SkillStats.Immunity_Technique){
			return isImmuneToTechnique > 0f;
		} else if (stat == SkillStats.Immunity_Blessing){
			return isImmuneToBlessing > 0f;
		}
		return false;
	}

	/// <summary>
	/// Проверяет, невосприимчив ли юнит к данному скиллу.
	/// </summary>
	/// <returns><c>true</c>, если юнит невосприимчив; иначе, <c>false</c>.</returns>
	public bool getIsImmuneTo(SkillSubTypes type){
		// Global immunity is checked first and overrides every subtype.
		if (isImmuneToAll > 0f){
			return true;
		} else if (type == SkillSubTypes.Strike){
			return isImmuneToStrike > 0f;
		} else if (type == SkillSubTypes.Spell){
			return isImmuneToSpell > 0f;
		} else if (type == SkillSubTypes.Curse){
			return isImmuneToCurse > 0f;
		} else if (type == SkillSubTypes.Technique){
			return isImmuneToTechnique > 0f;
		} else if (type == SkillSubTypes.Blessing){
			return isImmuneToBlessing > 0f;
		}
		return false;
	}
	
	/// <summary>
	/// Сеттер иммунитета.
	/// </summary>
	public void setIsImmuneTo(SkillStats stat, bool value){
		// Stats that are not Immunity_* fall through every branch and leave the flags as they
		// were.
		if (stat == SkillStats.Immunity_All){
			isImmuneToAll = value ? 1 : 0;
		} else if (stat == SkillStats.Immunity_Strike){
			isImmuneToStrike = value ? 1 : 0;
		} else if (stat == SkillStats.Immunity_Spell){
			isImmuneToSpell = value ? 1 : 0;
		} else if (stat == SkillStats.Immunity_Curse){
			isImmuneToCurse = value ? 1 : 0;
		} else if (stat == SkillStats.Immunity_Technique){
			isImmuneToTechnique = value ? 1 : 0;
		} else if (stat == SkillStats.Immunity_Blessing){
			isImmuneToBlessing = value ? 1 : 0;
		}
	}

	/// <summary>
	/// Возвращает копию объекта
	/// </summary>
	/// <returns>Копию объекта - BattleStats</returns>
	public BattleStats copy {
		get {
			// Builds a new instance with every field copied by value, so changes to the copy do
			// not reach this one. Each read of the property allocates a new object.
			return new BattleStats () {	STR = STR, INT = INT, DEX = DEX, VIT = VIT, HP = HP, Cooldown = Cooldown, 
										StatsExceptVIT = StatsExceptVIT,
										AllResistances = AllResistances,
									    PrCh = PrCh, BlCh = BlCh, CrCh = CrCh, CrChM = CrChM, MiCh = MiCh, EvCh = EvCh, DamageReduction = DamageReduction, 
										EffectBlessing = EffectBlessing, EffectCurse = EffectCurse, EffectTechnique = EffectTechnique, 
										AllAbilities = AllAbilities, AbilityStrike = AbilityStrike, AbilitySpell = AbilitySpell, AbilityTechnique = AbilityTechnique, AbilityCurse = AbilityCurse, AbilityBlessing = AbilityBlessing,
										StrikeResistance = StrikeResistance, SpellResistance = SpellResistance, TechniqueResistance = TechniqueResistance, CurseResistance = CurseResistance,
										isFrozenAll = isFrozenAll, isFrozenBlessing = isFrozenBlessing, isFrozenStrike = isFrozenStrike, isFrozenSpell = isFrozenSpell, 
										isFrozenCurse = isFrozenCurse, isFrozenTechnique = isFrozenTechnique,
										isImmuneToAll = isImmuneToAll, isImmuneToStrike = isImmuneToStrike, isImmuneToSpell = isImmuneToSpell,
										isImmuneToCurse = isImmuneToCurse, isImmuneToTechnique = isImmuneToTechnique, isImmuneToBlessing = isImmuneToBlessing, 
										isRooted = isRooted 
			};
		}
	}
		
	/// <summary>
	/// Возвращает пустые статы
	/// </summary>
	public static BattleStats zero {
		get {
			// Every field is set to 0 explicitly. The only difference from a plain new
			// BattleStats() is CrChM, whose initializer is 2.0 but which is 0 here. That makes
			// zero a neutral term for the + operator, while adding a default instance would add
			// 2.0 to the crit multiplier.
			BattleStats stats = new BattleStats();
			stats.STR = 0.0f;	
			stats.INT = 0.0f;	
			stats.DEX = 0.0f;	
			stats.VIT = 0.0f;	
			stats.StatsExceptVIT = 0.0f;
			stats.HP = 0.0f;	
			stats.Cooldown = 0.0f;	
			stats.PrCh = 0.0f;	
			stats.BlCh = 0.0f;	
			stats.CrCh = 0.0f;	
			stats.CrChM = 0.0f;	
			stats.MiCh = 0.0f;	
			stats.EvCh = 0.0f;	
			stats.DamageReduction = 0.0f;
			
			stats.EffectBlessing = 0.0f;
			stats.EffectCurse = 0.0f;
			stats.EffectTechnique = 0.0f;
			
			stats.AllAbilities = 0.0f;
			stats.AbilityStrike = 0.0f;
			stats.AbilitySpell = 0.0f;
			stats.AbilityTechnique = 0.0f;
			stats.AbilityCurse = 0.0f;
			stats.AbilityBlessing = 0.0f;

			stats.AllResistances = 0.0f;
			stats.StrikeResistance = 0.0f;
			stats.SpellResistance = 0.0f;
			stats.TechniqueResistance = 0.0f;
			stats.CurseResistance = 0.0f;
			
			stats.isFrozenAll = 0f;
			stats.isFrozenBlessing = 0f;
			stats.isFrozenStrike = 0f;
			stats.isFrozenSpell = 0f;	
			stats.isFrozenCurse = 0f;
			stats.isFrozenTechnique = 0f;

			stats.isImmuneToAll = 0f;
			stats.isImmuneToStrike = 0f;
			stats.isImmuneToSpell = 0f;
			stats.isImmuneToCurse = 0f;
			stats.isImmuneToTechnique = 0f;
			stats.isImmuneToBlessing = 0f;
			
			stats.isRooted = 0f;
			
			return stats;
		}
	}
	
	public override string ToString ()
	{
		// Only the four primary attributes are printed, as raw values rather than Actual ones,
		// e.g. "STR:50, DEX:30, VIT:40, INT:20".
		string s = string.Empty;
		s += "STR:" + STR + ", ";
		s += "DEX:" + DEX + ", ";
		s += "VIT:" + VIT + ", ";
		s += "INT:" + INT; 
		return s;
	}

	/// <summary>
	/// Adds value as a delta to the field mapped to stat, so a negative value lowers it. SkillStats
	/// members without a case here, such as the freeze and immunity flags, are only logged. Nothing
	/// here clamps the result, so chances can leave 0..1.
	/// </summary>
	public void affectStatWithValue(SkillStats stat, float value, bool cap = true){
		GameConsole.LogFormat("AFFECTING {0} with {1}",stat.ToString(),value);
		switch (stat) {
			case SkillStats.INT: this.INT += value; break;
			case SkillStats.VIT: this.VIT += value; break;
			case SkillStats.STR: this.STR += value; break;
			case SkillStats.DEX: this.DEX += value; break;
		case SkillStats.StatsExceptVIT: this.StatsExceptVIT += value; break;
		case SkillStats.AllResistance: this.AllResistances += value; break;

			case SkillStats.HP: this.HP += value; break;
			case SkillStats.CrCh: this.CrCh += value; break;
			case SkillStats.EvCh: this.EvCh += value; break;
			case SkillStats.BlCh: this.BlCh += value; break;
			case SkillStats.DamageReduction: this.DamageReduction += value; break;
			// The CrMu stat maps to the CrChM field.
			case SkillStats.CrMu: this.CrChM += value; break;
			case SkillStats.MiCh: this.MiCh += value; break;
			// Cooldown receives value truncated toward zero, so 1.7 adds 1 and -0.5 adds 0.
			case SkillStats.Cooldown: this.Cooldown += (int)value; break;
				
			case SkillStats.Ability_All: this.AllAbilities += value; break;
			case SkillStats.Ability_Blessing: this.AbilityBlessing += value; break; 
			case SkillStats.Ability_Technique: this.AbilityTechnique += value; break;
			case SkillStats.Ability_Curse: this.AbilityCurse += value; break; 
			case SkillStats.Ability_Spell:	this.AbilitySpell += value; break; 
			case SkillStats.Ability_Strike: this.AbilityStrike += value; break; 

			case SkillStats.Resistance_Strike: this.StrikeResistance += value; break; 
			case SkillStats.Resistance_Spell: this.SpellResistance += value; break; 
			case SkillStats.Resistance_Curse: this.CurseResistance += value; break; 
			case SkillStats.Resistance_Technique: this.TechniqueResistance += value; break; 
				
			default: break;
		}
	}

	public float getStatValue(SkillStats stat){

		// Read side of the same mapping as setStatValue. Stats with no matching field return 0
		// rather than throwing, so a ratio power keyed to such a stat comes out as 0 in
		// getPowerValueForAction.
		switch (stat) {
			case SkillStats.INT: return INT;
			case SkillStats.VIT: return VIT;
			case SkillStats.STR: return STR;
			case SkillStats.DEX: return DEX;
			case SkillStats.AllResistance: return AllResistances;
			case SkillStats.StatsExceptVIT: return StatsExceptVIT;
			case SkillStats.HP: return HP;
			case SkillStats.CrMu: return CrChM;
			case SkillStats.CrCh: return CrCh;
			case SkillStats.MiCh: return MiCh;
			case SkillStats.BlCh: return BlCh;
			case SkillStats.EvCh: return EvCh;
			case SkillStats.DamageReduction: return DamageReduction;
			case SkillStats.Ability_All: return AllAbilities;
			case SkillStats.Ability_Strike: return AbilityStrike;
			case SkillStats.Ability_Spell: return AbilitySpell;
			case SkillStats.Ability_Technique: return AbilityTechnique;
			case SkillStats.Ability_Blessing: return AbilityBlessing;
			case SkillStats.Ability_Curse: return AbilityCurse;
			case SkillStats.Resistance_Strike: return StrikeResistance;
			case SkillStats.Resistance_Spell: return SpellResistance;
			case SkillStats.Resistance_Curse: return CurseResistance;
			case SkillStats.Resistance_Technique: return TechniqueResistance;
			case SkillStats.Cooldown: return Cooldown;
			default: return 0;	
		}
	}
		
	public void setStatValue(SkillStats stat, float value){
			// Overwrites the field, unlike affectStatWithValue, which adds to it. Unknown stats
			// are ignored, and Cooldown keeps the full float value here instead of being
			// truncated.
			switch (stat) {
			case SkillStats.INT: INT = value; break;
			case SkillStats.VIT: VIT = value; break;
			case SkillStats.STR: STR = value; break;
			case SkillStats.DEX: DEX = value; break;
			case SkillStats.HP: HP = value; break;
			case SkillStats.CrMu: CrChM = value; break;
			case SkillStats.CrCh: CrCh = value; break;
			case SkillStats.AllResistance: AllResistances = value; break;
			case SkillStats.StatsExceptVIT: StatsExceptVIT = value; break;
			case SkillStats.MiCh: MiCh = value; break;
			case SkillStats.BlCh: BlCh = value; break;
			case SkillStats.EvCh: EvCh = value; break;
			case SkillStats.DamageReduction: DamageReduction = value; break;
			case SkillStats.Ability_All: AllAbilities = value; break;
			case SkillStats.Ability_Strike: AbilityStrike = value; break;
			case SkillStats.Ability_Spell: AbilitySpell = value; break;
			case SkillStats.Ability_Technique: AbilityTechnique = value; break;
			case SkillStats.Ability_Curse: AbilityCurse = value; break;
			case SkillStats.Ability_Blessing: AbilityBlessing = value; break;
			case SkillStats.Resistance_Strike: StrikeResistance = value; break;
			case SkillStats.Resistance_Spell: SpellResistance = value; break;
			case SkillStats.Resistance_Technique: TechniqueResistance = value; break;
			case SkillStats.Resistance_Curse: CurseResistance = value; break;
			case SkillStats.Cooldown: Cooldown = value; break;
			default: break;	
		}
	}

	/// <summary>
	/// Effective attributes read by getPowerValueForAction and updateStatForUnit. With STR 40 and
	/// StatsExceptVIT 1.2, ActualSTR is 48. Because the + operator sums StatsExceptVIT, adding two
	/// sets that each hold 1 yields 2 and doubles ActualSTR, ActualDEX and ActualINT.
	/// </summary>
	public float ActualSTR { get { return STR * StatsExceptVIT; } }
	/// <summary>
	/// Возвращает DEX юнита, умноженный на StatsExceptVIT.
	/// </summary>
	/// <value>Actual DEX</value>
	public float ActualDEX { get { return DEX * StatsExceptVIT; } }
	/// <summary>
	/// Возвращает действительное значение VIT.
	/// </summary>
	/// <value>Actual VIT</value>
	public float ActualVIT { get { return VIT; } }
	/// <summary>
	/// Возвращает INT юнита, умноженный на StatsExceptVIT.
	/// </summary>
	/// <value>Actual INT</value>
	public float ActualINT { get { return INT * StatsExceptVIT; } }

	
	/// <summary>
	/// Расчитывает итоговую силу умения (действия) для данной характеристики.
	/// При расчете итогового значения, характеристика юнита действует как дополнительный множитель умения.
	/// </summary>
	/// <returns>The power value.</returns>
	/// <param name="action">Action.</param>
	public float getPowerValueForAction(Action action){
		// These locals only receive the spread bounds, which this overload discards.
		float v0 = 0;
		float v1 = 0;
		return getPowerValueForAction(action, ref v0, ref v1);
	}
	
	public float getPowerValueForAction(Action action, ref float value0, ref float value1){
		float value = 0f;
		// A null action or action.Power logs an error and returns 0, leaving value0 and value1
		// unchanged.
		if (action != null && action.Power != null) {
			if (!action.Power.isFixed){
				// Non-fixed power is a weighted sum of the four Actual attributes. For example,
				// ActualSTR 50 with kSTR 0.4 and the other weights at 0 gives 20.
				float iSTR = this.ActualSTR * action.Power.kSTR;
				float iDEX = this.ActualDEX * action.Power.kDEX;
				float iINT = this.ActualINT * action.Power.kINT;
				float iVIT = this.ActualVIT * action.Power.kVIT;
				
				value = iSTR + iDEX + iINT + iVIT;
			} else {
				value = action.Power.fixedValue;
			}
			float v1 = value;
			// Ratio powers scale the base by the caster's own value of action.Stats. With a base
			// of 20 and that stat at 1.5, v1 becomes 30.
			if (action.Power.isRatio){
				float statV = this.getStatValue(action.Stats);
				v1 = (float)(value * statV);
			}
			// spreadRange is a fraction of v1. With v1 at 30 and a spread of 0.1, s is 3, so the
			// roll lies between 27 and 33, and those bounds are also returned through value0 and
			// value1.
			float s = (float)(v1*(float)action.Power.spreadRange);
			
			value0 = v1 - s;
			value1 = v1 + s;
			// The float overload of UnityEngine.Random.Range can return either bound, so the
			// result may equal value0 or value1.
			return UnityEngine.Random.Range(value0, value1);
		} else {
			GameConsole.LogError("This stat has no power data!");
			return 0f;
		}
	}
	
	//////////////////////////////////////////////////
	#region CREATION
	/// <summary>
	/// Генерирует боевую характеристику по информации об unit`е.
	/// </summary>
	public static BattleStats statsForUnit(UnitInfo info, BalanceAsset balance){
		BattleStats stats = new BattleStats();

		// Итоговая значения суммарных характеристик юнита для игрока - это максимальное системное значение для данного уровня
		float totalStats = 0f;
		// Level selects the balance row, so Level 1 reads index 0. Players use UnitBaseTotalStats
		// and every other fraction uses OptimumTotalStats.
		if (info.Fraction == Fractions.Player)
			totalStats = balance.getCell("UnitBaseTotalStats", info.Level - 1);
		else
			totalStats = balance.getCell("OptimumTotalStats", info.Level - 1);

		// Attributes in UnitInfo act as percentages of totalStats: Strength 25 with totalStats 200
		// gives STR 50.
		stats.STR = info.Strength * totalStats/100;
		stats.DEX = (info.Dexterity) * totalStats/100;
		stats.INT = (info.Intelligence) * totalStats/100;
		stats.VIT = (info.Vitality) * totalStats/100;
		// StatsExceptVIT must be 1 before the updates below, because they read Actual values that
		// multiply by it. At its default of 0 they would compute zero block, evade and crit
		// chances.
		stats.StatsExceptVIT = 1f;
		// The same instance is passed as both target and source, so each derived value comes from
		// the scaled attributes just set. The four calls write separate fields, so their order
		// does not change the result.
		updateStatForUnit(SkillStats.STR, info, ref stats, stats, balance);
		updateStatForUnit(SkillStats.DEX, info, ref stats, stats, balance);
		updateStatForUnit(SkillStats.VIT, info, ref stats, stats, balance);
		updateStatForUnit(SkillStats.INT, info, ref stats, stats, balance);
		
		stats.MiCh = 0f;
		// The crit multiplier is 2.0 for players and 1.8 for every other fraction.
		stats.CrChM = (info.Fraction == Fractions.Player) ? 2.0f : 1.8f;
		// Ability multipliers start at 1 and resistances at 0. PrCh and the Effect* fields keep
		// their default of 0.
		stats.AllAbilities = 1f;
		
		stats.AbilityBlessing = 1f;
		stats.AbilityTechnique = 1f;
		stats.AbilityCurse = 1f;
		stats.AbilityStrike = 1f;
		stats.AbilitySpell = 1f;
		
		stats.AllResistances = 0f;

		stats.StrikeResistance = 0f;
		stats.SpellResistance = 0f;
		stats.CurseResistance = 0f;
		stats.TechniqueResistance = 0f;
		
		stats.Cooldown = 0;
		return stats;
	}
	
	/// <summary>
	/// Recomputes the value derived from one primary attribute, reading Actual values from ba and
	/// writing into bs; statsForUnit passes one object as both. Each chance is the Actual attribute
	/// divided by 100 times a per-level balance cell, clamped to 0..1. Stats other than the four
	/// primaries leave bs untouched.
	/// </summary>
	public static void updateStatForUnit(SkillStats stat, UnitInfo info, ref BattleStats bs, BattleStats ba, BalanceAsset balance){
		switch (stat) {
		case SkillStats.STR:
			// Example: ActualSTR 50 and STRtoBlock 1 give 50/100 = 0.5 block chance, and ActualSTR
			// 150 would clamp to 1.
			bs.BlCh = Mathf.Clamp01(ba.ActualSTR / (100f*balance.getCell("STRtoBlock", info.Level-1)));
			break;
		case SkillStats.DEX:
			bs.EvCh = Mathf.Clamp01(ba.ActualDEX / (100f*balance.getCell("DEXtoEvade", info.Level-1)));
			GameConsole.LogFormat("MODIFYING UNIT DEX: {0} = Mathf.Clamp01({1} / (100.0f * balance.getCell(DEXtoEvade, {2})));",bs.EvCh, ba.ActualDEX,info.Level-1);
			break;
		case SkillStats.INT:
			bs.CrCh = Mathf.Clamp01(ba.ActualINT / (100f*balance.getCell("INTtoCrit", info.Level-1)));
			break;
		case SkillStats.VIT:
			if (info.Fraction == Fractions.Player){
				float oldHp = bs.HP;
				// Player HP is ActualVIT times the VITtoHPUnits cell, e.g. 40 × 10 = 400. The log
				// line also reports the change from the previous HP.
				bs.HP = Mathf.Max (ba.ActualVIT * balance.getCell("VITtoHPUnits", info.Level - 1));
				GameConsole.Log(string.Format("MODIFYING UNIT VIT: bs.HP = ba.VIT * balance.getCell(VITtoHPUnits, info.Level - 1) = {0} * {1} = {2} ({3})", ba.ActualVIT, balance.getCell("VITtoHPUnits", info.Level - 1),bs.HP,bs.HP-oldHp));
			} else {
				// Monster HP uses VITtoHPMonsters and the unit's HealthMultiplier, with 1 used
				// when the multiplier is 0 or negative. Max keeps HP from going below 0. For
				// example, ActualVIT 40, a cell of 10 and a multiplier of 1.5 give 600.
				bs.HP = Mathf.Max(0, ba.ActualVIT * balance.getCell("VITtoHPMonsters", info.Level - 1) * ((info.HealthMultiplier > 0.0f) ? info.HealthMultiplier : 1.0f));


			}
			// DAMAGE_REDUCTION
			float bgv = balance.getCell("VITtoDR", info.Level - 1);
			// Damage reduction follows the same ratio rule for both fractions: ActualVIT 40 with
			// VITtoDR 2 gives 40/200 = 0.2.
			bs.DamageReduction = Mathf.Clamp01 (ba.ActualVIT / (100f*bgv));
			break;
		}
	}

	/// <summary>
	/// Returns * chance.
	/// </summary>
	/// <returns>Battle chance.</returns>
	/// <param name="casterLevel">Caster level.</param>
	/// <param name="targetLevel">Target level.</param>
	public float calcBlCh(int casterLevel, int targetLevel){
		// Returns the stored block chance as it is; the result depends only on that field.
		return this.BlCh;
	}
	/// <summary>
	/// Returns * chance.
	/// </summary>
	/// <returns>Battle chance.</returns>
	/// <param name="casterLevel">Caster level.</param>
	/// <param name="targetLevel">Target level.</param>
	public float calcEvCh(int casterLevel, int targetLevel){
		// Returns the stored evade chance as it is; the result depends only on that field.
		return this.EvCh;
	}
	/// <summary>
	/// Returns * chance.
	/// </summary>
	/// <returns>Battle chance.</returns>
	/// <param name="casterLevel">Caster level.</param>
	/// <param name="targetLevel">Target level.</param>
	public float calcCrCh(int casterLevel, int targetLevel){
		// Returns the stored crit chance as it is; the result depends only on that field.
		return this.CrCh;
	}

	/// <summary>
	/// Returns * chance.
	/// </summary>
	/// <returns>Battle chance.</returns>
	/// <param name="casterLevel">Caster level.</param>
	/// <param name="targetLevel">Target level.</param>
	public float calcDamageReduction(int casterLevel, int targetLevel){
		// Clamps the stored reduction to 0..1, because the + operator and affectStatWithValue can
		// push DamageReduction above 1 or below 0. A value of 1.3 returns 1 and -0.2 returns 0.
		return Mathf.Clamp01(this.DamageReduction - 0.0f);
	}

	#endregion
	///////
	
	#region New Rules
	public static BattleStats operator + (BattleStats c1, BattleStats c2){
		// If either operand is null, the other operand itself is returned rather than a copy, so
		// later changes to the result also change that operand.
		if (c1 == null){
			return c2;
		} else if (c2 == null){
			return c1;
		}
		// Most fields are plain sums. BlCh, CrCh, EvCh and the freeze, immunity and root flags are
		// clamped to 0..1, so block chances of 0.7 and 0.6 give 1, and two freezes of 1 still
		// store 1.
		return new BattleStats () {
			STR = c2.STR + c1.STR, 
			INT = c2.INT + c1.INT, 
			DEX = c2.DEX + c1.DEX, 
			VIT = c2.VIT + c1.VIT,
			HP = c2.HP + c1.HP,
			Cooldown = c2.Cooldown + c1.Cooldown, 
			PrCh = c2.PrCh + c1.PrCh, 
			BlCh = Mathf.Clamp01(c2.BlCh + c1.BlCh), 
			CrCh = Mathf.Clamp01(c2.CrCh + c1.CrCh), 
			CrChM = c2.CrChM + c1.CrChM, 
			MiCh = c2.MiCh + c1.MiCh, 
			EvCh = Mathf.Clamp01(c2.EvCh + c1.EvCh), 
            StatsExceptVIT = c2.StatsExceptVIT + c1.StatsExceptVIT,
			AllResistances = c2.AllResistances + c1.AllResistances,
			DamageReduction = c2.DamageReduction + c1.DamageReduction, 
			EffectBlessing = c2.EffectBlessing + c1.EffectBlessing, 
			EffectCurse = c2.EffectCurse + c1.EffectCurse,
			EffectTechnique = c2.EffectTechnique + c1.EffectTechnique,
			AllAbilities = c2.AllAbilities + c1.AllAbilities,
			AbilityStrike = c2.AbilityStrike + c1.AbilityStrike,
			AbilitySpell = c2.AbilitySpell + c1.AbilitySpell,
			AbilityTechnique = c2.AbilityTechnique + c1.AbilityTechnique,
			AbilityCurse = c2.AbilityCurse + c1.AbilityCurse,
			AbilityBlessing = c2.AbilityBlessing + c1.AbilityBlessing,
			StrikeResistance = c2.StrikeResistance + c1.StrikeResistance,
			SpellResistance = c2.SpellResistance + c1.SpellResistance,
			TechniqueResistance = c2.TechniqueResistance + c1.TechniqueResistance,
			CurseResistance = c2.CurseResistance + c1.CurseResistance,
			isFrozenAll = Mathf.Clamp01(c2.isFrozenAll + c1.isFrozenAll),
			isFrozenBlessing = Mathf.Clamp01(c2.isFrozenBlessing + c1.isFrozenBlessing),
			isFrozenStrike = Mathf.Clamp01(c2.isFrozenStrike + c1.isFrozenStrike),
			isFrozenSpell = Mathf.Clamp01(c2.isFrozenSpell + c1.isFrozenSpell),
			isFrozenCurse = Mathf.Clamp01(c2.isFrozenCurse + c1.isFrozenCurse),
			isFrozenTechnique = Mathf.Clamp01(c2.isFrozenTechnique + c1.isFrozenTechnique),
			isImmuneToAll = Mathf.Clamp01(c2.isImmuneToAll + c1.isImmuneToAll),
			isImmuneToStrike = Mathf.Clamp01(c2.isImmuneToStrike + c1.isImmuneToStrike),
			isImmuneToSpell = Mathf.Clamp01(c2.isImmuneToSpell + c1.isImmuneToSpell),
			isImmuneToCurse = Mathf.Clamp01(c2.isImmuneToCurse + c1.isImmuneToCurse),
			isImmuneToTechnique = Mathf.Clamp01(c2.isImmuneToTechnique + c1.isImmuneToTechnique),
			isImmuneToBlessing = Mathf.Clamp01(c2.isImmuneToBlessing + c1.isImmuneToBlessing),
			isRooted = Mathf.Clamp01(c2.isRooted + c1.isRooted)
		};
	}
	
	/// <summary>
	/// The left operand is named c2 and the right one c1, so a - b subtracts b's fields from a's. A
	/// null right operand returns the left one, and a null left operand returns the right one
	/// unchanged.
	/// </summary>
	public static BattleStats operator - (BattleStats c2, BattleStats c1){
		if (c1 == null){
			return c2;
		} else if (c2 == null){
			return c1;
		}
		// Only the flag fields are clamped here, so chances such as BlCh can go negative: 0.2 -
		// 0.5 gives -0.3. Because addition clamped the flags, a unit frozen by two sets (stored as
		// 1) becomes unfrozen after subtracting one of them (1 - 1 = 0).
		return new BattleStats () {
			STR = c2.STR - c1.STR, 
			INT = c2.INT - c1.INT, 
			DEX = c2.DEX - c1.DEX, 
			VIT = c2.VIT - c1.VIT,
			HP = c2.HP - c1.HP,
			Cooldown = c2.Cooldown - c1.Cooldown,
            StatsExceptVIT = c2.StatsExceptVIT - c1.StatsExceptVIT,
			AllResistances = c2.AllResistances - c1.AllResistances,
			PrCh = c2.PrCh - c1.PrCh, 
			BlCh = c2.BlCh - c1.BlCh, 
			CrCh = c2.CrCh - c1.CrCh, 
			CrChM = c2.CrChM - c1.CrChM, 
			MiCh = c2.MiCh - c1.MiCh, 
			EvCh = c2.EvCh - c1.EvCh, 
			DamageReduction = c2.DamageReduction - c1.DamageReduction, 
			EffectBlessing = c2.EffectBlessing - c1.EffectBlessing, 
			EffectCurse = c2.EffectCurse - c1.EffectCurse,
			EffectTechnique = c2.EffectTechnique - c1.EffectTechnique,
			AllAbilities = c2.AllAbilities - c1.AllAbilities,
			AbilityStrike = c2.AbilityStrike - c1.AbilityStrike,
			AbilitySpell = c2.AbilitySpell - c1.AbilitySpell,
			AbilityTechnique = c2.AbilityTechnique - c1.AbilityTechnique,
			AbilityCurse = c2.AbilityCurse - c1.AbilityCurse,
			AbilityBlessing = c2.AbilityBlessing - c1.AbilityBlessing,
			StrikeResistance = c2.StrikeResistance - c1.StrikeResistance,
			SpellResistance = c2.SpellResistance - c1.SpellResistance,
			TechniqueResistance = c2.TechniqueResistance - c1.TechniqueResistance,
			CurseResistance = c2.CurseResistance - c1.CurseResistance,
			isFrozenAll = Mathf.Clamp01(c2.isFrozenAll - c1.isFrozenAll),
			isFrozenBlessing =  Mathf.Clamp01(c2.isFrozenBlessing - c1.isFrozenBlessing),
			isFrozenStrike = Mathf.Clamp01(c2.isFrozenStrike - c1.isFrozenStrike),
			isFrozenSpell = Mathf.Clamp01(c2.isFrozenSpell - c1.isFrozenSpell),
			isFrozenCurse = Mathf.Clamp01(c2.isFrozenCurse - c1.isFrozenCurse),
			isFrozenTechnique = Mathf.Clamp01(c2.isFrozenTechnique - c1.isFrozenTechnique),
			isImmuneToAll = Mathf.Clamp01(c2.isImmuneToAll - c1.isImmuneToAll),
			isImmuneToStrike = Mathf.Clamp01(c2.isImmuneToStrike - c1.isImmuneToStrike),
			isImmuneToSpell = Mathf.Clamp01(c2.isImmuneToSpell - c1.isImmuneToSpell),
			isImmuneToCurse = Mathf.Clamp01(c2.isImmuneToCurse - c1.isImmuneToCurse),
			isImmuneToTechnique = Mathf.Clamp01(c2.isImmuneToTechnique - c1.isImmuneToTechnique),
			isImmuneToBlessing = Mathf.Clamp01(c2.isImmuneToBlessing - c1.isImmuneToBlessing),
			isRooted = Mathf.Clamp01(c2.isRooted - c1.isRooted)
		};
	}
	#endregion
}

/*
 * Action describes one skill effect: its type, effect, affected stats, rate, target, duration,
 * power, elemental, flags and conditions. Derived properties read flags from ActionParamaters and
 * the enum fields to decide whether the action is passive, has a duration, is constant or applies
 * immediately. Title builds an English sentence from those fields. importActionDerivedData fills
 * display ids and icons from a SkillInfo, where PersistentAction overrides take priority. Static
 * helpers compute the displayed and minimum power. ActionList filters actions, and ActionCondition
 * keeps one integer that is read through several enum views.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;
using Saga.Common;
using SimpleJSON;

namespace Saga.Database.Entities
{
[TypeConverter(typeof(JSONClassConverter<Action>))]
public class Action : DbEntity
{
    /// <summary>
    /// These fields carry no Db attribute. Within this class, iconBig, titleId and descriptionId
    /// are set only by importActionDerivedData and are read back through the getters below.
    /// </summary>
    protected string iconBig;
    protected string titleId;
    protected string descriptionId; 
    protected SkillInfo skillInfo;

    [Db("type")] public SkillTypes Type {get; set;}
    [Db("stype")] public SkillSubTypes SubType {get; set;}
	[Db("eff")] public SkillEffects Effect {get; set;}
	[Db("eff2")] public SkillEffects Effect2 {get; set;}
	[Db("sta")] public SkillStats Stats {get; set;}
	[Db("rate")] public Rates Rate {get; set;}
	[Db("target")] public Targets Target {get; set;}
	[Db("duration")] public Duration Duration {get; set;}        
	[Db("power")] public SkillPower Power {get; set;}
	[Db("relation")] public Relation Relation {get; set;}
    [Db("el")] public Elemental Elemental {get; set; }
    [Db("trail")] public string trail { get; set; }
    /// <summary>
    /// The setter is protected, so outside code changes the small icon through setSmallIcon.
    /// </summary>
    [Db("icon")] public string Icon { get; protected set; }
    [Db("monster")] public string Spawns { get; set; }
    [Db("prch")] public float ProcChance { get; set; }
    [Db("ticks")] public long Ticks { get; set; }
    [Db("lvl")] public float Level { get; set; }
    [Db("acp")] public ActionParameter ActionParamaters { get; set; }
    [Db("accl")] public ActionConditionList Conditions { get; set; }

    public void setSmallIcon(string aicon)
    {
        Icon = aicon;
    }

    /// <summary>
    /// Ticks holds TimeSpan ticks (100 ns each). It is separate from the Duration enum, which
    /// getDurationInTurns reads.
    /// </summary>
    public TimeSpan RealDuration
    {
        get
        {
            return new TimeSpan(Ticks);
        }

        set
        {
            Ticks = value.Ticks;

        }
    }

    /// <summary>
    /// Expanded, the getter is true when the Passive flag is set, or when Effect is Decrease,
    /// Increase, Root, ImmunityToAbilityType or FreezeAbilityType. The setter only toggles the
    /// flag, so setting false still reads true for those effects.
    /// </summary>
    public bool IsPassive
    {
        get
        {
            return !((ActionParamaters & ActionParameter.Passive) != ActionParameter.Passive &&
                     Effect != SkillEffects.Decrease &&
                     Effect != SkillEffects.Increase &&
                     Effect != SkillEffects.Root &&
                     Effect != SkillEffects.ImmunityToAbilityType) || 
                     Effect == SkillEffects.FreezeAbilityType ;
            
        }
        set
        {
            if (value)
            {
                ActionParamaters |= ActionParameter.Passive;
            }
            else
            {
                ActionParamaters &= ~ActionParameter.Passive;
            }
        }
    }

    /// <summary>
    /// Any nonzero Rate makes this true whatever Duration is. Only with a zero Rate does Duration
    /// None make it false.
    /// </summary>
    public bool HasDuration
    {
        get
        {
            if ((int)Rate != 0) return true; // stays for ever (CD based)
            if (Duration == Saga.Common.Duration.None) return false;
            if (Duration == Saga.Common.Duration.None) return false;
            return true;
        }
    }

    /// <summary>
    /// Depends on Conditions being non-null. The constructor and Copy both assign a list.
    /// </summary>
    public bool HasCondition
    {
        get
        {
            return Conditions.Count > 0;
        }
    }

    /// <summary>
    /// True only for a Permanent duration combined with an Increase, Decrease, Damage or Restore
    /// effect.
    /// </summary>
    public bool isConstant
    {
        get
        {
            if (Duration == Duration.Permanent)
                if (Effect == SkillEffects.Increase ||
                    Effect == SkillEffects.Decrease ||
                    Effect == SkillEffects.Damage ||
                    Effect == SkillEffects.Restore)
                    return true;
            return false;
        }
    }

    public bool ApplyEffectImmediate
    {
        get
        {
            return (ActionParamaters & ActionParameter.ApplyImmediate) != 0;
        }
        set
        {
            if (value) ActionParamaters |= ActionParameter.ApplyImmediate;
            else ActionParamaters &= ~ActionParameter.ApplyImmediate;
        }
    }

    public bool UseActual
    {
        get
        {
            return (ActionParamaters & ActionParameter.Actual) != 0;
        }
    }

    /// <summary>
    /// A Rate that is nonzero and not One yields "Once in &lt;Rate&gt; turns - performs a ", and
    /// otherwise "Performs a ". With a non-None Stats, the power from getPowerValueForAction is
    /// shown in brackets. A duration other than None or Permanent is appended as "which will last
    /// for" followed by its enum name.
    /// </summary>
    public override string Title
    {
        get
        {
            string resultString = "";
            if ((int)Rate != 0 && Rate != Rates.One)
            {
                resultString += "Once in " + Rate.ToString() + " turns - performs a ";
            } else
            {
                resultString += "Performs a ";
            }
            if (Duration == Duration.Permanent)
            {
                resultString += "permanent ";
            }
            if ((int)Effect != 0)
                resultString += Type + " with " + Effect.ToString() + " effect ";
            if ((int)Stats != 0)
            {
                resultString += "affecting " + Stats.ToString() + " ";
                if (Power != null) {
                    resultString += "[" + getPowerValueForAction(this).ToString() + "] ";
                }
				resultString += "of ";

			}
            else
                resultString += "on ";
            resultString += Relation.ToString() + " " + Target.ToString() + "(s) ";
            if (Duration == Duration.None)
            {
            }
            else
            {
                if (Duration != Duration.Permanent)
                {
                    resultString += 
                        " which will last for " + Duration.ToString();
                }
            }
            return resultString;
        }
    }


    /// <summary>
    /// A null skill leaves the ids and icons untouched but still clears skillInfo. For a
    /// PersistentAction, a non-empty persistent title, description or big icon wins over the
    /// skill's value.
    /// </summary>
    public void importActionDerivedData(SkillInfo skill)
    {
        if (skill != null)
        {
            if (!(this is PersistentAction))
            {
                titleId = skill.Name;
                descriptionId = skill.Description;
                iconBig = skill.Icon;
            }
            else
            {
                // Not null here, because the type check above has already matched
                // PersistentAction.
                PersistentAction pa = AsPersistentAction;

                if (skill != null)
                {
                    titleId = string.IsNullOrEmpty(pa.PersistentTitleId) ? skill.Name : pa.PersistentTitleId;
                    descriptionId = string.IsNullOrEmpty(pa.PersistentDescriptionId) ? skill.Description : pa.PersistentDescriptionId;
                    Icon = pa.Icon;
                    iconBig = string.IsNullOrEmpty(pa.PersistentIcon) ? skill.Icon : pa.PersistentIcon;
                }
                else
                {
                    titleId = pa.PersistentTitleId;
                    descriptionId = pa.PersistentDescriptionId;
                    Icon = pa.Icon;
                    iconBig = pa.PersistentIcon;
                }
            }
        }

        skillInfo = skill;
    }
    public virtual string getTitleId() { return titleId;}
    public virtual string getDescriptionId() { return descriptionId; }
    public virtual string getSmallIcon() { return Icon; }
    public virtual string getBigIcon() { return iconBig; }
    public SkillInfo getSkill() { return skillInfo;}
    public PersistentAction AsPersistentAction { get { return this as PersistentAction; } }

    /// <summary>
    /// Power starts as a fixed value of zero, and Level starts at 1, the value OnParseFinished also
    /// falls back to.
    /// </summary>
    public Action()
    {
        Type = SkillTypes.None;
        Effect = SkillEffects.None;
        Stats = SkillStats.None;
        Rate = Rates.One;
        Target = Targets.None;
        Duration = Duration.None;
        Power = SkillPower.FixedValue(0, 0);
        Conditions = new ActionConditionList();
		ProcChance = 1;
        Level = 1;
    }

    /// <summary>
    /// Returns 0 for a null action or power. A fixed power returns fixedValue, multiplied by 100
    /// when isRatio is set, so 0.25 becomes 25. Otherwise it returns the sum of the four stat
    /// coefficients. Level is not applied here.
    /// </summary>
    public static float getPowerValueForAction(Action action)
    {
        if (action != null && action.Power != null)
        {
            if (action.Power.isFixed)
            {
                var fltr = action.Power.fixedValue;
                if (action.Power.isRatio)
                {
                    return (fltr) * 100;
                } else
                {
                    return (fltr);
                }

            }
            else
            {
                var s = action.Power.kSTR;
                var d = action.Power.kDEX;
                var i = action.Power.kINT;
                var v = action.Power.kVIT;
                return s + d + i + v;
            }

        }
        return 0;
    }

    /// <summary>
    /// Applies Level and subtracts the spread. For fixed power, fixedValue 10, spreadRange 0.2 and
    /// Level 2 give 20 − 4 = 16. For scaled power, coefficients summing to 1 with Level 3 and
    /// spread 0.1 give 2.7.
    /// </summary>
    public static float getMinPowerValueForAction(Action action)
    {

        if (action != null && action.Power != null)
        {
            if (action.Power.isFixed)
            {
                float spread = action.Power.fixedValue * action.Power.spreadRange * action.Level;
                return (action.Power.fixedValue * action.Level) - spread;

            }
            else
            {
                var s = action.Power.kSTR;
                var d = action.Power.kDEX;
                var i = action.Power.kINT;
                var v = action.Power.kVIT;
                var reslut = (s + d + i + v) * action.Level * (1 - (float)action.Power.spreadRange);
                return reslut;
            }

        }
        return 0;
    }

    /// <summary>
    /// Both methods return the enum's underlying integer as the turn count.
    /// </summary>
    public int getDurationInTurns()
    {
        return (int)Duration;
    }
    public int getRateInTurns()
    {
        return (int)Rate;
    }

    /// <summary>
    /// A parsed Level of 0 is raised to 1. Otherwise the Level factor in getMinPowerValueForAction
    /// would make the minimum power 0.
    /// </summary>
    public override void OnParseFinished(JSONClass jc)
    {
        base.OnParseFinished(jc);
       if (Level == 0)
        {
            Level = 1;
        }
    }

    /// <summary>
    /// Picks the public properties whose first Db attribute name, such as "eff" or "lvl", appears
    /// in items. DbBase values are written as nested JSON and skipped when null. Enumerable
    /// non-string values go through objectToString and are parsed as an array. All other values are
    /// written as string data.
    /// </summary>
    public string ToStringInclude(List<string> items)
    {
        JSONClass json = new JSONClass();
        PropertyInfo[] properties = GetType().GetProperties();

        foreach (PropertyInfo p in properties)
        {
            Object[] attrbs = p.GetCustomAttributes(typeof(Db), true);
            if (attrbs.Length > 0)
            {
                Db dbAttrb = attrbs[0] as Db;
                string tag = dbAttrb.Name;
                if (items.Contains(tag))
                {
                    if (p.PropertyType.IsSubclassOf(typeof(DbBase)))
                    {
                        DbBase v1 = p.GetValue(this, null) as DbBase;

                        if (v1 != null)
                        {
                            json.Add(tag, v1.ToJSON);
                        }

                    }
                    else if (p.PropertyType.GetInterface("IEnumerable") != null && p.PropertyType != typeof(String))
                    {
                        string val = objectToString(p.PropertyType, p.GetValue(this, null));
                        JArray jarr = JSON.Parse(val) as JArray;
                        json.Add(tag, jarr);
                    }
                    else
                    {
                        string val = objectToString(p.PropertyType, p.GetValue(this, null));
                        JSONData jstr = new JSONData(val);
                        json.Add(tag, jstr);
                    }
                }
            }
        }

        return json;

    }

    /// <summary>
    /// Builds an instance of the runtime type, so subclasses such as PersistentAction stay
    /// subclasses, then parses this action's JSON into it. Conditions are emptied unless
    /// copyConditions is true, and Targets.None means the target is left as it is.
    /// </summary>
    public Action Copy(bool copyConditions, Saga.Common.Targets targetToOverride =  Saga.Common.Targets.None) 
    {
        var cls = Activator.CreateInstance(this.GetType());
        var action = cls as Action;
        action.Parse(ToJSON);
        if (!copyConditions) action.Conditions = new ActionConditionList();
        if(targetToOverride != Saga.Common.Targets.None) action.Target = targetToOverride;
        return action;
    }

}

[TypeConverter(typeof(JSONTableConverter<ActionList, Action>))]
[TableDb("actions", typeof(Action))]
public class ActionList : DbTable<Action>
{
  
    /// <summary>
    /// Each argument whose integer value is 0 acts as a wildcard, and the others must match
    /// exactly. The result is a new list that holds the same Action objects.
    /// </summary>
    public ActionList filter(SkillTypes type, 
        SkillEffects effect = SkillEffects.None,
        SkillStats stats = SkillStats.None)
    {
        var result = new ActionList();
        foreach(Action act in this)
        {
            if ((int)type == 0 || act.Type == type)
            {
                if ((int)effect == 0 || act.Effect == effect)
                {
                    if ((int)stats == 0 || act.Stats == stats)
                    {
                        result.Add(act);
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Keeps only actions whose Conditions list is empty.
    /// </summary>
    public ActionList filterNonConditional()
    {
        var result = new ActionList();
        foreach (Action act in this)
        {
            if ( !act.HasCondition)
                result.Add(act);
        }
        return result;
    }
}


    [TypeConverter(typeof(JSONClassConverter<ActionCondition>))]
    public class ActionCondition : DbBase
    {
        [Db("trigger")] public ActionConditionTrigger trigger { get; set; }
        [Db("tgt")] public ActionConditionTarget target { get; set; }
        [Db("cop")] public CompareOperator coperator { get; set; }
        /// <summary>
        /// skill, race, classes and elitness all cast the same value field, so writing any one of
        /// them changes what the others read. Only value carries a Db tag.
        /// </summary>
        public SkillSubTypes skill
        { 
            get { return (SkillSubTypes)(value); }
            set { this.value = (int)value; }
        }
        public Races race
        {
            get { return (Races)(value); }
            set { this.value = (int)value; }
        }
        public Classes classes
        {
            get { return (Classes)(value); }
            set { this.value = (int)value; }
        }
        public Ellitness elitness
        {
            get { return (Ellitness)(value); }
            set { this.value = (int)value; }
        }
        [Db("val")] public int value { get; set; }
    }

    [TypeConverter(typeof(JSONTableConverter<ActionConditionList, ActionCondition>))]
    public class ActionConditionList : DbTable<ActionCondition>
    {
    }

}

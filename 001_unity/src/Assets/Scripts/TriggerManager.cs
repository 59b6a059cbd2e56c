/*
 * Declares the enums shared by a trigger system: condition kinds, locations, comparison operators,
 * resource kinds, settable value ids, teams, trigger lifecycle states and unit kinds. No logic
 * lives here.
 */
using UnityEngine;
namespace TriggerSystem
{
    //Enums
    public enum ConditionType
    {
        /// <summary>
        /// Members take integer values from zero in declaration order, so Never is 0 and is the
        /// default. Inserting or reordering entries changes every later value.
        /// </summary>
        Never,
        Accumulate,
        Always,
        Bring,
        Command,
        CommandTheLeast,
        CommandTheLeastAt,
        CommandTheMost,
        CommandTheMostAt,
        CountdownTimer,
        Deaths,
        ElapsedTime,
        HighestScore,
        Kill,
        LeastKills,
        LowestResources,
        MostKills,
        MostResources,
        Opponnents

    }


    public enum Locations
    {
        None,
        Cyan,
        Red,
        Blue,
        Orange,
        Specific,
        Any
    }
    public enum Operation
    {
        Equal,
        Greater,
        GreaterOrEqual,
        Less,
        LessOrEqual,
        Different
    }

    public enum ResourceType
    {
        None,
        Connections,
        Intel
    }

    public enum SetValueId
    {
        AllianceStatus,
        CountdownTimer,
        Deaths,
        DoodadState,
        Invincibility,
        MissionObjective,
        NextScenario,
        Resources,
        Points,
        Switch
    }

    public enum Team
    {
        None,
        Cyan,
        Red,
        Any
    }

    /// <summary>
    /// None is 0, so an unassigned TriggerState field reads as None before Started.
    /// </summary>
    public enum TriggerState
    {
        None,
        Started,
        Running,
        Finished
    }

    public enum Units
    {
        None,
        Node,
        Terminal,
        Supply,
        Any
    }
}

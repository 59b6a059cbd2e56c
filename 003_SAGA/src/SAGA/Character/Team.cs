/*
 * Defines teams as a name plus a UnitRefList, where each UnitRef ties one unit id to a Slots
 * position. Team finds refs by slot or by unit id, taking the first match in list order, and
 * setUnitRef and clearUnitRef edit the list by slot. TeamRef points to a team only through its
 * SafeString TeamID.
 */
using System.ComponentModel;
using System.Collections.Generic;
using Saga.Database;
using Saga.Database.Entities;
using Saga.Common;
using Saga.Security;

namespace Saga.Database.Entities
{
    [TableDb("teamRefs", typeof(TeamRef))]
    [TypeConverter(typeof(JSONTableConverter<TeamRefList, TeamRef>))]
    public class TeamRefList : DbTable<TeamRef>
    {
    }

    [TypeConverter(typeof(JSONTableConverter<TeamList, Team>))]
    [TableDb("teams", typeof(Team))]
    public class TeamList : DbTable<Team>
    {
    }

    [TypeConverter(typeof(JSONClassConverter<TeamRef>))]
    public class TeamRef : DbBase
    {
        [Db("teamId")]
        public SafeString TeamID { get; set; }
    }

    [TypeConverter(typeof(JSONClassConverter<Team>))]
    public class Team : DbBase
    {
        [Db("units")]
        public UnitRefList Units { get; set; }
        [Db("name")]
        public string Name { get; set; }

        public Team()
        {
			Units = new UnitRefList();
        }

        public override string Title
        {
            get { return Name; }
        }

        /// <summary>
        /// Returns the first ref in the given slot, or null.
        /// </summary>
        public UnitRef findUnitRef(Slots slot)
        {
            foreach (var unitRef in Units)
            {
                if (unitRef.Slot == slot)
                {
                    return unitRef;
                }
            }
            return null;
        }

        public UnitRef findUnitRef(string unitId)
        {
            foreach (var unitRef in Units)
            {
                if (unitRef.unitID == unitId)
                {
                    return unitRef;
                }
            }
            return null;
        }

        /// <summary>
        /// Works as an upsert keyed by slot only and does not check whether unitId already sits in
        /// another slot. Placing one id in two slots leaves two refs, and findUnitRef(unitId) then
        /// returns whichever comes first.
        /// </summary>
        public void setUnitRef(Slots slot, string unitId)
        {
            var unitRef = findUnitRef(slot);
            if (unitRef == null)
            {
                unitRef = new UnitRef();
                unitRef.Slot = slot;
                this.Units.Add(unitRef);
            }

            unitRef.unitID = unitId;
        }

        /// <summary>
        /// Removes the first ref in the slot; an empty slot does nothing.
        /// </summary>
        public void clearUnitRef(Slots slot)
        {
            var unitRef = findUnitRef(slot);
            if (unitRef != null)
            {
                this.Units.Remove(unitRef);
            }
        }
    }
}

/*
 * Describes a party answer: units under "units" and persistent actions under "pal". Both lists are
 * created empty in the constructor, so neither is null before parsing.
 */
using System.ComponentModel;
using Saga.Database;
using Saga.Database.Entities;

public class RequestPlayerParty
{
    [TypeConverter(typeof(JSONClassConverter<PlayerPartyResult>))]
    public class PlayerPartyResult : DbBase
    {
        public PlayerPartyResult()
        {
            units = new UnitInfoList();
            Actions = new PersistentActionList();
        }
        [Db("units")]
        public UnitInfoList units { get; set; }
        [Db("pal")]
        public PersistentActionList Actions { get; set; }
    }
}

/*
 * Npc holds title and description string ids and a skin, and NpcList is the "npcs" table.
 */
using UnityEngine;
using System.ComponentModel;

namespace Saga.Database.Entities
{
    [TableDb("npcs", "Npcs")]
    [TypeConverter(typeof(JSONClassConverter<Npc>))]
    public class Npc : DbEntity
    {
        [Db("tid", true, true)]
        public string TitleID { get; set; }
        [Db("did", false, true)]
        public string DescriptionID { get; set; }
        [Db("skin")]
        public string skin { get; set; }
        
        /// <summary>
        /// Title looks TitleID up through Lang rather than returning the id.
        /// </summary>
        public override string Title 
        { 
            get { return Lang.stringWithStringId(TitleID); }
        }
    }

    [TableDb("npcs", typeof(Npc))]
    [TypeConverter(typeof(JSONTableConverter<NpcList, Npc>))]
    public class NpcList : DbTable<Npc>
    { }
}

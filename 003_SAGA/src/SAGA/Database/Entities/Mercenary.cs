/*
 * Mercenary ties a character id to a catch phrase id, a unit price, level and skin, and
 * MercenaryList is the table of mercenaries.
 */
using System.ComponentModel;
using Saga.Security;
using Saga.Common;

namespace Saga.Database.Entities
{
    [TypeConverter(typeof(JSONTableConverter<MercenaryList, Mercenary>))]
    public class MercenaryList : DbTable<Mercenary>
    { }

    [TypeConverter(typeof(JSONClassConverter<Mercenary>))]
    public class Mercenary : DbEntity
    {
        [Db("cId")]
        public string characterId { get; set; }
        [Db("cpId")]
        public string catchPhraseId { get; set; }
        [Db("uPrice")] public int unitPrice { get; set; }
        [Db("uLevel")] public int unitLevel { get; set; }
        [Db("uSkin")] public string unitSkin { get; set; }

        /// <summary>
        /// Title is the catch phrase text from Lang.findTextWithStringIdEx, called with a single
        /// space as its second argument.
        /// </summary>
        public override string Title
        {
            get { return Lang.findTextWithStringIdEx(catchPhraseId," "); }
        }
    }
}

/*
 * Provides the localized text table. StringID maps an id to a text, StringIDList searches and
 * lists those pairs, and the static Lang class keeps one shared list that the entities' Title
 * properties resolve through. Load replaces that list from serialized text and Save turns it back
 * into a string, so lookups return only fallbacks until something has been loaded. Lookups scan
 * the list in order, and findTextWithStringIdEx expands a semicolon-separated list of ids into
 * joined text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Saga.Database;
using Saga.Database.Entities;

namespace Saga.Database.Entities
{
    [TableDb("lang", "Languages")]
    [TypeConverter(typeof(JSONClassConverter<StringID>))]
    public class StringID : DbEntity
    {
        [Db("text")]
        public string Text { get; set; }
    }

    [TableDb("stringids", typeof(StringID))]
    [TypeConverter(typeof(JSONTableConverter<StringIDList, StringID>))]
    public class StringIDList : DbTable<StringID>
    {
        /// <summary>
        /// Returns the ids in list order. getStringValues returns the texts in the same order, so
        /// index i in both lists describes the same entry.
        /// </summary>
        public List<string> getStringIDs()
        {
            var sids = new List<string>();
            for (int i = 0; i < this.Count; ++i)
            {
                StringID sid = this[i];
                sids.Add((string)sid.Id);
            }
            return sids;
        }
        public List<string> getStringValues()
        {
            var sids = new List<string>();
            for (int i = 0; i < this.Count; ++i)
            {
                StringID sid = this[i];
                sids.Add(sid.Text);
            }
            return sids;
        }

        /// <summary>
        /// Returns the text of the first entry whose Id equals sid, skipping null entries. A null
        /// sid or no match returns fallbackValue.
        /// </summary>
        public string stringWithStringId(string sid, string fallbackValue = "Wrong string id")
        {
            if(sid != null)
            {
                for (int i = 0; i < this.Count; ++i)
                {
                    if (i < this.Count)
                    {
                        StringID sidEntry = this[i];
                        if (sidEntry != null && (string)sidEntry.Id == sid)
                            return sidEntry.Text;
                    }
                    else
                    {
                        return "Loading...";
                    }
                }
            }
            return fallbackValue;
        }
    }

    public static class Lang
    {
        /// <summary>
        /// Public and assignable, so it may be replaced or set to null from outside; the wrappers
        /// below check for null before using it.
        /// </summary>
        public static StringIDList list = new StringIDList();


        /// <summary>
        /// A new list is created before parsing, so strings from an earlier Load are dropped even
        /// if text holds none.
        /// </summary>
        public static void Load(string text)
        {
            list = new StringIDList();
            list.Parse(text);
        }

        public static string Save()
        {
            return list == null ? "" : list.ToString();
        }

        /// <summary>
        /// With no list this returns the id itself; with a list, a missing id returns "Wrong string
        /// id".
        /// </summary>
        public static string stringWithStringId(string sid)
        {
            return list == null ? sid : list.stringWithStringId(sid);
        }

        public static string stringWithStringId(string sid, string fallbackValue)
        {
            return list == null ? fallbackValue : list.stringWithStringId(sid, fallbackValue);
        }

        /// <summary>
        /// For example, "a;b" with delimiter " " gives the text for a, a space, then the text for
        /// b. An empty piece, such as the one after a trailing ";", is looked up too and yields the
        /// fallback text. A null or empty input returns "&lt;empty string id&gt;".
        /// </summary>
        public static string findTextWithStringIdEx(string sids, string delimiter = " ")
        {
            if (!string.IsNullOrEmpty(sids))
            {
                var split = sids.Split(';');
                string result = "";
                for (int i = 0; i < split.Length; ++i)
                {
                    result += stringWithStringId(split[i]);                   
                    if (i < split.Length - 1)
                    {
                        result += delimiter;
                    }
                }

                return result;
            }
            else
                return "<empty string id>";
        }
    }
}

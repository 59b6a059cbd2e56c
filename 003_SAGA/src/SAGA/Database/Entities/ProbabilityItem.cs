/*
 * ProbabilityItem is a weighted drop entry with count and level ranges, and ProbabilityItemList is
 * the table of such entries.
 */
using System;
using System.ComponentModel;
using Saga.Security;

namespace Saga.Database.Entities
{
    public class ProbabilityItem : DbBase
    {
        [Db("minCount")]
        public SafeInt MinCount { get; set; }
        [Db("maxCount")]
        public SafeInt MaxCount { get; set; }

        [Db("minLevel")]
        public SafeInt MinLevel { get; set; }
        [Db("maxLevel")]
        public SafeInt MaxLevel { get; set; }

        [Db("probability")]
        public SafeInt Probability { get; set; }

        [Db("itemId")]
        public SafeString ItemId { get; set; }

        public ProbabilityItem()
        {
            MinCount = 1;
            MaxCount = 1;
            MinLevel = 1;
            MaxLevel = 100;
            Probability = 10;
        }

        /// <summary>
        /// Inside MinLevel..MaxLevel the probability is returned unchanged. Outside the range it
        /// drops by 0.33 per level of distance, is truncated, and is floored at 0. With the default
        /// probability of 10 and max level of 100, level 130 is 30 levels out: 10 - 9.9 = 0.1,
        /// which truncates to 0.
        /// </summary>
        public int correctedProbability(int yourLevel) {
            int levelsTillValid = 0;
            if (yourLevel < (int)MinLevel) {
                levelsTillValid = (int)MinLevel - yourLevel;
            } else if (yourLevel > (int)MaxLevel) {
                levelsTillValid = yourLevel - (int)MaxLevel;
            }

            return System.Math.Max(0, (int)((float)Probability - levelsTillValid * 0.33f));
        }


        public override string Title
        {
            get { return ItemId; }
        }
    }

    [TableDb("probabilityItems", typeof(ProbabilityItem)),
    TypeConverter(typeof(JSONTableConverter<ProbabilityItemList, ProbabilityItem>))]
    public class ProbabilityItemList : DbTable<ProbabilityItem>
    { }
}

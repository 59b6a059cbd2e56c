/*
 * Condition is a stored comparison rule: a condition type, an item id, an operator, a value and an
 * extra value, and a link to the next operation. evaluateValue performs the comparison and also
 * returns a fill ratio.
 */
using System;
using System.ComponentModel;
using Saga.Common;

namespace Saga.Database.Entities
{
    [TableDb("conditions", "Conditions")]
    [TypeConverter(typeof(JSONClassConverter<Condition>))]
    public class Condition : DbBase
    {
        [Db("type")] public ConditionType conditionType { get; set; }
        [Db("itemId")] public string itemId { get; set; }
        [Db("oper")] public CompareOperator compareOperator { get; set; }
        [Db("value")] public float value { get; set; }
        [Db("extraValue")] public float extraValue { get; set; }
        [Db("nextop")] public NextOperation nextOperator { get; set; }

        /// <summary>
        /// Returns whether value compares to val under the operator and writes a 0..1 ratio into
        /// ratio. For an operator not handled below, it returns true and leaves ratio unchanged.
        /// </summary>
        public static bool evaluateValue(float value, CompareOperator operation, float val, ref float ratio)
        {
            switch (operation)
            {
                case CompareOperator.IsEqual: ratio = value == val ? 1 : 0; return value == val;
                // Adding 0.0001 to val avoids dividing by zero, and the clamp keeps ratio within
                // 0..1. For value 5 and val 10, ratio ≈ 0.5 and the result is true. For val 0 and
                // value 3, 3 / 0.0001 clamps to 1.
                case CompareOperator.IsLess: ratio = Math.Min(1,Math.Max(0, value / (val+0.0001f))); return value < val;
                case CompareOperator.IsMore: ratio = Math.Min(1, Math.Max(0, value / (val + 0.0001f))); return value > val;
                case CompareOperator.IsNot: ratio = value != val ? 1 : 0; return value != val;
            }
            return true;
        }
    }

    [TypeConverter(typeof(JSONTableConverter<ConditionList, Condition>))]
    [TableDb("conditions", typeof(Condition))]
    public class ConditionList : DbTable<Condition>
    {
    }

}

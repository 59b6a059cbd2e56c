using System;
using System.Globalization;

namespace Saga.Utils
{
    /// <summary> 
    /// Conversions between the text of a JSON value and the types of entity properties.
    /// Text that does not read as the type gives the default passed in.
    /// </summary>
    public static class Convert
    {
        public static bool toBool(string value, bool defaultValue = false)
        {
            if (value == null)
                return defaultValue;

            bool b;
            if (bool.TryParse(value.Trim(), out b))
                return b;

            double d;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return d != 0.0;

            return defaultValue;
        }

        public static int toInt(string value, int defaultValue = 0)
        {
            if (value == null)
                return defaultValue;

            int i;
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                return i;

            double d;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d >= int.MinValue && d <= int.MaxValue)
                return (int)d;

            return defaultValue;
        }

        public static float toFloat(string value, float defaultValue = 0f)
        {
            float f;
            if (value != null && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
                return f;

            return defaultValue;
        }

        public static DateTime toDateTime(string value, DateTime defaultValue)
        {
            DateTime dt;
            if (value != null && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dt))
                return dt;

            return defaultValue;
        }

        public static TimeSpan toTimeSpan(string value, TimeSpan defaultValue)
        {
            TimeSpan ts;
            if (value != null && TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out ts))
                return ts;

            return defaultValue;
        }

        /// <summary> 
        /// Round-trip text of a date (read back by toDateTime)
        /// </summary>
        public static string toString(DateTime value)
        {
            return value.ToString("o", CultureInfo.InvariantCulture);
        }

        /// <summary> 
        /// Invariant text of a time span (read back by toTimeSpan)
        /// </summary>
        public static string toString(TimeSpan value)
        {
            return value.ToString("c", CultureInfo.InvariantCulture);
        }
    }
}

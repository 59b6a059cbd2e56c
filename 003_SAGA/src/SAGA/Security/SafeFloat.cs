/*
 * Keeps a float's raw bits XOR-ed with a per-instance random key, so the plain value exists only
 * while read; implicit conversions let it stand in for a float.
 */
using System;
using System.Globalization;

namespace Saga.Security
{
    /// <summary> 
    /// A float that memory never holds in plain: its bits are kept XOR-ed with a random key of its own.
    /// </summary>
    public struct SafeFloat
    {
        private int key;
        private int hidden;

        public SafeFloat(float value)
        {
            // The key lies between 1 and int.MaxValue - 1.
            key = Random.Shared.Next(1, int.MaxValue);
            hidden = BitConverter.SingleToInt32Bits(value) ^ key;
        }

        public float Value
        {
            // XOR with the same key restores the exact bits, so NaN payloads and negative zero
            // come back unchanged.
            get { return BitConverter.Int32BitsToSingle(hidden ^ key); }
        }

        public static implicit operator float(SafeFloat safe)
        {
            return safe.Value;
        }

        public static implicit operator SafeFloat(float value)
        {
            return new SafeFloat(value);
        }

        public override bool Equals(object obj)
        {
            return obj is SafeFloat && ((SafeFloat)obj).Value == Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            // "R" gives text that parses back to the same float.
            return Value.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}

using System;
using System.Globalization;

namespace Saga.Security
{
    /// <summary> 
    /// An int that memory never holds in plain: it is kept XOR-ed with a random key of its own.
    /// </summary>
    public struct SafeInt
    {
        private int key;
        private int hidden;

        public SafeInt(int value)
        {
            key = Random.Shared.Next(1, int.MaxValue);
            // XOR undoes itself: value 5 with key 3 stores 6, and 6 ^ 3 reads 5 again.
            hidden = value ^ key;
        }

        public int Value
        {
            // A default SafeInt has key and hidden 0 and reads 0.
            get { return hidden ^ key; }
        }

        public static implicit operator int(SafeInt safe)
        {
            return safe.Value;
        }

        public static implicit operator SafeInt(int value)
        {
            // Each conversion draws a new key, so equal values hide as different bits; Equals and
            // GetHashCode go by Value.
            return new SafeInt(value);
        }

        public override bool Equals(object obj)
        {
            return obj is SafeInt && ((SafeInt)obj).Value == Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }
    }
}

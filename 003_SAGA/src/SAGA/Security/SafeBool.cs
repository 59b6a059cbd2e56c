using System;

namespace Saga.Security
{
    /// <summary> 
    /// A bool that memory never holds in plain: it is kept as a random key and that key XOR-ed with the value.
    /// </summary>
    public struct SafeBool
    {
        private int key;
        private int hidden;

        public SafeBool(bool value)
        {
            // The key runs from 1 to int.MaxValue - 1, so it is never zero and hidden never equals
            // the plain bit.
            key = Random.Shared.Next(1, int.MaxValue);
            hidden = (value ? 1 : 0) ^ key;
        }

        public bool Value
        {
            // A default SafeBool has key and hidden 0 and reads false.
            get { return (hidden ^ key) != 0; }
        }

        public override bool Equals(object obj)
        {
            return obj is SafeBool && ((SafeBool)obj).Value == Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}

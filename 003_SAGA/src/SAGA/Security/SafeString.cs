using System;

namespace Saga.Security
{
    /// <summary> 
    /// A string that memory never holds in plain: its characters are kept XOR-ed with a random key of its own.
    /// One made empty or from null reads as the empty string (an unequipped slot's item id is one: its callers test its Length).
    /// </summary>
    public struct SafeString
    {
        private char key;
        private char[] hidden;

        public SafeString(string value)
        {
            // The upper bound of Next is exclusive, so the key runs from 1 to 65534 and is never
            // zero.
            key = (char)Random.Shared.Next(1, char.MaxValue);
            // Null keeps hidden null, so null and "" both read as the empty string, compare equal
            // and are not valid.
            hidden = null;
            if (value != null)
            {
                hidden = new char[value.Length];
                for (int i = 0; i < value.Length; ++i)
                    hidden[i] = (char)(value[i] ^ key);
            }
        }

        public string Value
        {
            get
            {
                // A default SafeString also lands here.
                if (hidden == null)
                    return string.Empty;

                // Every read decodes into a new string.
                char[] chars = new char[hidden.Length];
                for (int i = 0; i < hidden.Length; ++i)
                    chars[i] = (char)(hidden[i] ^ key);
                return new string(chars);
            }
        }

        /// <summary> 
        /// True when the string holds any text
        /// </summary>
        public bool IsValid()
        {
            // Tests the stored length, so no decode is needed.
            return hidden != null && hidden.Length > 0;
        }

        public static implicit operator string(SafeString safe)
        {
            return safe.Value;
        }

        public static implicit operator SafeString(string value)
        {
            return new SafeString(value);
        }

        public override bool Equals(object obj)
        {
            return obj is SafeString && ((SafeString)obj).Value == Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value;
        }
    }
}

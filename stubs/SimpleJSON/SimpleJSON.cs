// Stand-in for the SimpleJSON library: a real JSON parser and writer, written from the game's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        public virtual JSONNode this[string aKey]
        {
            // A missing key on a node that is not an object gives a lazy node that reads as empty
            // and compares equal to null in this stub, where SimpleJSON's base indexer returns
            // null and ignores assignment.
            get { return new JSONLazyCreator(this, aKey); }
            set { Add(aKey, value); }
        }

        public virtual JSONNode this[int aIndex]
        {
            // Any index on a node that is not an array gives a lazy node in this stub, not null as
            // in SimpleJSON's base indexer.
            get { return new JSONLazyCreator(this, null); }
            set { Add(null, value); }
        }

        public virtual string Value
        {
            get { return ""; }
            set { }
        }

        public virtual int Count { get { return 0; } }

        public virtual JSONClass AsObject { get { return null; } }

        public virtual JSONArray AsArray { get { return null; } }

        public int AsInt
        {
            get
            {
                int i;
                if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                {
                    return i;
                }
                return (int)AsDouble;
            }
        }

        public float AsFloat { get { return (float)AsDouble; } }

        public double AsDouble
        {
            get
            {
                double d;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0;
            }
        }

        // A missing key (lazy node) and a JSON null both compare equal to null.
        internal virtual bool IsNullNode { get { return false; } }

        public virtual void Add(string aKey, JSONNode aItem)
        {
        }

        public void Add(JSONNode aItem)
        {
            Add(null, aItem);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        internal virtual void WriteTo(StringBuilder sb)
        {
            sb.Append("null");
        }

        public static JSONNode Parse(string aJSON)
        {
            return new JSONParser(aJSON).ParseDocument();
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s);
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : (d is JSONData ? d.Value : d.ToString());
        }

        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.IsNullNode;
            JSONNode bNode = b as JSONNode;
            bool bNull = b == null || (!ReferenceEquals(bNode, null) && bNode.IsNullNode);
            return (aNull && bNull) || ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal static JSONNode Stored(JSONNode aItem)
        {
            return aItem == null ? new JSONData(null) : aItem;
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }
    }

    public class JSONData : JSONNode
    {
        private enum Kind
        {
            String,
            Number,
            Bool,
            Null
        }

        private string m_Data;
        private Kind m_Kind;

        public JSONData(string aData)
        {
            Value = aData;
        }

        // For the parser: a number, true, false or null, already checked.
        internal static JSONData Literal(string aText)
        {
            JSONData d = new JSONData(aText);
            if (aText == "null")
            {
                d.m_Data = "";
                d.m_Kind = Kind.Null;
            }
            else
            {
                d.m_Kind = aText == "true" || aText == "false" ? Kind.Bool : Kind.Number;
            }
            return d;
        }

        public override string Value
        {
            get { return m_Data; }
            set
            {
                m_Data = value ?? "";
                m_Kind = value == null ? Kind.Null : Kind.String;
            }
        }

        internal override bool IsNullNode { get { return m_Kind == Kind.Null; } }

        internal override void WriteTo(StringBuilder sb)
        {
            if (m_Kind == Kind.String)
            {
                WriteString(sb, m_Data);
            }
            else
            {
                sb.Append(m_Kind == Kind.Null ? "null" : m_Data);
            }
        }
    }

    public class JSONClass : JSONNode
    {
        public Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                if (aKey != null && m_Dict.TryGetValue(aKey, out node))
                {
                    return node;
                }
                return new JSONLazyCreator(this, aKey);
            }
            set { Add(aKey, value); }
        }

        public override int Count { get { return m_Dict.Count; } }

        public override JSONClass AsObject { get { return this; } }

        public override void Add(string aKey, JSONNode aItem)
        {
            m_Dict[aKey] = Stored(aItem);
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, JSONNode> pair in m_Dict)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                WriteString(sb, pair.Key);
                sb.Append(':');
                pair.Value.WriteTo(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        private List<JSONNode> m_List = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_List.Count)
                {
                    return new JSONLazyCreator(this, null);
                }
                return m_List[aIndex];
            }
            set
            {
                if (aIndex < 0 || aIndex >= m_List.Count)
                {
                    Add(null, value);
                }
                else
                {
                    m_List[aIndex] = Stored(value);
                }
            }
        }

        public override int Count { get { return m_List.Count; } }

        public override JSONArray AsArray { get { return this; } }

        public override void Add(string aKey, JSONNode aItem)
        {
            m_List.Add(Stored(aItem));
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < m_List.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                m_List[i].WriteTo(sb);
            }
            sb.Append(']');
        }
    }

    // What an indexer returns for a missing key or index: reads as null, and an assignment
    // through it creates the missing object (or array) in its parent.
    internal class JSONLazyCreator : JSONNode
    {
        private JSONNode m_Parent;
        private string m_Key;
        private JSONNode m_Made;

        public JSONLazyCreator(JSONNode aParent, string aKey)
        {
            m_Parent = aParent;
            m_Key = aKey;
        }

        private JSONNode Make(JSONNode aNode)
        {
            if (ReferenceEquals(m_Made, null))
            {
                m_Made = aNode;
                m_Parent.Add(m_Key, m_Made);
            }
            return m_Made;
        }

        public override JSONNode this[string aKey]
        {
            get { return !ReferenceEquals(m_Made, null) ? m_Made[aKey] : new JSONLazyCreator(this, aKey); }
            set { Make(new JSONClass())[aKey] = value; }
        }

        public override JSONNode this[int aIndex]
        {
            get { return !ReferenceEquals(m_Made, null) ? m_Made[aIndex] : new JSONLazyCreator(this, null); }
            set { Make(new JSONArray())[aIndex] = value; }
        }

        public override string Value
        {
            get { return ""; }
            set { Make(new JSONData(value)).Value = value; }
        }

        internal override bool IsNullNode { get { return true; } }

        public override void Add(string aKey, JSONNode aItem)
        {
            if (aKey == null)
            {
                Make(new JSONArray()).Add(null, aItem);
            }
            else
            {
                Make(new JSONClass()).Add(aKey, aItem);
            }
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }

    // Strict JSON reader. Empty input gives null; malformed input throws an ArgumentException
    // (the kind DbBase.objectFromString catches when a field's text is not JSON).
    internal class JSONParser
    {
        private readonly string m_Text;
        private int m_Pos;

        public JSONParser(string aText)
        {
            m_Text = aText;
        }

        public JSONNode ParseDocument()
        {
            if (m_Text == null)
            {
                return null;
            }
            SkipSpace();
            if (m_Pos == m_Text.Length)
            {
                return null;
            }
            JSONNode node = ParseValue();
            SkipSpace();
            if (m_Pos < m_Text.Length)
            {
                throw Error("unexpected text after the value");
            }
            return node;
        }

        private JSONNode ParseValue()
        {
            SkipSpace();
            if (m_Pos >= m_Text.Length)
            {
                throw Error("unexpected end of text");
            }
            char c = m_Text[m_Pos];
            if (c == '{')
            {
                return ParseObject();
            }
            if (c == '[')
            {
                return ParseArray();
            }
            if (c == '"')
            {
                return new JSONData(ParseString());
            }
            if (c == '-' || (c >= '0' && c <= '9'))
            {
                return ParseNumber();
            }
            foreach (string word in new string[] { "true", "false", "null" })
            {
                if (string.CompareOrdinal(m_Text, m_Pos, word, 0, word.Length) == 0)
                {
                    m_Pos += word.Length;
                    return JSONData.Literal(word);
                }
            }
            throw Error("unexpected character '" + c + "'");
        }

        private JSONClass ParseObject()
        {
            JSONClass obj = new JSONClass();
            m_Pos++;
            SkipSpace();
            if (Peek() == '}')
            {
                m_Pos++;
                return obj;
            }
            while (true)
            {
                SkipSpace();
                if (Peek() != '"')
                {
                    throw Error("expected a quoted key");
                }
                string key = ParseString();
                SkipSpace();
                Expect(':');
                obj.m_Dict[key] = ParseValue();
                SkipSpace();
                if (Peek() == '}')
                {
                    m_Pos++;
                    return obj;
                }
                Expect(',');
            }
        }

        private JSONArray ParseArray()
        {
            JSONArray arr = new JSONArray();
            m_Pos++;
            SkipSpace();
            if (Peek() == ']')
            {
                m_Pos++;
                return arr;
            }
            while (true)
            {
                arr.Add(null, ParseValue());
                SkipSpace();
                if (Peek() == ']')
                {
                    m_Pos++;
                    return arr;
                }
                Expect(',');
            }
        }

        private string ParseString()
        {
            StringBuilder sb = new StringBuilder();
            m_Pos++;
            while (true)
            {
                if (m_Pos >= m_Text.Length)
                {
                    throw Error("unterminated string");
                }
                char c = m_Text[m_Pos++];
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c < ' ')
                {
                    throw Error("control character in string");
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                char e = m_Pos < m_Text.Length ? m_Text[m_Pos++] : '\0';
                switch (e)
                {
                    case '"': sb.Append('"'); break;
                    case '\\': sb.Append('\\'); break;
                    case '/': sb.Append('/'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        int code;
                        if (m_Pos + 4 > m_Text.Length || !int.TryParse(m_Text.Substring(m_Pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                        {
                            throw Error("bad \\u escape");
                        }
                        sb.Append((char)code);
                        m_Pos += 4;
                        break;
                    default:
                        throw Error("bad escape");
                }
            }
        }

        private JSONData ParseNumber()
        {
            int start = m_Pos;
            if (Peek() == '-')
            {
                m_Pos++;
            }
            if (Peek() == '0')
            {
                m_Pos++;
            }
            else
            {
                Digits();
            }
            if (Peek() == '.')
            {
                m_Pos++;
                Digits();
            }
            if (Peek() == 'e' || Peek() == 'E')
            {
                m_Pos++;
                if (Peek() == '+' || Peek() == '-')
                {
                    m_Pos++;
                }
                Digits();
            }
            return JSONData.Literal(m_Text.Substring(start, m_Pos - start));
        }

        private void Digits()
        {
            if (!char.IsAsciiDigit(Peek()))
            {
                throw Error("expected a digit");
            }
            while (char.IsAsciiDigit(Peek()))
            {
                m_Pos++;
            }
        }

        private char Peek()
        {
            return m_Pos < m_Text.Length ? m_Text[m_Pos] : '\0';
        }

        private void Expect(char c)
        {
            if (Peek() != c)
            {
                throw Error("expected '" + c + "'");
            }
            m_Pos++;
        }

        private void SkipSpace()
        {
            while (m_Pos < m_Text.Length && (m_Text[m_Pos] == ' ' || m_Text[m_Pos] == '\t' || m_Text[m_Pos] == '\n' || m_Text[m_Pos] == '\r'))
            {
                m_Pos++;
            }
        }

        private ArgumentException Error(string aMessage)
        {
            return new ArgumentException("JSON parse error at position " + m_Pos + ": " + aMessage);
        }
    }
}

// Stand-in for SimpleJSON: a small JSON parser giving JSONNode trees (key indexer, Keys, Value, AsFloat).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly Dictionary<string, JSONNode> children;
        readonly List<string> order;
        /// <summary>
        /// There is no int indexer or count here, so array items cannot be read; real SimpleJSON
        /// provides both.
        /// </summary>
        readonly List<JSONNode> items;
        readonly string value;

        JSONNode(string value, bool isObject, bool isArray)
        {
            this.value = value;
            if (isObject) { children = new Dictionary<string, JSONNode>(); order = new List<string>(); }
            if (isArray) items = new List<JSONNode>();
        }

        public JSONNode this[string key] => children != null && children.TryGetValue(key, out var n) ? n : new JSONNode(null, false, false);
        public IEnumerable<string> Keys => (IEnumerable<string>)order ?? Array.Empty<string>();
        public string Value => value ?? "";
        public float AsFloat => float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f;
        /// <summary>
        /// Returns the plain value, while real SimpleJSON's ToString returns JSON text, so a string
        /// node there comes back in quotes.
        /// </summary>
        public override string ToString() => Value;

        internal static JSONNode Parse(string s, ref int i)
        {
            Skip(s, ref i);
            if (i >= s.Length) throw new FormatException("JSON: unexpected end");
            char c = s[i];
            if (c == '{')
            {
                var n = new JSONNode(null, true, false);
                i++; Skip(s, ref i);
                if (s[i] == '}') { i++; return n; }
                while (true)
                {
                    Skip(s, ref i);
                    string key = ReadString(s, ref i);
                    Skip(s, ref i); Expect(s, ref i, ':');
                    if (!n.children.ContainsKey(key)) n.order.Add(key);
                    n.children[key] = Parse(s, ref i);
                    Skip(s, ref i);
                    if (s[i] == ',') { i++; continue; }
                    Expect(s, ref i, '}'); return n;
                }
            }
            if (c == '[')
            {
                var n = new JSONNode(null, false, true);
                i++; Skip(s, ref i);
                if (s[i] == ']') { i++; return n; }
                while (true)
                {
                    n.items.Add(Parse(s, ref i));
                    Skip(s, ref i);
                    if (s[i] == ',') { i++; continue; }
                    Expect(s, ref i, ']'); return n;
                }
            }
            if (c == '"') return new JSONNode(ReadString(s, ref i), false, false);
            int st = i;
            while (i < s.Length && ",}] \t\r\n".IndexOf(s[i]) < 0) i++;
            string tok = s.Substring(st, i - st);
            // A null token gets a Value of "" here; real SimpleJSON's null node returns "null".
            return new JSONNode(tok == "null" ? null : tok, false, false);
        }

        static void Skip(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }
        static void Expect(string s, ref int i, char c) { if (i >= s.Length || s[i] != c) throw new FormatException($"JSON: expected '{c}' at {i}"); i++; }

        static string ReadString(string s, ref int i)
        {
            Expect(s, ref i, '"');
            var sb = new StringBuilder();
            while (s[i] != '"')
            {
                char c = s[i++];
                if (c != '\\') { sb.Append(c); continue; }
                c = s[i++];
                switch (c)
                {
                    case 'n': sb.Append('\n'); break;
                    case 't': sb.Append('\t'); break;
                    case 'r': sb.Append('\r'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u': sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber)); i += 4; break;
                    default: sb.Append(c); break;
                }
            }
            i++;
            return sb.ToString();
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON) { int i = 0; return JSONNode.Parse(aJSON, ref i); }
    }
}

// Stand-in for Unity IAP's MiniJson (UnityEngine.Purchasing): JSON text to Dictionary<string,object>, List<object>, string, long, double, bool and null, and back. Not the real package.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine.Purchasing
{
    public static class MiniJson
    {
        // Text that isn't valid JSON gives null.
        public static object JsonDecode(string json)
        {
            if (json == null) return null;
            try
            {
                int i = 0;
                object v = Parse(json, ref i);
                SkipWhite(json, ref i);
                return i == json.Length ? v : null;
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is IndexOutOfRangeException || e is ArgumentOutOfRangeException) { return null; }
        }

        public static string JsonEncode(object json)
        {
            var sb = new StringBuilder();
            Write(json, sb);
            return sb.ToString();
        }

        static void SkipWhite(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

        static object Parse(string s, ref int i)
        {
            SkipWhite(s, ref i);
            char c = s[i];
            if (c == '{')
            {
                var d = new Dictionary<string, object>();
                i++;
                SkipWhite(s, ref i);
                if (s[i] == '}') { i++; return d; }
                while (true)
                {
                    SkipWhite(s, ref i);
                    if (s[i] != '"') throw new FormatException();
                    string key = ParseString(s, ref i);
                    SkipWhite(s, ref i);
                    if (s[i++] != ':') throw new FormatException();
                    d[key] = Parse(s, ref i);
                    SkipWhite(s, ref i);
                    if (s[i] == ',') { i++; continue; }
                    if (s[i++] == '}') return d;
                    throw new FormatException();
                }
            }
            if (c == '[')
            {
                var l = new List<object>();
                i++;
                SkipWhite(s, ref i);
                if (s[i] == ']') { i++; return l; }
                while (true)
                {
                    l.Add(Parse(s, ref i));
                    SkipWhite(s, ref i);
                    if (s[i] == ',') { i++; continue; }
                    if (s[i++] == ']') return l;
                    throw new FormatException();
                }
            }
            if (c == '"') return ParseString(s, ref i);
            if (Word(s, ref i, "true")) return true;
            if (Word(s, ref i, "false")) return false;
            if (Word(s, ref i, "null")) return null;
            int start = i;
            while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
            string n = s.Substring(start, i - start);
            if (n.IndexOfAny(new[] { '.', 'e', 'E' }) < 0) return long.Parse(n, NumberStyles.Integer, CultureInfo.InvariantCulture);
            return double.Parse(n, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        static bool Word(string s, ref int i, string w)
        {
            if (string.CompareOrdinal(s, i, w, 0, w.Length) != 0) return false;
            i += w.Length;
            return true;
        }

        static string ParseString(string s, ref int i)
        {
            var sb = new StringBuilder();
            i++;
            while (true)
            {
                char c = s[i++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                c = s[i++];
                switch (c)
                {
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u': sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber)); i += 4; break;
                    default: sb.Append(c); break;
                }
            }
        }

        static void Write(object v, StringBuilder sb)
        {
            switch (v)
            {
                case null: sb.Append("null"); break;
                case string s: WriteString(s, sb); break;
                case bool b: sb.Append(b ? "true" : "false"); break;
                case char ch: WriteString(ch.ToString(), sb); break;
                case IDictionary d:
                    sb.Append('{');
                    bool first = true;
                    foreach (DictionaryEntry e in d)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        WriteString(e.Key.ToString(), sb);
                        sb.Append(':');
                        Write(e.Value, sb);
                    }
                    sb.Append('}');
                    break;
                case IList l:
                    sb.Append('[');
                    for (int k = 0; k < l.Count; k++) { if (k > 0) sb.Append(','); Write(l[k], sb); }
                    sb.Append(']');
                    break;
                case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
                case double d2: sb.Append(d2.ToString("R", CultureInfo.InvariantCulture)); break;
                case decimal m: sb.Append(m.ToString(CultureInfo.InvariantCulture)); break;
                case sbyte or byte or short or ushort or int or uint or long or ulong:
                    sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); break;
                default: WriteString(v.ToString(), sb); break;
            }
        }

        static void WriteString(string s, StringBuilder sb)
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
                        if (c < ' ' || c > 126) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}

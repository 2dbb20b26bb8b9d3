// Replacement for SimpleJSON (JSON.Parse, JSONNode/JSONClass/JSONArray/JSONData): a small real JSON parser and
// writer. A missing key or index reads as a node that equals null and has Value "" (as SimpleJSON's lazy node).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public abstract class JSONNode
	{
		public virtual JSONNode this[int aIndex] { get { return null; } }
		/// <summary>
		/// The indexers here only read. In SimpleJSON they can also assign, and assigning through a
		/// missing key's node adds it to the parent.
		/// </summary>
		public virtual JSONNode this[string aKey] { get { return null; } }
		public virtual string Value { get { return string.Empty; } }
		public virtual int Count { get { return 0; } }
		public virtual void Add(string aKey, JSONNode aItem) { }
		public void Add(JSONNode aItem) { Add(null, aItem); }
		public virtual List<string> Keys() { return new List<string>(); }

		public override string ToString() { StringBuilder sb = new StringBuilder(); Write(sb); return sb.ToString(); }
		internal abstract void Write(StringBuilder sb);

		public static implicit operator JSONNode(string s) { return new JSONData(s); }
		public static implicit operator string(JSONNode d) { return (d == null) ? null : d.Value; }
		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null && a is JSONLazyCreator) return true;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return ReferenceEquals(this, obj); }
		public override int GetHashCode() { return base.GetHashCode(); }

		internal static void Quote(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}

	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> m_List = new List<JSONNode>();
		public override JSONNode this[int aIndex] { get { return (aIndex < 0 || aIndex >= m_List.Count) ? new JSONLazyCreator() : m_List[aIndex]; } }
		public override JSONNode this[string aKey] { get { return new JSONLazyCreator(); } }
		public override int Count { get { return m_List.Count; } }
		public override void Add(string aKey, JSONNode aItem) { m_List.Add(aItem); }
		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < m_List.Count; i++) { if (i > 0) sb.Append(','); m_List[i].Write(sb); }
			sb.Append(']');
		}
	}

	public class JSONClass : JSONNode
	{
		readonly List<KeyValuePair<string, JSONNode>> m_List = new List<KeyValuePair<string, JSONNode>>();
		int Find(string aKey) { return m_List.FindIndex(kv => kv.Key == aKey); }
		public override JSONNode this[string aKey] { get { int i = Find(aKey); return i < 0 ? new JSONLazyCreator() : m_List[i].Value; } }
		public override JSONNode this[int aIndex] { get { return (aIndex < 0 || aIndex >= m_List.Count) ? new JSONLazyCreator() : m_List[aIndex].Value; } }
		public override int Count { get { return m_List.Count; } }
		public override void Add(string aKey, JSONNode aItem)
		{
			if (aKey == null) aKey = Guid.NewGuid().ToString();
			int i = Find(aKey);
			if (i < 0) m_List.Add(new KeyValuePair<string, JSONNode>(aKey, aItem));
			else m_List[i] = new KeyValuePair<string, JSONNode>(aKey, aItem);
		}
		public override List<string> Keys() { return m_List.ConvertAll(kv => kv.Key); }
		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < m_List.Count; i++)
			{
				if (i > 0) sb.Append(',');
				Quote(sb, m_List[i].Key);
				sb.Append(':');
				m_List[i].Value.Write(sb);
			}
			sb.Append('}');
		}
	}

	public class JSONData : JSONNode
	{
		readonly string m_Data;
		readonly bool m_bQuoted;	// a string; numbers, true, false and null are written bare
		public JSONData(string aData) { m_Data = aData; m_bQuoted = true; }
		internal JSONData(string aData, bool bQuoted) { m_Data = aData; m_bQuoted = bQuoted; }
		public override string Value { get { return m_Data; } }
		/// <summary>
		/// Numbers, true, false and null are written unquoted here, while SimpleJSON's JSONData
		/// quotes every value it writes.
		/// </summary>
		internal override void Write(StringBuilder sb) { if (m_bQuoted) Quote(sb, m_Data); else sb.Append(m_Data); }
	}

	internal class JSONLazyCreator : JSONNode
	{
		public override JSONNode this[int aIndex] { get { return new JSONLazyCreator(); } }
		public override JSONNode this[string aKey] { get { return new JSONLazyCreator(); } }
		internal override void Write(StringBuilder sb) { }
	}

	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			// A null string gives null here, while SimpleJSON's own Parse fails on null input.
			if (aJSON == null) return null;
			int pos = 0;
			SkipWs(aJSON, ref pos);
			if (pos >= aJSON.Length) return null;
			JSONNode node = ParseValue(aJSON, ref pos);
			SkipWs(aJSON, ref pos);
			if (pos < aJSON.Length) throw new FormatException("JSON: unexpected '" + aJSON[pos] + "' at " + pos);
			return node;
		}

		static void SkipWs(string s, ref int pos) { while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++; }

		static void Expect(string s, ref int pos, char c)
		{
			SkipWs(s, ref pos);
			if (pos >= s.Length || s[pos] != c) throw new FormatException("JSON: '" + c + "' expected at " + pos);
			pos++;
		}

		static JSONNode ParseValue(string s, ref int pos)
		{
			SkipWs(s, ref pos);
			if (pos >= s.Length) throw new FormatException("JSON: value expected at end");
			char c = s[pos];
			if (c == '{')
			{
				JSONClass obj = new JSONClass();
				pos++;
				SkipWs(s, ref pos);
				if (pos < s.Length && s[pos] == '}') { pos++; return obj; }
				while (true)
				{
					SkipWs(s, ref pos);
					if (pos >= s.Length || s[pos] != '"') throw new FormatException("JSON: key expected at " + pos);
					string key = ParseString(s, ref pos);
					Expect(s, ref pos, ':');
					obj.Add(key, ParseValue(s, ref pos));
					SkipWs(s, ref pos);
					if (pos < s.Length && s[pos] == ',') { pos++; continue; }
					Expect(s, ref pos, '}');
					return obj;
				}
			}
			if (c == '[')
			{
				JSONArray arr = new JSONArray();
				pos++;
				SkipWs(s, ref pos);
				if (pos < s.Length && s[pos] == ']') { pos++; return arr; }
				while (true)
				{
					arr.Add(ParseValue(s, ref pos));
					SkipWs(s, ref pos);
					if (pos < s.Length && s[pos] == ',') { pos++; continue; }
					Expect(s, ref pos, ']');
					return arr;
				}
			}
			if (c == '"') return new JSONData(ParseString(s, ref pos));
			int start = pos;
			while (pos < s.Length && ",:]} \t\r\n".IndexOf(s[pos]) < 0) pos++;
			string token = s.Substring(start, pos - start);
			double d;
			if (token == "true" || token == "false" || token == "null" ||
				double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				return new JSONData(token, false);
			// An unknown bare token throws here, while SimpleJSON keeps any unquoted token as a
			// string value.
			throw new FormatException("JSON: bad token '" + token + "' at " + start);
		}

		static string ParseString(string s, ref int pos)
		{
			StringBuilder sb = new StringBuilder();
			pos++;
			while (pos < s.Length)
			{
				char c = s[pos++];
				if (c == '"') return sb.ToString();
				if (c != '\\') { sb.Append(c); continue; }
				if (pos >= s.Length) break;
				char e = s[pos++];
				switch (e)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber));
						pos += 4;
						break;
					default: sb.Append(e); break;
				}
			}
			throw new FormatException("JSON: unterminated string");
		}
	}
}

/*
 * Parses JSON by recursive descent, passing one character index by ref through every helper so
 * each helper consumes its piece and leaves the index just past it. Malformed input at any depth
 * throws the private BadJson, and JsonDecode turns that into null. Encoding walks a value
 * recursively into one StringBuilder and picks each output form from the value's runtime type.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

// JSON text to and from Hashtable (objects), ArrayList (arrays), double, string, bool and null.
public static class JSON
{
	/// <summary>
	/// Used only to unwind nested parsing at once; JsonDecode catches it, so callers never see it.
	/// </summary>
	class BadJson : Exception { }

	// Returns null for text that is not one JSON value.
	public static object JsonDecode(string json)
	{
		int i = 0;
		try
		{
			object v = ParseValue(json, ref i);
			// Trailing whitespace is allowed, but anything else after the value gives null: "1 2"
			// parses 1, stops at index 2, and 2 is not the length 3.
			SkipSpace(json, ref i);
			// The valid text null also returns null here, the same result as bad input.
			return i == json.Length ? v : null;
		}
		catch (BadJson)
		{
			return null;
		}
	}

	public static string JsonEncode(object value)
	{
		StringBuilder sb = new StringBuilder();
		Encode(value, sb);
		return sb.ToString();
	}

	static void SkipSpace(string s, ref int i)
	{
		while (i < s.Length && (s[i] == ' ' || s[i] == '\t' || s[i] == '\n' || s[i] == '\r')) i++;
	}

	static void Expect(string s, ref int i, char c)
	{
		SkipSpace(s, ref i);
		// Skips whitespace first, so ": " and " :" are both accepted.
		if (i >= s.Length || s[i] != c) throw new BadJson();
		i++;
	}

	static object ParseValue(string s, ref int i)
	{
		SkipSpace(s, ref i);
		if (i >= s.Length) throw new BadJson();
		char c = s[i];
		if (c == '{')
		{
			Hashtable h = new Hashtable();
			i++;
			SkipSpace(s, ref i);
			// The empty object is handled before the loop because the loop needs a key first.
			if (i < s.Length && s[i] == '}') { i++; return h; }
			while (true)
			{
				SkipSpace(s, ref i);
				// Keys must be quoted strings; a bare key or a trailing comma such as {"a":1,}
				// fails here.
				if (i >= s.Length || s[i] != '"') throw new BadJson();
				string key = ParseString(s, ref i);
				Expect(s, ref i, ':');
				// A duplicate key overwrites the earlier value, so {"a":1,"a":2} keeps 2.
				h[key] = ParseValue(s, ref i);
				SkipSpace(s, ref i);
				if (i < s.Length && s[i] == ',') { i++; continue; }
				Expect(s, ref i, '}');
				return h;
			}
		}
		if (c == '[')
		{
			ArrayList a = new ArrayList();
			i++;
			SkipSpace(s, ref i);
			// A trailing comma such as [1,] fails: the next ParseValue finds ']', which matches no
			// literal, and the empty number text fails TryParse.
			if (i < s.Length && s[i] == ']') { i++; return a; }
			while (true)
			{
				a.Add(ParseValue(s, ref i));
				SkipSpace(s, ref i);
				if (i < s.Length && s[i] == ',') { i++; continue; }
				Expect(s, ref i, ']');
				return a;
			}
		}
		if (c == '"') return ParseString(s, ref i);
		if (Word(s, ref i, "true")) return true;
		if (Word(s, ref i, "false")) return false;
		if (Word(s, ref i, "null")) return null;
		int start = i;
		while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
		double d;
		if (!double.TryParse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) throw new BadJson();
		return d;
	}

	static bool Word(string s, ref int i, string w)
	{
		// An ordinal prefix match, so "trueX" matches true here and the X is rejected later by the
		// caller's separator or end check.
		if (string.CompareOrdinal(s, i, w, 0, w.Length) != 0) return false;
		i += w.Length;
		return true;
	}

	// s[i] is the opening quote.
	static string ParseString(string s, ref int i)
	{
		StringBuilder sb = new StringBuilder();
		i++;
		while (i < s.Length)
		{
			char c = s[i++];
			if (c == '"') return sb.ToString();
			if (c != '\\') { sb.Append(c); continue; }
			// A backslash as the last character leaves the loop and fails as unterminated.
			if (i >= s.Length) break;
			c = s[i++];
			switch (c)
			{
				case '"': case '\\': case '/': sb.Append(c); break;
				case 'b': sb.Append('\b'); break;
				case 'f': sb.Append('\f'); break;
				case 'n': sb.Append('\n'); break;
				case 'r': sb.Append('\r'); break;
				case 't': sb.Append('\t'); break;
				case 'u':
					int code;
					if (i + 4 > s.Length || !int.TryParse(s.Substring(i, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code)) throw new BadJson();
					sb.Append((char)code);
					i += 4;
					break;
				default: throw new BadJson();
			}
		}
		// Reached when the closing quote never comes.
		throw new BadJson();
	}

	static void Encode(object v, StringBuilder sb)
	{
		// Type tests run in order: null, string, bool, dictionary, list, then everything else,
		// including numbers. Numbers are written with the invariant culture, so 1.5 becomes 1.5
		// even where the decimal mark is a comma.
		if (v == null) sb.Append("null");
		else if (v is string) EncodeString((string)v, sb);
		else if (v is bool) sb.Append((bool)v ? "true" : "false");
		else if (v is IDictionary)
		{
			sb.Append('{');
			bool first = true;
			foreach (DictionaryEntry e in (IDictionary)v)
			{
				if (!first) sb.Append(',');
				first = false;
				// Keys of any type are written as strings through ToString, so a key of 3 is
				// written as "3".
				EncodeString(e.Key.ToString(), sb);
				sb.Append(':');
				Encode(e.Value, sb);
			}
			sb.Append('}');
		}
		else if (v is IList)
		{
			sb.Append('[');
			bool first = true;
			foreach (object o in (IList)v)
			{
				if (!first) sb.Append(',');
				first = false;
				Encode(o, sb);
			}
			sb.Append(']');
		}
		else sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture));
	}

	static void EncodeString(string s, StringBuilder sb)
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
					if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
					else sb.Append(c);
					break;
			}
		}
		sb.Append('"');
	}
}

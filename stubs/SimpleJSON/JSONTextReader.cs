// Stand-in for the SimpleJSON library (the JSON text reader behind JSONNode.Parse): objects become
// JSONClass, arrays JSONArray, strings string values; numbers and true/false keep their literal text.
// A null member of an object is left out (it reads back as a missing key); null in an array is "".
using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	internal class JSONTextReader
	{
		private string m_Text;
		private int m_Pos;

		public JSONTextReader(string aText)
		{
			m_Text = aText ?? "";
		}

		public JSONNode ReadDocument()
		{
			SkipWhite();
			if (m_Pos >= m_Text.Length)
				return null;
			JSONNode node = ReadValue();
			SkipWhite();
			if (m_Pos < m_Text.Length)
				throw Error("unexpected text after the value");
			return node;
		}

		private Exception Error(string what)
		{
			return new FormatException("JSON Parse: " + what + " at position " + m_Pos);
		}

		private void SkipWhite()
		{
			while (m_Pos < m_Text.Length && char.IsWhiteSpace(m_Text[m_Pos]))
				m_Pos++;
		}

		private char Peek()
		{
			if (m_Pos >= m_Text.Length)
				throw Error("unexpected end of text");
			return m_Text[m_Pos];
		}

		private void Expect(char c)
		{
			SkipWhite();
			if (Peek() != c)
				throw Error("expected '" + c + "'");
			m_Pos++;
		}

		// Returns null for a null literal.
		private JSONNode ReadValue()
		{
			SkipWhite();
			char c = Peek();
			if (c == '{')
				return ReadObject();
			if (c == '[')
				return ReadArray();
			if (c == '"')
				return new JSONData(ReadString());
			return ReadLiteral();
		}

		private JSONClass ReadObject()
		{
			JSONClass obj = new JSONClass();
			Expect('{');
			ReadItems('}', delegate
			{
				SkipWhite();
				if (Peek() != '"')
					throw Error("expected a key string");
				string key = ReadString();
				Expect(':');
				JSONNode val = ReadValue();
				if ((object)val != null)
					obj.Add(key, val);
			});
			return obj;
		}

		private JSONArray ReadArray()
		{
			JSONArray arr = new JSONArray();
			Expect('[');
			ReadItems(']', delegate { arr.Add(ReadValue()); });
			return arr;
		}

		// The comma-separated items of an object or array, up to and past its closing bracket.
		private void ReadItems(char close, System.Action readItem)
		{
			SkipWhite();
			if (Peek() == close)
			{
				m_Pos++;
				return;
			}
			while (true)
			{
				readItem();
				SkipWhite();
				char c = Peek();
				m_Pos++;
				if (c == close)
					return;
				if (c != ',')
					throw Error("expected ',' or '" + close + "'");
			}
		}

		private string ReadString()
		{
			StringBuilder sb = new StringBuilder();
			m_Pos++; // opening quote
			while (true)
			{
				char c = Peek();
				m_Pos++;
				if (c == '"')
					return sb.ToString();
				if (c != '\\')
				{
					sb.Append(c);
					continue;
				}
				char e = Peek();
				m_Pos++;
				int k = JSONNode.EscapeLetters.IndexOf(e);
				if (k >= 0)
					sb.Append(JSONNode.Escaped[k]);
				else if (e == '/')
					sb.Append('/');
				else if (e == 'u')
				{
					if (m_Pos + 4 > m_Text.Length)
						throw Error("bad \\u escape");
					sb.Append((char)int.Parse(m_Text.Substring(m_Pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
					m_Pos += 4;
				}
				else
					throw Error("bad escape '\\" + e + "'");
			}
		}

		private JSONNode ReadLiteral()
		{
			int start = m_Pos;
			while (m_Pos < m_Text.Length && "{}[],:\"".IndexOf(m_Text[m_Pos]) < 0 && !char.IsWhiteSpace(m_Text[m_Pos]))
				m_Pos++;
			string token = m_Text.Substring(start, m_Pos - start);
			if (token == "null")
				return null;
			if (token == "true" || token == "false")
				return JSONData.Literal(token);
			double d;
			if (token.Length > 0 && double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				return JSONData.Literal(token);
			m_Pos = start;
			throw Error("unexpected token '" + token + "'");
		}
	}
}

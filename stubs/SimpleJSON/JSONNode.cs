// Stand-in for the SimpleJSON library (JSONNode, the abstract base of the JSON tree): indexers, the As*
// accessors, implicit string conversions, null/string comparison, JSON text output, and the binary
// SaveToStream/LoadFromStream form tagged by JSONBinaryTag (src/SimpleJSON/JSONBinaryTag.cs).
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace SimpleJSON
{
	public abstract class JSONNode
	{
		// ---- tree access (a plain node has no children)
		public virtual JSONNode this[int aIndex] { get { return null; } set { } }
		public virtual JSONNode this[string aKey] { get { return null; } set { } }
		public virtual int Count { get { return 0; } }

		public virtual void Add(string aKey, JSONNode aItem) { }
		public virtual void Add(JSONNode aItem) { Add("", aItem); }

		public virtual string Value { get { return ""; } set { } }

		// ---- typed access: the text held by the node, read or written as a number or flag
		public virtual int AsInt
		{
			get
			{
				int v;
				if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
					return v;
				// A number with a fraction (a float written with AsFloat) reads truncated.
				double d;
				if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
					return (int)d;
				return 0;
			}
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public virtual float AsFloat
		{
			get
			{
				float v;
				return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f;
			}
			set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
		}

		public virtual bool AsBool
		{
			get
			{
				bool v;
				if (bool.TryParse(Value, out v)) return v;
				return !string.IsNullOrEmpty(Value);
			}
			set { Value = value ? "true" : "false"; }
		}

		public virtual JSONArray AsArray { get { return this as JSONArray; } }
		public virtual JSONClass AsObject { get { return this as JSONClass; } }

		// ---- conversions and comparison
		public static implicit operator JSONNode(string s)
		{
			return s == null ? null : new JSONData(s);
		}

		public static implicit operator string(JSONNode d)
		{
			return (d == null) ? null : d.Value;
		}

		// A missing-key node (JSONLazyCreator) compares equal to null; a value compares equal to its text.
		public static bool operator ==(JSONNode a, object b)
		{
			if ((object)a == null)
				return b == null || b is JSONLazyCreator;
			if (b == null)
				return a is JSONLazyCreator;
			if (b is string)
				return a is JSONData && a.Value == (string)b;
			return ReferenceEquals(a, b);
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

		// ---- JSON text
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			WriteText(sb);
			return sb.ToString();
		}

		internal abstract void WriteText(StringBuilder sb);

		// The characters written as a backslash and a letter, and those letters (the reader reads them back).
		internal const string Escaped = "\"\\\n\r\t\b\f";
		internal const string EscapeLetters = "\"\\nrtbf";

		internal static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				int e = Escaped.IndexOf(c);
				if (e >= 0)
					sb.Append('\\').Append(EscapeLetters[e]);
				else if (c < ' ')
					sb.Append("\\u").Append(((int)c).ToString("x4"));
				else
					sb.Append(c);
			}
			sb.Append('"');
		}

		/// <summary>
		/// Reads JSON text. Strings become string values; numbers and true/false keep their literal
		/// text as values written back without quotes; a null member is left out.
		/// </summary>
		public static JSONNode Parse(string aJSON)
		{
			return new JSONTextReader(aJSON).ReadDocument();
		}

		// ---- binary form: a JSONBinaryTag byte, then the count and children or the value
		internal abstract void Serialize(BinaryWriter aWriter);

		internal static JSONNode Deserialize(BinaryReader aReader)
		{
			JSONBinaryTag type = (JSONBinaryTag)aReader.ReadByte();
			switch (type)
			{
				case JSONBinaryTag.Array:
				{
					int count = aReader.ReadInt32();
					JSONArray tmp = new JSONArray();
					for (int i = 0; i < count; i++)
						tmp.Add(Deserialize(aReader));
					return tmp;
				}
				case JSONBinaryTag.Class:
				{
					int count = aReader.ReadInt32();
					JSONClass tmp = new JSONClass();
					for (int i = 0; i < count; i++)
					{
						string key = aReader.ReadString();
						JSONNode val = Deserialize(aReader);
						tmp.Add(key, val);
					}
					return tmp;
				}
				case JSONBinaryTag.Value:
					return new JSONData(aReader.ReadString());
				case JSONBinaryTag.IntValue:
					return new JSONData(aReader.ReadInt32());
				case JSONBinaryTag.DoubleValue:
					return new JSONData(aReader.ReadDouble());
				case JSONBinaryTag.BoolValue:
					return new JSONData(aReader.ReadBoolean());
				case JSONBinaryTag.FloatValue:
					return new JSONData(aReader.ReadSingle());
				default:
					throw new InvalidDataException("Error deserializing JSON. Unknown tag: " + type);
			}
		}

		public void SaveToStream(Stream aData)
		{
			BinaryWriter w = new BinaryWriter(aData);
			Serialize(w);
			w.Flush();
		}

		/// <summary>
		/// Reads the binary form written by SaveToStream and closes the stream, as the library does.
		/// A stream holding JSON text instead (first byte not a JSONBinaryTag) is parsed as text, so a
		/// data file may be kept in either form. An empty stream gives null.
		/// </summary>
		public static JSONNode LoadFromStream(Stream aData)
		{
			byte[] bytes;
			using (aData)
			{
				MemoryStream copy = new MemoryStream();
				aData.CopyTo(copy);
				bytes = copy.ToArray();
			}
			if (bytes.Length == 0)
				return null;

			byte first = bytes[0];
			if (first >= (byte)JSONBinaryTag.Array && first <= (byte)JSONBinaryTag.FloatValue)
			{
				using (BinaryReader r = new BinaryReader(new MemoryStream(bytes)))
					return Deserialize(r);
			}
			return Parse(new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'));
		}
	}
}

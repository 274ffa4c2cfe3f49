// Stand-in for the SimpleJSON library (JSONData, a value node): holds its value as text, like the
// library. A value made from a number or flag (or read as one) is written to JSON text unquoted and
// to the binary form under its typed JSONBinaryTag; any other value is a quoted string / Value tag.
using System.Globalization;
using System.IO;
using System.Text;

namespace SimpleJSON
{
	public class JSONData : JSONNode
	{
		private string m_Data;
		// True when m_Data is a number or true/false literal rather than a string.
		private bool m_IsLiteral;

		public JSONData(string aData) { m_Data = aData ?? ""; }
		public JSONData(float aData) { AsFloat = aData; }
		public JSONData(double aData) { m_Data = aData.ToString("R", CultureInfo.InvariantCulture); m_IsLiteral = true; }
		public JSONData(bool aData) { AsBool = aData; }
		public JSONData(int aData) { AsInt = aData; }

		internal static JSONData Literal(string aText)
		{
			JSONData d = new JSONData(aText);
			d.m_IsLiteral = true;
			return d;
		}

		public override string Value
		{
			get { return m_Data; }
			set { m_Data = value ?? ""; m_IsLiteral = false; }
		}

		public override int AsInt
		{
			get { return base.AsInt; }
			set { base.AsInt = value; m_IsLiteral = true; }
		}

		public override float AsFloat
		{
			get { return base.AsFloat; }
			set { base.AsFloat = value; m_IsLiteral = true; }
		}

		public override bool AsBool
		{
			get { return base.AsBool; }
			set { base.AsBool = value; m_IsLiteral = true; }
		}

		internal override void WriteText(StringBuilder sb)
		{
			if (m_IsLiteral)
				sb.Append(m_Data);
			else
				WriteString(sb, m_Data);
		}

		internal override void Serialize(BinaryWriter aWriter)
		{
			if (m_IsLiteral)
			{
				int i;
				if (int.TryParse(m_Data, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)
					&& i.ToString(CultureInfo.InvariantCulture) == m_Data)
				{
					aWriter.Write((byte)JSONBinaryTag.IntValue);
					aWriter.Write(i);
					return;
				}
				if (m_Data == "true" || m_Data == "false")
				{
					aWriter.Write((byte)JSONBinaryTag.BoolValue);
					aWriter.Write(m_Data == "true");
					return;
				}
				float f;
				if (float.TryParse(m_Data, NumberStyles.Float, CultureInfo.InvariantCulture, out f)
					&& f.ToString("R", CultureInfo.InvariantCulture) == m_Data)
				{
					aWriter.Write((byte)JSONBinaryTag.FloatValue);
					aWriter.Write(f);
					return;
				}
				double d;
				if (double.TryParse(m_Data, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				{
					aWriter.Write((byte)JSONBinaryTag.DoubleValue);
					aWriter.Write(d);
					return;
				}
			}
			aWriter.Write((byte)JSONBinaryTag.Value);
			aWriter.Write(m_Data);
		}
	}
}

// Stand-in for the SimpleJSON library (JSONClass, a JSON object): keys kept in insertion order;
// reading a missing key gives a JSONLazyCreator that compares equal to null and adds the key only
// when something is assigned through it.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SimpleJSON
{
	public class JSONClass : JSONNode
	{
		private List<string> m_Keys = new List<string>();
		private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode n;
				if (aKey != null && m_Dict.TryGetValue(aKey, out n))
					return n;
				return new JSONLazyCreator(this, aKey);
			}
			set { Add(aKey, value); }
		}

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= m_Keys.Count)
					return null;
				return m_Dict[m_Keys[aIndex]];
			}
			set
			{
				if (aIndex < 0 || aIndex >= m_Keys.Count)
					return;
				Add(m_Keys[aIndex], value);
			}
		}

		public override int Count { get { return m_Keys.Count; } }

		// Assigning null removes the key, so it reads back as missing.
		public override void Add(string aKey, JSONNode aItem)
		{
			if (aKey == null)
				aKey = System.Guid.NewGuid().ToString();
			if ((object)aItem == null || aItem is JSONLazyCreator)
			{
				if (m_Dict.Remove(aKey))
					m_Keys.Remove(aKey);
				return;
			}
			if (!m_Dict.ContainsKey(aKey))
				m_Keys.Add(aKey);
			m_Dict[aKey] = aItem;
		}

		internal override void WriteText(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < m_Keys.Count; i++)
			{
				if (i > 0)
					sb.Append(", ");
				WriteString(sb, m_Keys[i]);
				sb.Append(':');
				m_Dict[m_Keys[i]].WriteText(sb);
			}
			sb.Append('}');
		}

		internal override void Serialize(BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONBinaryTag.Class);
			aWriter.Write(m_Keys.Count);
			foreach (string key in m_Keys)
			{
				aWriter.Write(key);
				m_Dict[key].Serialize(aWriter);
			}
		}
	}
}

// Stand-in for the SimpleJSON library (JSONArray, a JSON array): setting index -1 (or any index past
// the end) appends, and reading past the end gives a JSONLazyCreator that appends when assigned.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SimpleJSON
{
	public class JSONArray : JSONNode
	{
		private List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= m_List.Count)
					return new JSONLazyCreator(this);
				return m_List[aIndex];
			}
			set
			{
				if (aIndex < 0 || aIndex >= m_List.Count)
					Add(value);
				else
					m_List[aIndex] = ((object)value == null || value is JSONLazyCreator) ? new JSONData("") : value;
			}
		}

		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this); }
			set { Add(value); }
		}

		public override int Count { get { return m_List.Count; } }

		public override void Add(string aKey, JSONNode aItem)
		{
			m_List.Add(((object)aItem == null || aItem is JSONLazyCreator) ? new JSONData("") : aItem);
		}

		internal override void WriteText(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < m_List.Count; i++)
			{
				if (i > 0)
					sb.Append(", ");
				m_List[i].WriteText(sb);
			}
			sb.Append(']');
		}

		internal override void Serialize(BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONBinaryTag.Array);
			aWriter.Write(m_List.Count);
			for (int i = 0; i < m_List.Count; i++)
				m_List[i].Serialize(aWriter);
		}
	}
}

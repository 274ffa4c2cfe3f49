// Stand-in for the SimpleJSON library (JSONLazyCreator, the node returned for a missing key or an
// index past the end): it compares equal to null, reads as "" / 0 / false, and nothing is added to
// its parent by reading. Assigning through it (a value, As* setters, or a key/index set on it) adds
// the new node to the parent under the missing key (or appends it to an array); AsArray/AsObject
// add and return a new empty container, as the library does.
using System.IO;
using System.Text;

namespace SimpleJSON
{
	internal class JSONLazyCreator : JSONNode
	{
		private JSONNode m_Node;
		private string m_Key;
		// The node created through this one, so further writes reach it.
		private JSONNode m_Created;

		// Without a key, what is assigned through it is appended to aNode.
		public JSONLazyCreator(JSONNode aNode, string aKey = null)
		{
			m_Node = aNode;
			m_Key = aKey;
		}

		private T Set<T>(T aVal) where T : JSONNode
		{
			if (m_Created is T)
				return (T)m_Created;
			if (m_Key == null)
				m_Node.Add(aVal);
			else
				m_Node.Add(m_Key, aVal);
			m_Created = aVal;
			return aVal;
		}

		public override JSONNode this[int aIndex]
		{
			get
			{
				if ((object)m_Created != null) return m_Created[aIndex];
				return new JSONLazyCreator(this);
			}
			set { Set(new JSONArray())[aIndex] = value; }
		}

		public override JSONNode this[string aKey]
		{
			get
			{
				if ((object)m_Created != null) return m_Created[aKey];
				return new JSONLazyCreator(this, aKey);
			}
			set { Set(new JSONClass())[aKey] = value; }
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			Set(new JSONClass()).Add(aKey, aItem);
		}

		public override void Add(JSONNode aItem)
		{
			Set(new JSONArray()).Add(aItem);
		}

		public override int Count { get { return (object)m_Created != null ? m_Created.Count : 0; } }

		public override string Value
		{
			get { return (object)m_Created != null ? m_Created.Value : ""; }
			set { Set(new JSONData("")).Value = value; }
		}

		public override int AsInt
		{
			get { return (object)m_Created != null ? m_Created.AsInt : 0; }
			set { Set(new JSONData("")).AsInt = value; }
		}

		public override float AsFloat
		{
			get { return (object)m_Created != null ? m_Created.AsFloat : 0f; }
			set { Set(new JSONData("")).AsFloat = value; }
		}

		public override bool AsBool
		{
			get { return (object)m_Created != null ? m_Created.AsBool : false; }
			set { Set(new JSONData("")).AsBool = value; }
		}

		public override JSONArray AsArray
		{
			get { return Set(new JSONArray()); }
		}

		public override JSONClass AsObject
		{
			get { return Set(new JSONClass()); }
		}

		internal override void WriteText(StringBuilder sb)
		{
			if ((object)m_Created != null)
				m_Created.WriteText(sb);
		}

		internal override void Serialize(BinaryWriter aWriter)
		{
			if ((object)m_Created != null)
				m_Created.Serialize(aWriter);
			else
				new JSONData("").Serialize(aWriter);
		}
	}
}

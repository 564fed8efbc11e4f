// Stands in for the SimpleJSON library: the nodes that the game reads the server's answers through, parsed by Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
	public static class JSON
	{
		// null when the text is not JSON, as SimpleJSON's callers test.
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse(aJSON);
		}
	}

	public class JSONNode
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		public virtual JSONNode this[string aKey] { get { return new JSONLazyCreator(); } }
		public virtual JSONNode this[int aIndex] { get { return new JSONLazyCreator(); } }
		public virtual string Value { get { return ""; } }
		public virtual int Count { get { return 0; } }
		public virtual void Add(string aKey, JSONNode aItem) { }
		internal virtual bool IsNull { get { return false; } }

		public JSONClass AsObject { get { return this as JSONClass; } }

		public int AsInt { get { return (int)AsDouble; } }
		public float AsFloat { get { return (float)AsDouble; } }

		public double AsDouble
		{
			get
			{
				string s = Value.Trim();
				long l;
				if (long.TryParse(s, NumberStyles.Integer, Inv, out l))
					return l;
				double d;
				if (double.TryParse(s, NumberStyles.Float, Inv, out d))
					return d;
				bool b;
				return bool.TryParse(s, out b) && b ? 1 : 0;
			}
		}

		public static implicit operator string(JSONNode d) { return ReferenceEquals(d, null) ? null : d.Value; }

		public static bool operator ==(JSONNode a, object b)
		{
			if (ReferenceEquals(a, b))
				return true;
			if (ReferenceEquals(a, null))
				return b is JSONNode n ? n.IsNull : false;
			if (b == null)
				return a.IsNull;
			if (b is string s)
				return !a.IsNull && a.Value == s;
			return false;
		}

		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }

		internal static JSONNode Parse(string aJSON)
		{
			if (string.IsNullOrWhiteSpace(aJSON))
				return null;
			try
			{
				using (var reader = new JsonTextReader(new System.IO.StringReader(aJSON)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal })
					return FromToken(JToken.ReadFrom(reader));
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static JSONNode FromToken(JToken t)
		{
			switch (t.Type)
			{
			case JTokenType.Object:
				var c = new JSONClass();
				foreach (var p in (JObject)t)
					c.Add(p.Key, FromToken(p.Value));
				return c;
			case JTokenType.Array:
				var a = new JSONArray();
				foreach (var e in (JArray)t)
					a.Add(null, FromToken(e));
				return a;
			case JTokenType.Null:
			case JTokenType.Undefined:
				return new JSONLazyCreator();
			case JTokenType.Boolean:
				return new JSONData((bool)t ? "true" : "false");
			case JTokenType.String:
				return new JSONData((string)t);
			default:
				return new JSONData(Convert.ToString(((JValue)t).Value, Inv));
			}
		}
	}

	class JSONData : JSONNode
	{
		string m_Data;

		public JSONData(string aData) { m_Data = aData ?? ""; }

		public override string Value { get { return m_Data; } }
	}

	class JSONArray : JSONNode
	{
		List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get { return aIndex >= 0 && aIndex < m_List.Count ? m_List[aIndex] : new JSONLazyCreator(); }
		}

		public override int Count { get { return m_List.Count; } }
		public override void Add(string aKey, JSONNode aItem) { m_List.Add(aItem); }
	}

	public class JSONClass : JSONNode
	{
		public Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode n;
				return aKey != null && dict.TryGetValue(aKey, out n) ? n : new JSONLazyCreator();
			}
		}

		public override JSONNode this[int aIndex]
		{
			get { return aIndex >= 0 && aIndex < dict.Count ? dict.Values.ElementAt(aIndex) : new JSONLazyCreator(); }
		}

		public override int Count { get { return dict.Count; } }
		public override void Add(string aKey, JSONNode aItem) { dict[aKey] = aItem; }
	}

	// What a missing key, a position past the end or a JSON null gives: it reads as "" and 0, and equals null.
	class JSONLazyCreator : JSONNode
	{
		/// <summary>
		/// Add does nothing on this node in this stub, while SimpleJSON's lazy creator builds an
		/// object holding the item and sets it into its parent.
		/// </summary>
		internal override bool IsNull { get { return true; } }
	}
}

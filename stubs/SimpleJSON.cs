// Stands in for the SimpleJSON kit (JSON.Parse, JSONNode, JSONArray) that LevelVO.InitLevelData reads
// a level's properties with. Built on System.Text.Json; only what the game calls: the string and int
// indexers, the bare value through a string conversion, AsArray, Count, and ToString() giving the
// JSON text (a string node keeps its quotes). A missing key gives null, so it compares equal to null.
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string json)
		{
			return JSONNode.From(JsonDocument.Parse(json).RootElement);
		}
	}

	public class JSONNode
	{
		private string _value;
		private string _text;
		private Dictionary<string, JSONNode> _fields;

		public virtual JSONNode this[string key]
		{
			get
			{
				JSONNode node;
				if (_fields != null && _fields.TryGetValue(key, out node))
				{
					return node;
				}
				return null;
			}
		}

		public virtual JSONNode this[int index]
		{
			get { return null; }
		}

		public virtual int Count
		{
			get { return _fields == null ? 0 : _fields.Count; }
		}

		public JSONArray AsArray
		{
			get { return this as JSONArray; }
		}

		public override string ToString()
		{
			return _text;
		}

		public static implicit operator string(JSONNode node)
		{
			return ReferenceEquals(node, null) ? null : node._value;
		}

		internal static JSONNode From(JsonElement element)
		{
			JSONNode node;
			if (element.ValueKind == JsonValueKind.Array)
			{
				JSONArray array = new JSONArray();
				foreach (JsonElement item in element.EnumerateArray())
				{
					array.list.Add(From(item));
				}
				node = array;
			}
			else
			{
				node = new JSONNode();
				if (element.ValueKind == JsonValueKind.Object)
				{
					node._fields = new Dictionary<string, JSONNode>();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						node._fields[property.Name] = From(property.Value);
					}
				}
				else if (element.ValueKind == JsonValueKind.String)
				{
					node._value = element.GetString();
				}
				else if (element.ValueKind != JsonValueKind.Null)
				{
					node._value = element.GetRawText();
				}
			}
			node._text = element.GetRawText();
			return node;
		}
	}

	public class JSONArray : JSONNode
	{
		internal List<JSONNode> list = new List<JSONNode>();

		public override JSONNode this[int index]
		{
			get { return list[index]; }
		}

		public override int Count
		{
			get { return list.Count; }
		}
	}
}

// Stands in for the JSONObject kit (a small JSON reader the game used for its Resources data and
// level arrays). Built on System.Text.Json; only what the game calls: parse, type, list, str, n,
// the key indexer (null for a missing key) and ToString() giving the JSON text.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type;
	public List<JSONObject> list;
	public string str;
	public float n;

	private Dictionary<string, JSONObject> _fields;
	private string _text;

	public JSONObject(string json) : this(JsonDocument.Parse(json).RootElement)
	{
	}

	private JSONObject(JsonElement element)
	{
		_text = element.GetRawText();
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				type = Type.OBJECT;
				_fields = new Dictionary<string, JSONObject>();
				foreach (JsonProperty property in element.EnumerateObject())
				{
					_fields[property.Name] = new JSONObject(property.Value);
				}
				break;
			case JsonValueKind.Array:
				type = Type.ARRAY;
				list = new List<JSONObject>();
				foreach (JsonElement item in element.EnumerateArray())
				{
					list.Add(new JSONObject(item));
				}
				break;
			case JsonValueKind.String:
				type = Type.STRING;
				str = element.GetString();
				break;
			case JsonValueKind.Number:
				type = Type.NUMBER;
				n = float.Parse(_text, CultureInfo.InvariantCulture);
				break;
			case JsonValueKind.True:
			case JsonValueKind.False:
				type = Type.BOOL;
				break;
			default:
				type = Type.NULL;
				break;
		}
	}

	public JSONObject this[string key]
	{
		get
		{
			JSONObject value;
			if (_fields != null && _fields.TryGetValue(key, out value))
			{
				return value;
			}
			return null;
		}
	}

	public override string ToString()
	{
		return _text;
	}
}

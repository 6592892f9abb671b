// Stands in for the AMF3 remoting kit's containers (the objects and arrays a game-server answer
// arrives in). Plain containers: an object's key indexer gives null for a missing key.
using System.Collections.Generic;

namespace Amf
{
	public class Amf3Object
	{
		private Dictionary<string, object> _properties = new Dictionary<string, object>();

		public object this[string key]
		{
			get
			{
				object value;
				_properties.TryGetValue(key, out value);
				return value;
			}
			set { _properties[key] = value; }
		}
	}

	public class Amf3Array
	{
		public List<object> DenseArray = new List<object>();
	}
}

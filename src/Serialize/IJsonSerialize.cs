/*
 * Objects write their state into, and read it back from, a string-keyed dictionary.
 */
using System.Collections.Generic;

namespace Fenrivel.Serialize
{
	public interface IJsonSerialize
	{
		void Serialize(Dictionary<string, object> jsonDictionary);
		void Deserialize(Dictionary<string, object> jsonDictionary);
	}
}

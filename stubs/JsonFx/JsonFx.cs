// Stand-in for JsonFx.Json 1.x (JsonReader, JsonWriter, JsonConverter), handing on to Newtonsoft.Json
// with JsonFx's shapes: an object reads as Dictionary<string, object>, an array as an array of its
// items' common type (string[], int[]...; else object[]), enums are written by name.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
    public class JsonReader
    {
        /// <summary>Reads JSON text; a whole number gives an int (a long if larger), another number a double; empty text gives null.</summary>
        public static object Deserialize(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return null;
            using (var reader = new JsonTextReader(new StringReader(value)) { DateParseHandling = DateParseHandling.None })
                return ToObject(JToken.ReadFrom(reader));
        }

        static object ToObject(JToken token)
        {
            if (token is JObject)
            {
                var dict = new Dictionary<string, object>();
                foreach (var member in (JObject)token) dict[member.Key] = ToObject(member.Value);
                return dict;
            }
            if (token is JArray)
            {
                var items = new List<object>();
                Type common = null;
                foreach (var t in token)
                {
                    var item = ToObject(t);
                    var type = item == null ? typeof(object) : item.GetType();
                    common = common == null || common == type ? type : typeof(object);
                    items.Add(item);
                }
                var array = Array.CreateInstance(common ?? typeof(object), items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                return array;
            }
            var value = ((JValue)token).Value;
            if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue) return (int)(long)value;
            return value;
        }
    }

    public class JsonWriter
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { Converters = { new StringEnumConverter() } };

        /// <summary>Writes a value as one line of JSON: dictionaries, lists and arrays, public fields and properties, enums by name.</summary>
        public static string Serialize(object value) { return JsonConvert.SerializeObject(value, Settings); }
    }

    /// <summary>Converts one kind of value to and from the members of a JSON object.</summary>
    public abstract class JsonConverter
    {
        public abstract bool CanConvert(Type t);
        public abstract Dictionary<string, object> WriteJson(Type type, object value);
        public abstract object ReadJson(Type type, Dictionary<string, object> value);
    }
}

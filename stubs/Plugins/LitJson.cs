// Stand-in for LitJson (LitJSON 0.x, the JSON library the game ships as source; not served by the package registry here).
// Only what src/ uses: JsonMapper.ToObject(string) -> JsonData; JsonData.Count, [int], [string], explicit casts,
// GetInt/GetString (called directly and through IJsonWrapper), ToString(). Parsing is handed to Newtonsoft.Json.
// Value typing follows LitJson: whole numbers that fit an int are Int, else Long; other numbers Double; a cast or
// Get* of the wrong type throws (e.g. (string) on a number, (int) on "12"), as LitJson does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LitJson
{
    public enum JsonType { None, Object, Array, String, Int, Long, Double, Boolean }

    public interface IJsonWrapper
    {
        int GetInt();
        string GetString();
    }

    public class JsonException : Exception
    {
        public JsonException(string message) : base(message) { }
        public JsonException(string message, Exception inner) : base(message, inner) { }
    }

    public class JsonData : IJsonWrapper
    {
        private JsonType type;
        private object value;                       // string, int, long, double, bool
        private List<JsonData> list;
        private Dictionary<string, JsonData> dict;
        private List<string> keys;                  // object key order

        public JsonData() { }
        public JsonData(bool b) { type = JsonType.Boolean; value = b; }
        public JsonData(int i) { type = JsonType.Int; value = i; }
        public JsonData(long l) { type = JsonType.Long; value = l; }
        public JsonData(double d) { type = JsonType.Double; value = d; }
        public JsonData(string s) { type = JsonType.String; value = s; }

        public int Count
        {
            get
            {
                if (type == JsonType.Array) return list.Count;
                if (type == JsonType.Object) return dict.Count;
                throw new InvalidOperationException("Instance of JsonData is not a list or a dictionary");
            }
        }

        public JsonData this[int index]
        {
            get
            {
                if (type == JsonType.Array) return list[index];
                if (type == JsonType.Object) return dict[keys[index]];
                throw new InvalidOperationException("Instance of JsonData is not a list or a dictionary");
            }
        }

        // LitJson: a missing key throws KeyNotFoundException.
        public JsonData this[string key]
        {
            get
            {
                if (type != JsonType.Object) throw new InvalidOperationException("Instance of JsonData is not a dictionary");
                return dict[key];
            }
        }

        public int GetInt() { if (type != JsonType.Int) throw new InvalidOperationException("JsonData instance doesn't hold an int"); return (int)value; }
        public string GetString() { if (type != JsonType.String) throw new InvalidOperationException("JsonData instance doesn't hold a string"); return (string)value; }

        public static explicit operator int(JsonData data) { if (data.type != JsonType.Int) throw new InvalidCastException("Instance of JsonData doesn't hold an int"); return (int)data.value; }
        public static explicit operator string(JsonData data)
        {
            // A null JsonData, which FromToken gives for a JSON null, casts to a null string in
            // this stub; LitJson itself does no null check here and throws NullReferenceException
            // on a null instance.
            if (data == null) return null;
            if (data.type != JsonType.String) throw new InvalidCastException("Instance of JsonData doesn't hold a string");
            return (string)data.value;
        }

        public override string ToString()
        {
            switch (type)
            {
                case JsonType.Array: return "JsonData array";
                case JsonType.Object: return "JsonData object";
                case JsonType.None: return "Uninitialized JsonData";
                case JsonType.Boolean: return ((bool)value).ToString();
                case JsonType.Double: return ((double)value).ToString(CultureInfo.InvariantCulture);
                default: return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        internal static JsonData FromToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Null: return null;
                case JTokenType.Array:
                    {
                        var d = new JsonData { type = JsonType.Array, list = new List<JsonData>() };
                        foreach (var item in (JArray)token) d.list.Add(FromToken(item));
                        return d;
                    }
                case JTokenType.Object:
                    {
                        var d = new JsonData { type = JsonType.Object, dict = new Dictionary<string, JsonData>(), keys = new List<string>() };
                        foreach (var prop in ((JObject)token).Properties())
                        {
                            if (!d.dict.ContainsKey(prop.Name)) d.keys.Add(prop.Name);
                            d.dict[prop.Name] = FromToken(prop.Value);
                        }
                        return d;
                    }
                case JTokenType.Integer:
                    {
                        object v = ((JValue)token).Value;
                        if (v is long l) return (l >= int.MinValue && l <= int.MaxValue) ? new JsonData((int)l) : new JsonData(l);
                        return new JsonData(Convert.ToDouble(v, CultureInfo.InvariantCulture));   // BigInteger
                    }
                case JTokenType.Float: return new JsonData(Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture));
                case JTokenType.Boolean: return new JsonData((bool)((JValue)token).Value);
                case JTokenType.String: return new JsonData((string)((JValue)token).Value);
                default: return new JsonData(token.ToString());
            }
        }
    }

    public static class JsonMapper
    {
        public static JsonData ToObject(string json)
        {
            if (json == null) throw new ArgumentNullException("json");
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json))
                {
                    DateParseHandling = DateParseHandling.None,
                    FloatParseHandling = FloatParseHandling.Double,
                })
                {
                    JToken token = JToken.ReadFrom(reader);
                    if (reader.Read() && reader.TokenType != JsonToken.Comment)
                        throw new JsonException("Input doesn't evaluate to proper JSON text");
                    return JsonData.FromToken(token);
                }
            }
            catch (JsonReaderException e)
            {
                throw new JsonException("Input doesn't evaluate to proper JSON text", e);
            }
        }
    }
}

// Stand-in for Boomlagoon.JSON's JSONObject: a parsed JSON object (parsing handed on to System.Text.Json).
using System.Text.Json;

namespace Boomlagoon.JSON
{
    public class JSONObject
    {
        private readonly JsonElement element;

        internal JSONObject(JsonElement element)
        {
            this.element = element;
        }

        public static JSONObject Parse(string jsonString)
        {
            JsonElement root;
            if (!JSONValue.TryParse(jsonString, out root) || root.ValueKind != JsonValueKind.Object)
            {
                return null;
            }
            return new JSONObject(root);
        }

        public bool ContainsKey(string key)
        {
            JsonElement value;
            return element.TryGetProperty(key, out value);
        }

        // Like the original: a missing key gives an empty string, a non-string value gives null.
        public string GetString(string key)
        {
            JsonElement value;
            if (!element.TryGetProperty(key, out value))
            {
                return string.Empty;
            }
            return new JSONValue(value).Str;
        }

        public JSONObject GetObject(string key)
        {
            JsonElement value;
            if (!element.TryGetProperty(key, out value))
            {
                return null;
            }
            return new JSONValue(value).Obj;
        }
    }
}

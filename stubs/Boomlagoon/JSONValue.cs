// Stand-in for Boomlagoon.JSON's JSONValue: one JSON value, read as an object, string or array.
using System.Text.Json;

namespace Boomlagoon.JSON
{
    public class JSONValue
    {
        private readonly JsonElement element;

        internal JSONValue(JsonElement element)
        {
            this.element = element;
        }

        public JSONObject Obj
        {
            get { return element.ValueKind == JsonValueKind.Object ? new JSONObject(element) : null; }
        }

        public string Str
        {
            get { return element.ValueKind == JsonValueKind.String ? element.GetString() : null; }
        }

        public JSONArray Array
        {
            get { return element.ValueKind == JsonValueKind.Array ? new JSONArray(element) : null; }
        }

        // Parses a whole document; invalid JSON gives false (the original logs and returns null).
        internal static bool TryParse(string json, out JsonElement root)
        {
            root = default(JsonElement);
            if (string.IsNullOrEmpty(json))
            {
                return false;
            }
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    root = doc.RootElement.Clone();
                }
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
        }
    }
}

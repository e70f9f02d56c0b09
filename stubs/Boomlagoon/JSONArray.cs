// Stand-in for Boomlagoon.JSON's JSONArray: a parsed JSON array enumerating its values (parsing handed on to System.Text.Json).
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace Boomlagoon.JSON
{
    public class JSONArray : IEnumerable<JSONValue>
    {
        private readonly List<JSONValue> values = new List<JSONValue>();

        internal JSONArray(JsonElement element)
        {
            foreach (JsonElement item in element.EnumerateArray())
            {
                values.Add(new JSONValue(item));
            }
        }

        public static JSONArray Parse(string jsonString)
        {
            JsonElement root;
            if (!JSONValue.TryParse(jsonString, out root) || root.ValueKind != JsonValueKind.Array)
            {
                return null;
            }
            return new JSONArray(root);
        }

        public IEnumerator<JSONValue> GetEnumerator()
        {
            return values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

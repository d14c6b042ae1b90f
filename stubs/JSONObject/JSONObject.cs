/*
 * Stand-in for the com.force.json JSON library: a JSON object parsed from text with
 * System.Text.Json, read by key. Only the members the game calls; a missing key reads as the
 * type's default (empty string, 0, false, an empty object).
 */
using System.Text.Json.Nodes;

namespace com.force.json
{
    public class JSONObject
    {
        readonly JsonObject mNode;

        public JSONObject(string text) : this(JsonNode.Parse(text) as JsonObject) { }

        JSONObject(JsonObject node) { mNode = node ?? new JsonObject(); }

        public bool HasKey(string key) => mNode.ContainsKey(key) && mNode[key] != null;

        public JSONObject GetJSONObject(string key) => new JSONObject(mNode[key] as JsonObject);

        public string GetString(string key)
        {
            var value = mNode[key] as JsonValue;
            if (value == null) return "";
            return value.TryGetValue(out string text) ? text : value.ToJsonString();
        }

        public int GetInt(string key) => (int)GetDouble(key);

        public float GetFloat(string key) => (float)GetDouble(key);

        public bool GetBool(string key)
        {
            var value = mNode[key] as JsonValue;
            if (value == null) return false;
            if (value.TryGetValue(out bool flag)) return flag;
            return GetString(key) == "true" || GetDouble(key) != 0;
        }

        double GetDouble(string key)
        {
            var value = mNode[key] as JsonValue;
            if (value == null) return 0;
            if (value.TryGetValue(out double number)) return number;
            return double.TryParse(GetString(key), System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out number) ? number : 0;
        }
    }
}

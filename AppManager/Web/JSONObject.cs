/*
 * Wraps a string-to-string dictionary that System.Text.Json writes and reads as a flat JSON
 * object. Parse replaces the empty dictionary with the one it reads.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace AppManager.Web
{
    /// <summary>
    /// A flat JSON object of strings.
    /// </summary>
    public class JSONObject
    {
        private Dictionary<string, string> values = new Dictionary<string, string>();

        public string this[string key] { get { return values[key]; } }

        public void Add(string key, string value)
        {
            // Add throws on a duplicate key, and the indexer throws on a missing one.
            values.Add(key, value);
        }

        public override string ToString()
        {
            return JsonSerializer.Serialize(values);
        }

        public static JSONObject Parse(string json)
        {
            JSONObject result = new JSONObject();
            result.values = JsonSerializer.Deserialize<Dictionary<string, string>>(json);
            return result;
        }
    }
}

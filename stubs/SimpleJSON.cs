// Stand-in for the SimpleJSON library: only what ODataClient calls, parsing handed to System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        JsonElement element;
        public static JSONNode Parse(string json) { return new JSONNode { element = JsonDocument.Parse(json).RootElement }; }
        /// <summary>
        /// A missing key throws here, unlike SimpleJSON, where it gives a node equal to null.
        /// </summary>
        public JSONNode this[string key] { get { return new JSONNode { element = element.GetProperty(key) }; } }
        public string Value { get { return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText(); } }
        public int AsInt { get { return int.Parse(Value); } }
        public IEnumerable<JSONNode> Childs { get { return element.EnumerateArray().Select(e => new JSONNode { element = e }); } }
    }
}

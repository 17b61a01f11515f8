// Stand-in replacement of the MiniJSON parser that the app's scripts use (MiniJSON.Json.Deserialize).
// It hands the parsing on to System.Text.Json (JsonDocument) and gives back the same shapes MiniJSON gives:
// objects as Dictionary<string, object>, arrays as List<object>, strings as string, whole numbers as long,
// other numbers as double, true/false as bool and null as null.
// Invalid JSON (or a null/blank text) gives null, as MiniJSON does; Connection.cs passes that on to its delegate.
// Json.Serialize is not provided: nothing in src/ calls it.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>Parses a JSON text; null when the text is null, blank or not valid JSON.</summary>
        public static object Deserialize(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    return Convert(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Convert(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        // A repeated key keeps its last value, as MiniJSON's parser does.
                        dict[property.Name] = Convert(property.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(Convert(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long whole;
                    if (element.TryGetInt64(out whole))
                    {
                        return whole;
                    }
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}

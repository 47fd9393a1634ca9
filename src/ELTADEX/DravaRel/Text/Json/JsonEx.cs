using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace ELTADEX.DravaRel.Text.Json {
  /// <summary>
  /// Reads JSON text into dictionaries
  /// </summary>
  public static class JsonEx {
    /// <summary>
    /// Adds the members of a JSON object to a dictionary
    /// </summary>
    /// <param name="dictionary">Dictionary to add the members to</param>
    /// <param name="json">JSON text of an object</param>
    /// <exception cref="JsonException">Text is not valid JSON</exception>
    /// <exception cref="System.InvalidOperationException">Text is not a JSON object</exception>
    public static void LoadFromJson(this IDictionary dictionary, string json) {
      using (JsonDocument document = JsonDocument.Parse(json)) {
        Load(dictionary, document.RootElement);
      }
    }

    private static void Load(IDictionary dictionary, JsonElement element) {
      foreach (JsonProperty property in element.EnumerateObject()) dictionary[property.Name] = ToObject(property.Value);
    }

    private static object ToObject(JsonElement element) {
      // Numbers come back as decimal, arrays as lists and objects as dictionaries.
      switch (element.ValueKind) {
        case JsonValueKind.Object:
          Dictionary<string, object> members = new Dictionary<string, object>();
          Load(members, element);
          return members;
        case JsonValueKind.Array: return element.EnumerateArray().Select(ToObject).ToList();
        case JsonValueKind.String: return element.GetString();
        case JsonValueKind.Number: return element.GetDecimal();
        case JsonValueKind.True: return true;
        case JsonValueKind.False: return false;
        default: return null;
      }
    }
  }
}

using Newtonsoft.Json;

/// <summary>
/// JSON text to objects and back (Newtonsoft.Json, default settings: public fields and
/// properties, [JsonProperty] names and [JsonIgnore] apply).
/// </summary>
public static class JsonHelper
{
    public static T DeserializeObject<T>(string json)
    {
        return JsonConvert.DeserializeObject<T>(json);
    }

    public static string SerializeObject(object value)
    {
        return JsonConvert.SerializeObject(value);
    }
}

using Newtonsoft.Json;

/// <summary>
/// The unfinished game (GameSaveData) as a JSON string and back, for the encrypted preferences.
/// </summary>
public static class ConvertData
{
    public static string SaveData(GameSaveData data)
    {
        return JsonConvert.SerializeObject(data);
    }

    /// <summary>
    /// Null for null or empty text; throws on text that is not a saved game.
    /// </summary>
    public static GameSaveData LoadData(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }
        return JsonConvert.DeserializeObject<GameSaveData>(text);
    }
}

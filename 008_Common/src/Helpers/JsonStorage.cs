using Newtonsoft.Json;

namespace Common.Helpers;

/// <summary>
/// Reads and writes one object as a JSON file (Newtonsoft.Json).
/// </summary>
public static class JsonStorage
{
    public static void StoreData<T>(string filePath, T data)
    {
        var directory = Path.GetDirectoryName(filePath);
        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }
        File.WriteAllText(filePath, JsonConvert.SerializeObject(data, Formatting.Indented));
    }

    /// <summary>
    /// The stored object, or the type's default when the file does not exist.
    /// </summary>
    public static T LoadData<T>(string filePath)
    {
        if (!File.Exists(filePath))
        {
            return default;
        }
        return JsonConvert.DeserializeObject<T>(File.ReadAllText(filePath));
    }
}

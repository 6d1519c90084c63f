/*
 * Keeps settings as properties of one JSON object file. A read parses the whole file and converts
 * one key's value to the requested type, and a save reads the file, replaces that key and writes
 * everything back.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PrideNo.Services;

/// <summary>Settings kept on this machine, read by key.</summary>
public interface ILocalSettingsService
{
    Task<T> ReadSettingAsync<T>(string key);

    Task SaveSettingAsync<T>(string key, T value);
}

/// <summary>Reads and writes the settings in a JSON object file in the client's write location.</summary>
public class LocalSettingsService : ILocalSettingsService
{
    private readonly string _filePath = Path.Combine(DirectoryHelper.WriteLocation(), "LocalSettings.json");

    public async Task<T> ReadSettingAsync<T>(string key)
    {
        if (!File.Exists(_filePath))
            return default;
        var settings = JsonConvert.DeserializeObject<Dictionary<string, JToken>>(await File.ReadAllTextAsync(_filePath));
        // A missing file, a file holding JSON null, and an absent key all yield default(T).
        return settings != null && settings.TryGetValue(key, out var value) ? value.ToObject<T>() : default;
    }

    public async Task SaveSettingAsync<T>(string key, T value)
    {
        var settings = File.Exists(_filePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(await File.ReadAllTextAsync(_filePath))
            : null;
        settings ??= new Dictionary<string, JToken>();
        // A null value is stored as JSON null, which reads back as default(T) for reference and
        // nullable types.
        settings[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
        await File.WriteAllTextAsync(_filePath, JsonConvert.SerializeObject(settings));
    }
}

using System.Collections.Concurrent;

namespace Common.Helpers;

/// <summary>
/// Hidden-string table of the launcher helpers, looked up by key. The table's data is not in the
/// repository: with no data present each entry loads as a placeholder made from its own key, so
/// values stay distinct and stable.
/// </summary>
internal static class LG
{
    private static readonly ConcurrentDictionary<string, string> StringCache = new();

    public static string Log(string key)
    {
        return StringCache.TryGetValue(key, out var value) ? value : LoadString(key);
    }

    private static string LoadString(string key)
    {
        return StringCache[key] = "LG." + key;
    }
}

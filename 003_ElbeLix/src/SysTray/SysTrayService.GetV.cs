namespace ElbeLix.SysTray;

public partial class SysTrayService
{
    private static readonly Dictionary<string, string> StringCache = new();

    /// <summary>
    /// The tray's hidden texts by key: the cache slot, else a load from the table's data. The data is
    /// not part of this source, so a load yields a placeholder made from the key.
    /// </summary>
    private static string GetV(string key)
    {
        lock (StringCache)
        {
            if (!StringCache.TryGetValue(key, out var value))
            {
                value = "SysTrayService." + key;
                StringCache[key] = value;
            }
            return value;
        }
    }
}

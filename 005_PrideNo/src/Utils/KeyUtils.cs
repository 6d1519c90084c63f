using System.Collections.Concurrent;

namespace PrideNo.Utils;

/// <summary>
/// Hidden strings read by key (GetLangStr) or without one (GetStaticStr). The data is not in the
/// repository: a keyed string is cached on first read and loads as a placeholder made from its
/// key; the keyless one is a single placeholder.
/// </summary>
internal static class KeyUtils
{
    private static readonly ConcurrentDictionary<string, string> Cache = new();

    public static string GetLangStr(string key) => Cache.GetOrAdd(key, static k => "KeyUtils." + k);

    public static string GetStaticStr() => "KeyUtils.StaticStr";
}

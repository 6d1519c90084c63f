using System.Collections.Concurrent;

namespace PrideNo.Utils;

/// <summary>
/// One shared instance per distinct string (URLs built again and again for images), and the two
/// answer texts of the web bridge, whose values are not in the repository (placeholders).
/// </summary>
internal static class StringPool
{
    private static readonly ConcurrentDictionary<string, string> Pool = new();

    public const string TrueString = "StringPool.TrueString";
    public const string FalseString = "StringPool.FalseString";

    public static string GetOrAdd(string value) => value == null ? null : Pool.GetOrAdd(value, value);
}

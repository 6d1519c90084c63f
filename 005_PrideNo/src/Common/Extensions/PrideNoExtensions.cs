using System.Collections.Generic;

namespace Common.Extensions;

/// <summary>Extension methods only PrideNo calls (dictionaries). The file and phone-number ones
/// are Common's (LangExtensions).</summary>
internal static class PrideNoExtensions
{
    /// <summary>Copies every entry of <paramref name="other"/> in, replacing entries with the same key.</summary>
    public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IDictionary<TKey, TValue> other)
    {
        foreach (var (key, value) in other)
            dictionary[key] = value;
    }
}

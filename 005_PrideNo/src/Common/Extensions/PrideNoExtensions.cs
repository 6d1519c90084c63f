using System.Collections.Generic;

namespace Common.Extensions;

/// <summary>Extension methods only PrideNo calls (dictionaries, strings). The file and phone-number
/// ones are Common's (LangExtensions).</summary>
internal static class PrideNoExtensions
{
    /// <summary>Copies every entry of <paramref name="other"/> in, replacing entries with the same key.</summary>
    public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IDictionary<TKey, TValue> other)
    {
        foreach (var (key, value) in other)
            dictionary[key] = value;
    }
    /// <summary>The text cut to at most <paramref name="maxLength"/> characters; null stays null.</summary>
    public static string SafeSubstring(this string text, int maxLength)
        => text == null || text.Length <= maxLength ? text : text.Substring(0, maxLength);

    /// <summary>Whether the text contains the value, ignoring case; a null text contains nothing.</summary>
    public static bool ContainsCaseInsensitive(this string text, string value)
        => text != null && value != null && text.Contains(value, StringComparison.OrdinalIgnoreCase);
}

using System.Collections.Generic;

namespace Common.Extensions;

/// <summary>
/// Small language helpers called both as extensions and as static methods. This file holds the
/// emptiness checks; it stays free of other dependencies so that parts which link it alone compile.
/// </summary>
public static partial class LangExtensions
{
    public static bool IsNullOrEmpty(this string value)
    {
        return string.IsNullOrEmpty(value);
    }

    public static bool IsNullOrWhiteSpace(this string value)
    {
        return string.IsNullOrWhiteSpace(value);
    }

    public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
    {
        return collection == null || collection.Count == 0;
    }
}

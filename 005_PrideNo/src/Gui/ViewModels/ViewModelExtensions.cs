using System.Collections.Generic;
using System.Linq;

namespace Common.Extensions;

/// <summary>
/// Extension methods the view models call that LangExtensions does not have (in the namespace
/// their files import).
/// </summary>
internal static class ViewModelExtensions
{
    public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> items)
    {
        foreach (var item in items) set.Add(item);
    }

    /// <summary>
    /// The number of items; 0 for a null sequence (the log lines count lists the server may omit).
    /// </summary>
    public static int CountOrZero<T>(this IEnumerable<T>? source)
    {
        return source?.Count() ?? 0;
    }

    /// <summary>
    /// True for a null or empty sequence (LangExtensions has it for collections only; the query
    /// filters of SuggestionViewModel are lazy sequences).
    /// </summary>
    public static bool IsNullOrEmpty<T>(this IEnumerable<T>? source)
    {
        return source == null || !source.Any();
    }

    /// <summary>
    /// The values joined with commas (GuestProductionViewModel's tag list: "多个逗号分割").
    /// </summary>
    public static string Join(this IEnumerable<string> values)
    {
        return values.Join(",");
    }
}

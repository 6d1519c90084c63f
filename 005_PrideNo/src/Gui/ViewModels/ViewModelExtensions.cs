using System.Collections.Generic;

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
}

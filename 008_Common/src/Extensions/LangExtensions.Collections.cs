/*
 * Two small helpers: join strings with a separator, and check whether a process object still
 * refers to a running process.
 */
using System.Diagnostics;

namespace Common.Extensions;

public static partial class LangExtensions
{
    public static string Join(this IEnumerable<string> values, string separator)
    {
        return string.Join(separator, values);
    }

    /// <summary>
    /// True while the process is running and readable.
    /// </summary>
    public static bool IsValid(this Process process)
    {
        try
        {
            return process != null && !process.HasExited;
        }
        catch (Exception)
        {
            // A failed HasExited read, such as no associated process or denied access, reports
            // false.
            return false;
        }
    }
}

using System;
using System.Globalization;

namespace PrideNo.Utils;

internal static class DateTimeUtils
{
    /// <summary>The current local time as text ("yyyy-MM-dd HH:mm:ss").</summary>
    public static string GetDateTimeFormat() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

    public static bool IsSameDay(DateTime a, DateTime b) => a.Date == b.Date;
}

namespace Common.Utils;

/// <summary>
/// Unix timestamps and spans. Timestamps are milliseconds unless the name says seconds (InS).
/// </summary>
public static class TimeUtils
{
    /// <summary>
    /// Now, in Unix milliseconds.
    /// </summary>
    public static long TimeStamp()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    /// <summary>
    /// Now, in Unix seconds.
    /// </summary>
    public static long TimeStampInS()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    /// <summary>
    /// The given local or UTC time in Unix seconds.
    /// </summary>
    public static long TimeStampInS(DateTime time)
    {
        return new DateTimeOffset(time).ToUnixTimeSeconds();
    }

    /// <summary>
    /// Local time of a Unix-seconds timestamp.
    /// </summary>
    public static DateTime FromTimeStampInS(long seconds)
    {
        return DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime;
    }

    /// <summary>
    /// Milliseconds from <paramref name="start"/> (Unix ms) to now; negative when it lies ahead.
    /// </summary>
    public static long GetSpan(long start)
    {
        return TimeStamp() - start;
    }

    /// <summary>
    /// Whole seconds from <paramref name="start"/> (Unix ms) to now.
    /// </summary>
    public static long GetSpanInSeconds(long start)
    {
        return GetSpan(start) / 1000;
    }

    /// <summary>
    /// When the machine last booted, in Unix milliseconds.
    /// </summary>
    public static long GetBootTime()
    {
        return TimeStamp() - Environment.TickCount64;
    }
}

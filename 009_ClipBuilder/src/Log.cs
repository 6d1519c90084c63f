namespace ClipBuilder;

/// <summary>最小诊断日志，输出到 stderr。</summary>
internal static class Log
{
    /// <summary>写一条 INFO 日志。</summary>
    public static void Info(string msg) => Write("INFO", msg);
    /// <summary>写一条 WARN 日志。</summary>
    public static void Warn(string msg) => Write("WARN", msg);
    /// <summary>写一条 ERROR 日志。</summary>
    public static void Error(string msg) => Write("ERROR", msg);
    /// <summary>写一条 DEBUG 日志。</summary>
    public static void Debug(string msg) => Write("DEBUG", msg);

    /// <summary>统一格式输出到 stderr：<c>[HH:mm:ss.fff] [LEVEL] msg</c>。</summary>
    private static void Write(string level, string msg)
    {
        // Local wall-clock time with millisecond precision and no date.
        string ts = DateTime.Now.ToString("HH:mm:ss.fff");
        Console.Error.WriteLine($"[{ts}] [{level}] {msg}");
    }
}

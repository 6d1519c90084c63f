namespace ElbeLix;

/// <summary>
/// Hidden-string table WallpaperAppLogConst. Each accessor reads its cache slot and, when empty, loads its entry from the
/// table's data. The data is not part of this source, so a load yields a placeholder made from the
/// accessor's own name; values stay distinct and stable.
/// </summary>
internal static class WallpaperAppLogConst
{
    private static readonly string[] StringCache = new string[11];

    public static string CheckProcessStatusFailed => StringCache[0] ?? LoadString(0, "CheckProcessStatusFailed");

    public static string CheckUIProcessAliveFailed => StringCache[1] ?? LoadString(1, "CheckUIProcessAliveFailed");

    public static string CheckUIStatusFailed => StringCache[2] ?? LoadString(2, "CheckUIStatusFailed");

    public static string ErrorProcessRestartCountTooMuch => StringCache[3] ?? LoadString(3, "ErrorProcessRestartCountTooMuch");

    public static string IsUIProcessAliveFailed => StringCache[4] ?? LoadString(4, "IsUIProcessAliveFailed");

    public static string NotFoundIpFailed => StringCache[5] ?? LoadString(5, "NotFoundIpFailed");

    public static string ProcessIsNotAlive => StringCache[6] ?? LoadString(6, "ProcessIsNotAlive");

    public static string ProcessKillFailedOnUnResponse => StringCache[7] ?? LoadString(7, "ProcessKillFailedOnUnResponse");

    public static string ProcessStatusIsAlive => StringCache[8] ?? LoadString(8, "ProcessStatusIsAlive");

    public static string StartWindowsKillProcessFailed => StringCache[9] ?? LoadString(9, "StartWindowsKillProcessFailed");

    public static string StartWindowsMainProcessFailed => StringCache[10] ?? LoadString(10, "StartWindowsMainProcessFailed");

    private static string LoadString(int index, string name)
    {
        string value = "WallpaperAppLogConst." + name;
        StringCache[index] = value;
        return value;
    }
}

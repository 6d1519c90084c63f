namespace ElbeLix.Rpc;

/// <summary>
/// Keys of the extra data sent with a wallpaper error report.
/// </summary>
internal static class HandlerExceptionAppendArgsKeys
{
    public const string DaemonPlayerArgs = "daemon_player_args";
    public const string Message = "message";
    public const string Vaild = "vaild";
    public const string WallpaperInfo = "wallpaper_info";
    public const string NeedReset = "need_reset";
    public const string SystemMetrics_4096 = "system_metrics_4096";
    public const string WorkWDiagnosticSnapshot = "workw_diagnostic_snapshot";
    public const string InnerExceptionMessage = "inner_exception_message";
    public const string WallpaperCount = "wallpaper_count";
    public const string DesktopWorkerW = "desktop_workerw";
}

/// <summary>
/// Values of the schedule-start report.
/// </summary>
internal static class CommonConst
{
    /// <summary>The desktop view was applied by an active apply (<c>ActiveApply</c>).</summary>
    public const string DesktopViewActiveApply = "active_apply";
}

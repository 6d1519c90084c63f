namespace Common.Rpc;

/// <summary>
/// Hidden names of the two apply paths in an error report (005's WallpaperDetailViewModel.StartDownload).
/// The data is not in the repository: each name is a placeholder made from its own name.
/// </summary>
public static class ErrorReportEvent
{
    public const string AutoWallpaperApply = nameof(ErrorReportEvent) + "." + nameof(AutoWallpaperApply);
    public const string HandleWallpaperApply = nameof(ErrorReportEvent) + "." + nameof(HandleWallpaperApply);
}

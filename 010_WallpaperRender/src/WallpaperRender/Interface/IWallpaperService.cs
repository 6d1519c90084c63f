using Common.Interface;
using Common.Display;
using Common.Models;
using WallpaperRender.Models;

namespace WallpaperRender.Interface;

/// <summary>
/// The wallpaper host: applies, closes and restores the wallpapers on the desktop.
/// </summary>
public interface IWallpaperService : IDisposable
{
    List<IWallpaper> Wallpapers { get; }

    /// <summary>The wallpaper being applied right now, before it joins <see cref="Wallpapers"/>.</summary>
    IWallpaper WallpaperSetting { get; }

    IWallpaper ActivedWallpaper { get; set; }

    nint DesktopWorkerW { get; }

    WorkerWDiagnosticSnapshot LastWorkerWDiagnosticSnapshot { get; }

    event EventHandler WallpaperChanged;
    event EventHandler<Exception> WallpaperError;
    event EventHandler<ErrorCode> ReportError;
    event EventHandler<WallpaperErrorReport> ReportErrorWithMessage;
    event EventHandler WallpaperRestoreCarousel;

    Task<int> SetCarouselWallpaperAsync(WallpaperModel model, DisplayMonitor display, bool force);

    Task<int> SetWallpaperPreviewAsync(WallpaperModel model, DisplayMonitor display, bool force);

    Task<int> SetWallpaperAsync(IWallpaperModel model, IDisplayMonitor screen, bool force = false, bool useTransition = true, bool isStartupCreate = false, bool isQualityDowngrade = false);

    Task CloseWallpaper(IWallpaperModel model, bool raiseChanged = true);

    Task CloseAllWallpapers(bool raiseChanged);

    Task CheckWallpapersShowStatus(bool forceShow);

    Task SetDesktopPictureOrLockscreen(IWallpaper wallpaper);

    bool HasSceneWallpaper();

    void NotifyWallpaperResumeByImageMode();

    Task StopCurrentRenderingWallpaperViewer();

    void SetNeedRestoreCarousel(bool needRestore);

    bool NeedRestoreWallpaper(out bool needLaunchEnginePlayer, WallpaperRestoreDiagnosticContext context);

    Task<RestoreWallpaperResp> RestoreWallpaperOnceAsync(bool isRetry, WallpaperRestoreDiagnosticContext context);

    bool CheckAndReportPreviewXRestore();

    Task<bool> CheckWallpaperOwner();
}

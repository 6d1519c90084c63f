using Common.Helpers;
using Common.Rpc.Interfaces;
using Common.Rpc.Models;
using ElbeLix.Services;
using Serilog;

namespace ElbeLix.Rpc;

/// <summary>
/// The calls the UI makes under names the other parts of the class do not use: each joins the
/// member that does the work.
/// </summary>
public partial class WallpaperRpcService : IWallpaperRpcService
{
    /// <summary>
    /// Whether the shown wallpaper uses the playing album's cover (asked of the engine by window).
    /// </summary>
    public Task<bool> IsUseAlbumCover(ApplyedInformation applyedWallpaper)
    {
        return App.GetService<WallpaperPlayerService>().IsUseAlbumCover(applyedWallpaper.Window);
    }

    /// <summary>
    /// Has the engine capture a frame of the shown wallpaper into dir (by window); the captured file's path.
    /// </summary>
    public Task<string?> CaptureWallpaperFrame(ApplyedInformation applyedWallpaper, string dir)
    {
        return App.GetService<WallpaperPlayerService>().CaptureFrame(applyedWallpaper.Window, dir);
    }

    public Task<WallpaperCarouselResp> WallpaperCarouselOperation(WallpaperCarouselReq req)
    {
        return WallpaperCarouselAsync(req);
    }

    /// <summary>
    /// The fps limit of the web wallpapers.
    /// </summary>
    public Task SetWebWallpaperFps(int fps)
    {
        return FpsSourceThresholdSet(fps);
    }

    /// <summary>
    /// Captures the shown wallpaper and sets the capture as the lock-screen image.
    /// </summary>
    public async Task SetWallpaperLockScreenAsync(ApplyedInformation applyedWallpaper)
    {
        var capture = await GetWallpaperScreenCapture(applyedWallpaper, DirectoryHelper.WriteLocation(WriteLocationType.壁纸锁屏拷贝缓存文件夹));
        if (string.IsNullOrEmpty(capture))
        {
            Log.Warning("Lock screen not set: no capture of {Id}", applyedWallpaper?.ApplyedId);
            return;
        }
        App.GetService<WallpaperPlayerService>().SetLockScreenImage(capture);
    }
}

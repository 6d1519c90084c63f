/*
 * The three events push state from the server to the caller, while the methods are requests the
 * caller awaits. Wallpapers are named either by an id string or by the ApplyedInformation values
 * that GetUsedWallpapers, GetUsedWallpapersById and WallpaperChanged deliver. ApplyedInformation's
 * Equals compares only id, window and format, so WallpaperDir plays no part in it.
 */
using Common.Consts;
using Common.Models;
using Common.Rpc.Models;

namespace Common.Rpc.Interfaces;

/// <summary>
/// RPC contract of the wallpaper server process (ElbeLix), served by ElbeLix.Rpc.WallpaperRpcService
/// and called by the UI process.
/// </summary>
public interface IWallpaperRpcService
{
    event EventHandler<List<ApplyedInformation>> WallpaperChanged;

    event EventHandler<ApplyWallpaperError> WallpaperError;

    event EventHandler<EnginePlayerUpgradeInformation> EnginePlayerUpgradeProgressChanged;

    Task<bool> ExistQualityWallpaperAsync();

    Task ResetQualityWallpaperAsync();

    Task<List<ApplyedInformation>> GetUsedWallpapers();

    Task<bool> CheckWallpaperImageMode(string id);

    Task<List<ApplyedInformation>> GetUsedWallpapersById(string id);

    /// <summary>
    /// extArgs is nullable, so a caller with no extra options passes null.
    /// </summary>
    Task<SetWallpaperResp> SetWallpaperAsync(string id, WallpaperType format, string filePath, string token, bool native,
        Dictionary<string, object>? extArgs);

    /// <summary>
    /// The two preview overloads match except for the trailing nullable extArgs, and both take
    /// countDown as an int.
    /// </summary>
    Task<SetWallpaperResp> SetWallpaperPreviewAsync(string id, WallpaperType format, string filePath, string token,
        int countDown);

    Task<SetWallpaperResp> SetWallpaperPreviewAsync(string id, WallpaperType format, string filePath, string token,
        int countDown, Dictionary<string, object>? extArgs);

    Task SetScreenSaverAsync(WallpaperType format, string filePath);

    Task CloseWallpaperAsync(ApplyedInformation applyedWallpaper);

    Task CloseAllWallpaperAsync();

    Task<CheckEnginePlayerVersionResp> CheckEnginePlayerVersion();

    Task<bool> IsUseAlbumCover(ApplyedInformation applyedWallpaper);

    /// <summary>
    /// The string is nullable, so a null reply is a possible outcome the caller must handle.
    /// </summary>
    Task<string?> CaptureWallpaperFrame(ApplyedInformation applyedWallpaper, string dir);

    Task<WallpaperCarouselResp> WallpaperCarouselOperation(WallpaperCarouselReq req);

    Task SetWebWallpaperFps(int fps);

    Task SetWallpaperLockScreenAsync(ApplyedInformation applyedWallpaper);

    /// <summary>
    /// ExitAsync and RebootAsync take no arguments and return a plain Task, so the caller learns
    /// only whether the call completed or threw.
    /// </summary>
    Task ExitAsync();

    Task RebootAsync();
}

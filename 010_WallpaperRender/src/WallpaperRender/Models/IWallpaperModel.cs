using Common.Interface;

namespace WallpaperRender.Models;

/// <summary>
/// What the renderers, the wallpaper service and the carousel read of a wallpaper to play.
/// </summary>
public interface IWallpaperModel
{
    WallpaperInfoModel WallpaperInfo { get; set; }
    string? FilePath { get; set; }
    string Title { get; set; }
    string? WallpaperInfoFolderPath { get; set; }
    bool IsNativeWallpaper { get; set; }
    bool IsPreview { get; set; }
    bool IsRestore { get; set; }
    bool IsRestoreOnce { get; set; }
    bool IsCarousel { get; set; }
    bool IsPrimaryScreenWallpaper { get; set; }
    string? EncryptKey { get; set; }
    int FailErrorCode { get; set; }
    long CarouselExpireTime { get; set; }
    string? Token { get; set; }
    string? UserId { get; set; }

    /// <summary>
    /// The display the wallpaper was laid out on when it was applied.
    /// </summary>
    IDisplayMonitor Layout { get; set; }

    /// <summary>
    /// True when both models stand for the same wallpaper file.
    /// </summary>
    bool Compare(IWallpaperModel other);
}

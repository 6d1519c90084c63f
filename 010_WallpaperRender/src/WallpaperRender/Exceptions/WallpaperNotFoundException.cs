using WallpaperRender.Models;

namespace WallpaperRender.Exceptions;

/// <summary>
/// The wallpaper's file is not on disk (not downloaded).
/// </summary>
[Serializable]
public class WallpaperNotFoundException : WallpaperException
{
    public WallpaperNotFoundException(IWallpaperModel model) : base(model)
    {
    }

    public WallpaperNotFoundException(IWallpaperModel model, string message) : base(model, message)
    {
    }

    public WallpaperNotFoundException(IWallpaperModel model, string message, Exception inner) : base(model, message, inner)
    {
    }
}

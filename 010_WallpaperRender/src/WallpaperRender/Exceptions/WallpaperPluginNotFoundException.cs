using WallpaperRender.Models;

namespace WallpaperRender.Exceptions;

/// <summary>
/// The player (plugin) a wallpaper needs is not installed or cannot start.
/// </summary>
[Serializable]
public class WallpaperPluginNotFoundException : WallpaperException
{
    public WallpaperPluginNotFoundException(IWallpaperModel model) : base(model)
    {
    }

    public WallpaperPluginNotFoundException(IWallpaperModel model, string message) : base(model, message)
    {
    }

    public WallpaperPluginNotFoundException(IWallpaperModel model, string message, Exception inner) : base(model, message, inner)
    {
    }
}

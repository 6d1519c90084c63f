using WallpaperRender.Models;

namespace WallpaperRender.Exceptions;

/// <summary>
/// Base of the wallpaper errors: carries the wallpaper concerned and an error code.
/// </summary>
[Serializable]
public class WallpaperException : Exception
{
    public WallpaperException(IWallpaperModel model)
    {
        Model = model;
    }

    public WallpaperException(IWallpaperModel model, string message) : base(message)
    {
        Model = model;
    }

    public WallpaperException(IWallpaperModel model, string message, Exception inner) : base(message, inner)
    {
        Model = model;
    }

    /// <summary>
    /// The code a renderer returned (for example from ShowAsync) is kept as the error code.
    /// </summary>
    public WallpaperException(IWallpaperModel model, string message, int hResult) : base(message)
    {
        Model = model;
        HResult = hResult;
        ErrCode = hResult;
    }

    public int ErrCode { get; set; }

    public IWallpaperModel Model { get; set; }

    /// <summary>
    /// Set when the wallpaper failed while running rather than while starting.
    /// </summary>
    public bool IsRuntimeCrash { get; set; }
}

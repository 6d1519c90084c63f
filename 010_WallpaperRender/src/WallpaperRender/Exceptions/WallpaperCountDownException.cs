/*
 * Signals a wallpaper countdown failure tied to an IWallpaperModel; every constructor passes its
 * arguments to WallpaperException and then fixes ErrCode at 10106.
 */
using WallpaperRender.Models;
namespace WallpaperRender.Exceptions;

/// <summary>
/// 壁纸倒数错误
/// </summary>
[Serializable]
public class WallpaperCountDownException : WallpaperException
{
    public WallpaperCountDownException(IWallpaperModel model) : base(model) 
    {
        // Set after the base constructor runs, so 10106 overrides any code the base assigned.
        this.ErrCode = 10106;
    }

    public WallpaperCountDownException(IWallpaperModel model, string message) : base(model, message) 
    {
        this.ErrCode = 10106;
    }

    public WallpaperCountDownException(IWallpaperModel model, string message, System.Exception inner) : base(model, message, inner) 
    {
        this.ErrCode = 10106;

    }
}

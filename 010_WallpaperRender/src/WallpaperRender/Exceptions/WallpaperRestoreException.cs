/*
 * Raised when restoring a wallpaper fails; the constructors forward the model, message and inner
 * exception to WallpaperException and set ErrCode 10109.
 */
using WallpaperRender.Models;
namespace WallpaperRender.Exceptions;
/// <summary>
/// 壁纸恢复异常
/// </summary>
[Serializable]
public class WallpaperRestoreException : WallpaperException
{
    public WallpaperRestoreException(IWallpaperModel model) : base(model) 
    {
        // This class differs from WallpaperStartRestoreException only in this code, 10109 rather
        // than 10110.
        this.ErrCode = 10109;
    }

    public WallpaperRestoreException(IWallpaperModel model, string message) : base(model, message) 
    {
        this.ErrCode = 10109;
    }

    public WallpaperRestoreException(IWallpaperModel model, string message, System.Exception inner) : base(model, message, inner) 
    {
        this.ErrCode = 10109;

    }
}

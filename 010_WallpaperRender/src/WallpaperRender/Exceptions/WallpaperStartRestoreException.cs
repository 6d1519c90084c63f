/*
 * Exception for a failed start-restore step of a wallpaper model; it shares its summary with
 * WallpaperRestoreException but carries ErrCode 10110.
 */
using WallpaperRender.Models;
namespace WallpaperRender.Exceptions;
/// <summary>
/// 壁纸恢复异常
/// </summary>
[Serializable]
public class WallpaperStartRestoreException : WallpaperException
{
    public WallpaperStartRestoreException(IWallpaperModel model) : base(model) 
    {
        // Assigned after base construction, which keeps 10110 regardless of any default the base
        // sets.
        this.ErrCode = 10110;
    }

    public WallpaperStartRestoreException(IWallpaperModel model, string message) : base(model, message) 
    {
        this.ErrCode = 10110;
    }

    public WallpaperStartRestoreException(IWallpaperModel model, string message, System.Exception inner) : base(model, message, inner) 
    {
        this.ErrCode = 10110;

    }
}

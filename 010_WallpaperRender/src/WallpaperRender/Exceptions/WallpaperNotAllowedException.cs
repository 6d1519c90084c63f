/*
 * Marks a wallpaper operation as not allowed for the given model, and each constructor overload
 * gives it ErrCode 20121.
 */
using WallpaperRender.Models;
namespace WallpaperRender.Exceptions;
/// <summary>
/// 壁纸不允许
/// </summary>
[Serializable]
public class WallpaperNotAllowedException : WallpaperException
{
    public WallpaperNotAllowedException(IWallpaperModel model) : base(model) 
    {
        // 20121 lies outside the 101xx span that the sibling wallpaper exceptions set.
        this.ErrCode = 20121;
    }

    public WallpaperNotAllowedException(IWallpaperModel model, string message) : base(model, message) 
    {
        this.ErrCode = 20121;
    }

    public WallpaperNotAllowedException(IWallpaperModel model, string message, System.Exception inner) : base(model, message, inner) 
    {
        this.ErrCode = 20121;

    }
}

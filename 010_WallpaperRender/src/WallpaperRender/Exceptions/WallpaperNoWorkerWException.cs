/*
 * Reports that no WorkerW window was found for a wallpaper model; all three constructors defer to
 * WallpaperException and stamp ErrCode 10107.
 */
using WallpaperRender.Models;
namespace WallpaperRender.Exceptions;
/// <summary>
/// 壁纸没有WorkerW异常
/// </summary>
[Serializable]
public class WallpaperNoWorkerWException : WallpaperException
{
    public WallpaperNoWorkerWException(IWallpaperModel model) : base(model) 
    {
        // Every overload sets the same code, so callers can tell this case apart by ErrCode alone.
        this.ErrCode = 10107;
    }

    public WallpaperNoWorkerWException(IWallpaperModel model, string message) : base(model, message) 
    {
        this.ErrCode = 10107;
    }

    public WallpaperNoWorkerWException(IWallpaperModel model, string message, System.Exception inner) : base(model, message, inner) 
    {
        this.ErrCode = 10107;

    }
}

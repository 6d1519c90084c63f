/*
 * Reports that a wallpaper's WorkerW window was destroyed; each overload wraps WallpaperException
 * and fixes ErrCode 10108.
 */
using WallpaperRender.Models;
namespace WallpaperRender.Exceptions;
/// <summary>
/// 壁纸WorkerW被销毁异常
/// </summary>
[Serializable]
public class WorkerWDestoryedException : WallpaperException
{
    public WorkerWDestoryedException(IWallpaperModel model) : base(model) 
    {
        this.ErrCode = 10108;
    }

    public WorkerWDestoryedException(IWallpaperModel model, string message) : base(model, message) 
    {
        this.ErrCode = 10108;
    }

    public WorkerWDestoryedException(IWallpaperModel model, string message, System.Exception inner) : base(model, message, inner) 
    {
        // The inner-exception overload keeps 10108 too, so a wrapped cause does not change the
        // reported code.
        this.ErrCode = 10108;

    }
}

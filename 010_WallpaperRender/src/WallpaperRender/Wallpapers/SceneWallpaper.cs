using Common.Interface;
using WallpaperRender.Models;

namespace WallpaperRender.Wallpapers;

/// <summary>Scene and package wallpapers (engine player; plain stand-in).</summary>
public class SceneWallpaper : WallpaperBase
{
    private static int _applying;

    public SceneWallpaper(string filePath, IWallpaperModel model, IDisplayMonitor display, int waitTime, int fps, int quality, int displayNum, bool isScreenSaver)
        : base(filePath, model, display, displayNum)
    {
        IsScreenSaver = isScreenSaver;
        Interlocked.Exchange(ref _applying, 1);
    }

    public bool IsScreenSaver { get; }

    public override bool IsSupportQuality => true;

    /// <summary>Set once the scene has been captured as the lock-screen image.</summary>
    public bool HasCapturedToLockScreen { get; set; }

    public static bool IsApplying => Volatile.Read(ref _applying) == 1;

    /// <summary>Ends the applying state after a change of wallpaper.</summary>
    public static void ClearApplying() => Interlocked.Exchange(ref _applying, 0);

    /// <summary>Stops watching the companion music player; the stand-in starts none.</summary>
    public static void ForceCleanupMusicPlayerWatcher()
    {
    }
}

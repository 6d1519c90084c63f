using Serilog;

namespace PrideNo.Utils;

/// <summary>
/// Plain stand-in: the applies in this code (WallpaperSetHelper) take no cancellation, so there
/// is nothing to abort; the call is logged.
/// </summary>
public static class WallpaperUtil
{
    public static void AbortApplyWallpaper()
    {
        Log.Information("AbortApplyWallpaper: no apply can be cancelled");
    }
}

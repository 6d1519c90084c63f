/*
 * Maps a status string to a localized display text, matching exact and case-sensitive values, with
 * every unlisted value, including null, falling through to the no-info text.
 */
namespace PrideNo.Helpers;

public static class ProductionHelper
{
    /// <summary>
    /// 转换展示状态
    /// 根据状态返回对应的中文描述
    /// </summary>
    public static string ConvertDisplayStatus(string status)
    {
        if (status == "Initializing")
        {
            return Strings.PageShowLocalWallpaperPageProductionNoInit;
        }

        // Paused and Stopping are grouped with the active states and share the running text.
        if (status == "Created" ||
            status == "Loading" ||
            status == "Running" ||
            status == "Paused" ||
            status == "Stopping")
        {
            return Strings.PageShowLocalWallpaperPageProductionRunning;
        }

        // Only "Stopped" gets the resource whose name ends in Paused.
        if (status == "Stopped")
        {
            return Strings.PageShowLocalWallpaperPageProductionPaused;
        }

        if (status == "Error")
        {
            return Strings.PageShowLocalWallpaperPageProductionLoadError;
        }

        if (status == "Disposed")
        {
            return Strings.PageShowLocalWallpaperPageProductionRemoved;
        }

        return Strings.PageShowLocalWallpaperPageNoInfo;
    }
}

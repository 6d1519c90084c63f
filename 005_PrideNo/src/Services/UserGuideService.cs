using Common.Interface;
using Serilog;

namespace PrideNo.Services;
using StringTable = Resources.StringTable;

/// <summary>
/// The wallpaper guide of a category (SuggestionViewModel asks for it by its guide key): shown once,
/// again only when forced, and recorded under the key's "shown" behavior flag. (The guide's window
/// is not in the repository.)
/// </summary>
public class UserGuideService
{
    public Task ShowWallpaperGuideAsync(string guideKey, bool forceShow)
    {
        var behavior = App.GetService<IUserBehaviorReader, UserBehaviorProvider>();
        // The guide keys SuggestionViewModel picks (CloseGuideAsync's), each with its "shown" flag.
        var guides = new (string Key, bool Shown, Action MarkShown)[]
        {
            (StringTable.CachedString1657(), behavior.HasShownWallpaperGuide, () => behavior.HasShownWallpaperGuide = true),
            (StringTable.CachedString1658(), behavior.HasShownWallpaperMouseGuide, () => behavior.HasShownWallpaperMouseGuide = true),
            (StringTable.CachedString1659(), behavior.HasShownWallpaperMusicGuide, () => behavior.HasShownWallpaperMusicGuide = true),
            (StringTable.CachedString1660(), behavior.HasShownWallpaperCustomGuide, () => behavior.HasShownWallpaperCustomGuide = true),
            (StringTable.CachedString1661(), behavior.HasShownWallpaperTimeGuide, () => behavior.HasShownWallpaperTimeGuide = true),
            (StringTable.CachedString1662(), behavior.HasShownWallpaperMonitorGuide, () => behavior.HasShownWallpaperMonitorGuide = true),
            (StringTable.CachedString1663(), behavior.HasShownWallpaperCloudMusicGuide, () => behavior.HasShownWallpaperCloudMusicGuide = true),
            (StringTable.CachedString1664(), behavior.HasShownWallpaperGameGuide, () => behavior.HasShownWallpaperGameGuide = true),
            (StringTable.CachedString1665(), behavior.HasShownWallpaperHarmonizationGuide, () => behavior.HasShownWallpaperHarmonizationGuide = true),
        };
        foreach (var guide in guides)
        {
            if (guide.Key != guideKey) continue;
            if (guide.Shown && !forceShow) return Task.CompletedTask;
            Log.Information("Wallpaper guide {Key} shown (force: {Force})", guideKey, forceShow);
            guide.MarkShown();
        }
        return Task.CompletedTask;
    }
}

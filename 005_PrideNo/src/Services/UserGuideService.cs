using Serilog;

namespace PrideNo.Services;

/// <summary>
/// Shows the wallpaper guide for a guide key (SuggestionViewModel asks for it). The guide's
/// window/page is not in the repository, so the request is only logged.
/// </summary>
public class UserGuideService
{
    public Task ShowWallpaperGuideAsync(string guideKey, bool forceShow)
    {
        Log.Information("Wallpaper guide {Key} requested (force: {Force})", guideKey, forceShow);
        return Task.CompletedTask;
    }
}

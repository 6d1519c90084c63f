using Common.Rpc.Models;

namespace PrideNo.Events;

/// <summary>
/// Posted on the UI's event bus when the wallpaper process reports the applied wallpapers changed
/// (WallpaperServiceClient); Ids holds the applied wallpapers.
/// </summary>
public class WallpaperChangedEvent
{
    public ISet<ApplyedInformation> Ids { get; set; }
}

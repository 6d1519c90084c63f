/*
 * Event payload pairing previous and current wallpaper ids with a carousel wallpaper status.
 */
using Common.Rpc.Models;

using Newtonsoft.Json;

namespace Common.UI.Events;

public class CarouselWallpaperStatusChangedEvent
{
    public string LastWallpaperId;

    public string WallpaperId;

    public CarouselWallpaperStatus Status;
}

/*
 * Event payload naming, by its string Id, a carousel wallpaper to delete.
 */
namespace Common.UI.Events;

public class CarouselWallpaperDeleteEvent
{
    public string Id;
}

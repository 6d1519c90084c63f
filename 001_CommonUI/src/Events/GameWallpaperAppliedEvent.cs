/*
 * Describes an applied wallpaper by game, wallpaper identifier and two flags, preview and native.
 * The init-only properties can be set only while initializing.
 */
namespace Common.UI.Events
{
    public class GameWallpaperAppliedEvent
    {
        public string GameId { get; init; }
        public string GameName { get; init; }
        public bool IsPreview { get; init; }
        public string WallpaperId { get; init; }
        public bool IsNativeWallpaper { get; init; }
    }
}

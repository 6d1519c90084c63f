/*
 * Declares wallpaper-related classes. Two carry a single boolean set by their constructor in a
 * public field, while the other three are empty and convey nothing but their type.
 */
using System.Security.Principal;

namespace Common.UI.Events
{
    public class AutoWallpaperEvent
    {
        public bool visible;

        public AutoWallpaperEvent(bool visible)
        {
            this.visible = visible;
        }
    }

    public class AutoDownloadWallpaperEvent 
    {
    }
    public class ManulWallpaperEvent
    {
    }
    public class WallpaperChangeEvent
    {
        public bool set;

        public WallpaperChangeEvent(bool set)
        {
            this.set = set;
        }
    }

    public class RefreshCatogeryEvent
    {
    }
}

namespace PrideNo.Models
{
    /// <summary>A wallpaper id and the resolution chosen for it, as the web pages send them.</summary>
    public class WallpaperResolution
    {
        public string wallpaper;
        public string resolution;
    }
}

namespace PrideNo.Models;

/// <summary>The cached record of an HTML wallpaper apply (read by CheckCarouselStatus).</summary>
public class DesktopHtmlWallpaperApplyDto
{
    public string WallpaperId { get; set; }
}

using Windows.Graphics;

namespace Common.Interface;

/// <summary>
/// Cached pictures of the wallpapers, sized for the desktop they cover.
/// </summary>
public interface IConfigService
{
    /// <summary>Stores a copy of the picture scaled and cropped to the rectangle's size.</summary>
    Task CacheWallpaperThumbnail(string imagePath, RectInt32 rect);
}

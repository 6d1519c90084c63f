namespace Common.Interface;

/// <summary>
/// The screen-saver wallpaper's picture.
/// </summary>
public interface IScreenSaverService
{
    /// <summary>Caches the screen-saver wallpaper's picture at this size.</summary>
    Task RefreshScreenSaver(int width, int height);
}

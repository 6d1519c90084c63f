using Common.Interface;
using WallpaperRender.Models;

namespace WallpaperRender.Interface;

/// <summary>
/// The user's wallpaper settings and the layouts saved to restore at the next start.
/// </summary>
public interface IUserSettingsService
{
    ISettingsModel Settings { get; }

    /// <summary>The layouts saved to restore the wallpapers at the next start.</summary>
    List<IWallpaperLayoutModel> WallpaperLayout { get; }

    event EventHandler ChangedHandler;

    void Save();

    void Save<T>();

    void Load<T>();

    void LoadAll();
}

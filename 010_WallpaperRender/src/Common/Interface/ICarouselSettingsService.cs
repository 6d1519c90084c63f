using WallpaperRender.Models;

namespace Common.Interface;

/// <summary>
/// The carousel playlist, shared through one file by the server and the UI process.
/// </summary>
public interface ICarouselSettingsService
{
    event EventHandler ChangedHandler;

    Dictionary<string, string> CarouselWallpaperCover { get; set; }

    List<ICarouselWallpaperModel> CarouselWallpapers { get; }

    bool Running(string id);

    void Add(ICarouselWallpaperModel wallpaper);

    void Remove(string id);

    void LoadAll();

    void Save<T>();

    void Load<T>();
}

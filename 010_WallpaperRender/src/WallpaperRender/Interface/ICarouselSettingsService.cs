using Common.Interface;
using WallpaperRender.Models;

namespace WallpaperRender.Interface;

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

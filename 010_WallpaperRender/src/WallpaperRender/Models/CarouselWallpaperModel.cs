using Common.Consts;
using Common.Rpc.Models;

namespace WallpaperRender.Models;

/// <summary>
/// One entry of the carousel playlist, stored as JSON in the shared playlist file.
/// </summary>
public interface ICarouselWallpaperModel
{
    string Id { get; set; }
    string Path { get; set; }
    WallpaperType Type { get; set; }
    string Resolution { get; set; }
    string Cover { get; set; }
    CarouselWallpaperStatus Status { get; set; }
    int FailedCount { get; set; }
    bool UnAvailable { get; set; }
    string GameId { get; set; }
    string GameName { get; set; }
    string RestoreToken { get; set; }
    string RestoreUserId { get; set; }
}

public class CarouselWallpaperModel : ICarouselWallpaperModel
{
    public CarouselWallpaperModel()
    {
    }

    public CarouselWallpaperModel(string id, string path, WallpaperType type, string resolution, string cover)
    {
        Id = id;
        Path = path;
        Type = type;
        Resolution = resolution;
        Cover = cover;
    }

    public string Id { get; set; }
    public string Path { get; set; }
    public WallpaperType Type { get; set; }
    public string Resolution { get; set; }
    public string Cover { get; set; }
    public CarouselWallpaperStatus Status { get; set; }
    public int FailedCount { get; set; }
    public bool UnAvailable { get; set; }
    public string GameId { get; set; }
    public string GameName { get; set; }
    public string RestoreToken { get; set; }
    public string RestoreUserId { get; set; }
}

using Common.Consts;

namespace WallpaperRender.Models;

/// <summary>
/// The wallpaper's description as stored with it (id, type, files).
/// </summary>
public class WallpaperInfoModel
{
    public WallpaperInfoModel()
    {
    }

    public WallpaperInfoModel(WallpaperInfoModel info)
    {
        Id = info.Id;
        Title = info.Title;
        Desc = info.Desc;
        Author = info.Author;
        Contact = info.Contact;
        FileName = info.FileName;
        Preview = info.Preview;
        Thumbnail = info.Thumbnail;
        Type = info.Type;
        IsAbsolutePath = info.IsAbsolutePath;
        Resolution = info.Resolution;
        Retry = info.Retry;
    }

    public string? Id { get; set; }
    public string? Title { get; set; }
    public string? Desc { get; set; }
    public string? Author { get; set; }
    public string? Contact { get; set; }
    public string? FileName { get; set; }
    public string? Preview { get; set; }
    public string? Thumbnail { get; set; }
    public WallpaperType Type { get; set; }
    public bool IsAbsolutePath { get; set; }
    public string? Resolution { get; set; }
    public bool Retry { get; set; }
}

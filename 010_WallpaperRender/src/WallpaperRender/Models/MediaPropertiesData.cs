using System.Text.Json.Serialization;

namespace WallpaperRender.Models;

/// <summary>
/// Represents the media properties data.
/// </summary>
public sealed class MediaPropertiesData
{
    /// <summary>
    /// Gets the title of the media.
    /// </summary>
    public string Title { get; init; } = string.Empty;

    /// <summary>
    /// Gets the artist of the media.
    /// </summary>
    public string Artist { get; init; } = string.Empty;

    /// <summary>
    /// Gets the subtitle of the media.
    /// </summary>
    public string SubTitle { get; init; } = string.Empty;

    /// <summary>
    /// Gets the album title of the media.
    /// </summary>
    public string AlbumTitle { get; init; } = string.Empty;

    /// <summary>
    /// Gets the album artist of the media.
    /// </summary>
    public string AlbumArtist { get; init; } = string.Empty;

    /// <summary>
    /// Gets the genres of the media.
    /// </summary>
    public string Genres { get; init; } = string.Empty;

    /// <summary>
    /// Gets the content type of the media.
    /// </summary>
    public string ContentType { get; init; } = string.Empty;
}

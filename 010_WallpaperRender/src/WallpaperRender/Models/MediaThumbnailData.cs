using System.Text.Json.Serialization;

namespace WallpaperRender.Models;

/// <summary>
/// Represents the media thumbnail data.
/// </summary>
public sealed class MediaThumbnailData
{
    /// <summary>
    /// Gets the base64 encoded thumbnail.
    /// </summary>
    public string Thumbnail { get; init; } = string.Empty;

    /// <summary>
    /// Gets the primary color of the media icon.
    /// </summary>
    public string PrimaryColor { get; init; } = string.Empty;

    /// <summary>
    /// Gets the secondary color of the media icon.
    /// </summary>
    public string SecondaryColor { get; init; } = string.Empty;

    /// <summary>
    /// Gets the tertiary color of the media icon.
    /// </summary>
    public string TertiaryColor { get; init; } = string.Empty;

    /// <summary>
    /// Gets the text color of the media icon.
    /// </summary>
    public string TextColor { get; init; } = string.Empty;

    /// <summary>
    /// Gets the high contrast color of the media icon.
    /// </summary> 
    public string HighContrastColor { get; init; } = string.Empty;

}

using System.Text.Json.Serialization;

namespace WallpaperRender.Models;

/// <summary>
/// Represents the media status data.
/// </summary>
public sealed class MediaStatusData
{
    /// <summary>
    /// Gets a value indicating whether the retrieval of media data is enabled.
    /// </summary>
    public bool Enabled { get; init; }
}

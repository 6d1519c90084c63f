using System.Text.Json.Serialization;

namespace WallpaperRender.Models;

/// <summary>
/// Represents the media timeline data.
/// </summary>
public sealed class MediaTimelineData
{
    /// <summary>
    /// Gets the current timeline position of the media.
    /// </summary>
    public double Position { get; init; }

    /// <summary>
    /// Gets the timeline duration of the media.
    /// </summary>
    public double Duration { get; init; }
}

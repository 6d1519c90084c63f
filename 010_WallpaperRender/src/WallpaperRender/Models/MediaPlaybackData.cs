using System.Text.Json.Serialization;

namespace WallpaperRender.Models;

/// <summary>
/// Represents the media playback data.
/// </summary>
public sealed class MediaPlaybackData
{

    /// <summary>
    /// Gets the state of the <see cref="Windows.Media.Control.GlobalSystemMediaTransportControlsSessionPlaybackStatus"/>.
    /// </summary>
    public int State { get; init; } = 2;
}

using System.Text.Json.Serialization;

namespace WallpaperRender.Models;

/// <summary>
/// Represents a snapshot of the current media session state, including availability, ownership, revision, and update metadata.
/// </summary>
public sealed class MediaSnapshot
{
    /// <summary>
    /// Gets whether a current active media session source exists.
    /// This does not imply that playback is currently running.
    /// </summary>
    public bool IsSessionActive { get; init; }

    /// <summary>
    /// Gets the identifier of the session that produced this snapshot.
    /// Null when no media session is active.
    /// </summary>
    public string? OwnerSessionId { get; init; }

    /// <summary>
    /// Gets the status data of the media.
    /// </summary>
    public MediaStatusData Status { get; init; } = new() { Enabled = true };

    /// <summary>
    /// Gets the media properties.
    /// </summary>
    public MediaPropertiesData? Properties { get; init; }

    /// <summary>
    /// Gets the thumbnail data of the media.
    /// </summary>
    public MediaThumbnailData? Thumbnail { get; init; }

    /// <summary>
    /// Gets the playback data of the media.
    /// </summary>
    public MediaPlaybackData Playback { get; init; } = new();

    /// <summary>
    /// Gets the timeline data of the media.
    /// </summary>
    public MediaTimelineData Timeline { get; init; } = new();

    /// <summary>
    /// Gets the monotonically increasing version number of the current media session snapshot.
    /// The client uses this together with <see cref="OwnerSessionId"/> to determine
    /// whether the incoming snapshot is newer than the currently cached one.
    /// If the version is the same but <see cref="IsSessionActive"/> changes, the snapshot should still be accepted.
    /// </summary>
    public long Version { get; init; }

    /// <summary>
    /// Gets the UTC timestamp of the snapshot update.
    /// </summary>
    public DateTime LastUpdatedUtc { get; init; }
}

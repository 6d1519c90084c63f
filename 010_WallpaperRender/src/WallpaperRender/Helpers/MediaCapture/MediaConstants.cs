namespace WallpaperRender.Helpers.MediaCapture;

internal static class MediaConstants
{
    /// <summary>Value sent for a metadata field the session does not provide.</summary>
    public const string EmptyValue = "";

    public const string GenreListSeparator = ",";

    // Labels of a retried snapshot read, written only to the log.
    public const string SnapshotReasonSessionReadFailed = "session_read_failed";
    public const string SnapshotReasonSessionUnavailable = "session_unavailable";
    public const string SnapshotReasonMetadataEmpty = "metadata_empty";
    public const string SnapshotReasonMetadataEmptyAlbumOnly = "metadata_empty_album_only";
}

namespace WallpaperRender.Models;

/// <summary>
/// Playback state carried in <see cref="MediaPlaybackData.State"/>; 2 (Stopped) is the default
/// state of a snapshot.
/// </summary>
public enum PlaybackStatus
{
    Playing = 0,
    Paused = 1,
    Stopped = 2
}

namespace Common.Rpc.Models;

/// <summary>
/// State of the wallpaper carousel, sent to the UI as an int.
/// </summary>
public enum CarouselStatus
{
    None,
    Stopped,
    Started,
    Paused,
    Offline,
    Play
}

namespace Common.PlayBack;

/// <summary>
/// What starts wallpaper playback: a process, a window or audio output (see PlaybackTrigger's
/// fields).
/// </summary>
public enum PlaybackTriggerType
{
    Process,
    Window,
    Audio,
}

namespace Common.Consts;

/// <summary>
/// How a wallpaper's playback position is set: 从头开始播放 = play from the start.
/// </summary>
public enum PlaybackPosType
{
    从头开始播放,
}

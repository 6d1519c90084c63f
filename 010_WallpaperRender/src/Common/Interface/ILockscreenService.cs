namespace Common.Interface;

/// <summary>
/// The Windows lock-screen picture that follows the wallpaper.
/// </summary>
public interface ILockscreenService
{
    /// <summary>Shows the wallpaper's cached picture of this size on the lock screen.</summary>
    Task RefreshLockscreen(int width, int height);
}

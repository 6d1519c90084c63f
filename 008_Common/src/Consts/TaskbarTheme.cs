namespace Common.Consts;

/// <summary>
/// The user's choice for the lock screen: 动态壁纸锁屏 = the live wallpaper as lock screen,
/// 动态壁纸锁屏静态桌面 = the live wallpaper as lock screen with a static desktop.
/// </summary>
public enum TaskbarTheme
{
    动态壁纸锁屏,
    动态壁纸锁屏静态桌面,
}

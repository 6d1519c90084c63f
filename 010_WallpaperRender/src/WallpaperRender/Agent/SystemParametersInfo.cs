using Common.Helpers.Pinvoke;

namespace WallpaperRender.Agent;

/// <summary>
/// The desktop-picture call of Windows' SystemParametersInfo (the import is Common's NativeMethods).
/// </summary>
public static class SystemParametersInfo
{
    private const int SPI_SETDESKWALLPAPER = 20;
    private const int SPIF_UPDATEINIFILE = 0x01;
    private const int SPIF_SENDCHANGE = 0x02;

    /// <summary>
    /// Sets the Windows desktop picture, saved to the user profile and announced to all windows; an
    /// empty path removes the picture. Returns whether Windows accepted it.
    /// </summary>
    public static bool SetDesktopWallpaper(string path) =>
        NativeMethods.SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, path, SPIF_UPDATEINIFILE | SPIF_SENDCHANGE) != 0;
}

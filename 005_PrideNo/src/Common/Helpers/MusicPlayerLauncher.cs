using Serilog;

namespace Common.Helpers;

/// <summary>
/// Plain stand-in for the launcher of the companion music player, an outside program PrideNo starts
/// and signals (shown, bound after login, minimized/restored with the main window). Neither the
/// player nor the way it is reached is in the repository, so each request is only logged.
/// Internal to PrideNo: ElbeLix has its own MusicPlayerLauncher and imports Common.Helpers.
/// </summary>
internal static class MusicPlayerLauncher
{
    public static void LaunchAndShow(string entrance)
    {
        Log.Information("Music player launch requested from {Entrance}", entrance);
    }

    public static void BindingLoginSuccess()
    {
        Log.Information("Music player: login binding succeeded");
    }

    public static void SendMinimizeConditional()
    {
        Log.Debug("Music player: minimize with the main window");
    }

    public static void SendRestoreConditional()
    {
        Log.Debug("Music player: restore with the main window");
    }
}

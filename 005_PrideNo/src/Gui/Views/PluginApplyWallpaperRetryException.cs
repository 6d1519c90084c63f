namespace PrideNo.Gui.Views;

/// <summary>
/// Thrown by MainWindow.LaunchPlugin when the running plugin did not remove its wallpaper; its Data
/// carries the plugin information and arguments for a later attempt.
/// </summary>
public class PluginApplyWallpaperRetryException : Exception
{
}

namespace PrideNo.Gui.ViewModels;

/// <summary>
/// The editor's page keys (MainWindow.LaunchEditor). The key strings are not in the repository:
/// each is a placeholder made from its own name.
/// </summary>
public static class EditWallpaperViewModel
{
    public const string PAGE_KEY_LOCAL = nameof(PAGE_KEY_LOCAL);
}

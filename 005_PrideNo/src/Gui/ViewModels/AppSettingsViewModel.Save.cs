using WallpaperRender.Models;

namespace PrideNo.Gui.ViewModels;

public partial class AppSettingsViewModel
{
    /// <summary>Writes the changed settings to the settings file (as App does on exit).</summary>
    private void UpdateSettingsConfigFile() => _userSettingsService.Save<ISettingsModel>();
}

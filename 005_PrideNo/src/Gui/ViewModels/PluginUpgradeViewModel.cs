using Common.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace PrideNo.Gui.ViewModels
{
    /// <summary>
    /// State of the plugin upgrade page (PluginUpgradePage), written by MainWindow from
    /// PluginsUpgradeService progress: the engine player upgrade's state (its progress timer, texts
    /// and views) and the plugin being upgraded.
    /// </summary>
    public partial class PluginUpgradeViewModel : EnginePlayerUpgradeViewModel
    {
        [ObservableProperty]
        private PluginInformation? _pluginInfo;
    }
}

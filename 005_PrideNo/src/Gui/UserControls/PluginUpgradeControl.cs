using Common.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.UserControls;

/// <summary>
/// The body of the plugin-upgrade dialog: the new version's description. The main window reuses one
/// control and replaces <see cref="PluginInfo"/>.
/// </summary>
public sealed partial class PluginUpgradeControl : UserControl
{
    private readonly TextBlock description = new() { TextWrapping = TextWrapping.Wrap };
    private PluginUpgradeInformation pluginInfo;

    public PluginUpgradeControl()
    {
        Content = description;
    }

    public PluginUpgradeInformation PluginInfo
    {
        get => pluginInfo;
        set
        {
            pluginInfo = value;
            description.Text = value?.VersionDescription ?? string.Empty;
        }
    }
}

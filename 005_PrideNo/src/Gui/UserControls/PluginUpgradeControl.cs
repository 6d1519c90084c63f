using Common.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.UserControls;

/// <summary>
/// The body of the plugin-upgrade dialog: the plugin's upgrade notes. The main window reuses one
/// control and replaces <see cref="PluginInfo"/>.
/// </summary>
public sealed partial class PluginUpgradeControl : UserControl
{
    private readonly TextBlock description = new() { TextWrapping = TextWrapping.Wrap };
    private PluginInformation pluginInfo;

    public PluginUpgradeControl()
    {
        Content = description;
    }

    public PluginInformation PluginInfo
    {
        get => pluginInfo;
        set
        {
            pluginInfo = value;
            description.Text = value?.PluginDisplayName ?? string.Empty;
        }
    }
}

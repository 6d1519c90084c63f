using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using PrideNo.Gui.ViewModels;

namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// A plugin's upgrade result, shown by the main window in a page dialog; the main window fills
/// the shared <see cref="PluginUpgradeViewModel"/> before showing it.
/// </summary>
public sealed partial class PluginUpgradePage : Page
{
    public PluginUpgradePage()
    {
        var viewModel = App.GetService<PluginUpgradeViewModel>();
        DataContext = viewModel;
        Content = new TextBlock { Text = viewModel.SuccessText ?? string.Empty, TextWrapping = TextWrapping.Wrap };
    }
}

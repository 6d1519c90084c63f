using Microsoft.UI.Xaml.Controls;
using PrideNo.Gui.ViewModels;

namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// The client's settings (navigation parameter: optional query of the settings link).
/// </summary>
public sealed partial class AppSettingsPage : Page
{
    public AppSettingsPage()
    {
        DataContext = App.GetService<AppSettingsViewModel>();
        Content = new ScrollViewer();
    }
}

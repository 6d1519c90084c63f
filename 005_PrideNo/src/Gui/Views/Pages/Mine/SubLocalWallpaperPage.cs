using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using PrideNo.Gui.ViewModels;

namespace PrideNo.Gui.Views.Pages.Mine;

/// <summary>
/// "Local wallpapers" tab of <see cref="MineWallpaperPage"/> (navigation parameter: its view model):
/// each import with its cover and name, set as desktop or screensaver, its properties, closed.
/// </summary>
public sealed partial class SubLocalWallpaperPage : Page
{
    public SubLocalWallpaperPage()
    {
        InitializeComponent();
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        if (e.Parameter is SubLocalWallpaperViewModel viewModel)
        {
            DataContext = viewModel;
        }
        base.OnNavigatedTo(e);
    }
}

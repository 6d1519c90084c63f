using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using PrideNo.Gui.ViewModels;

namespace PrideNo.Gui.Views.Pages.Mine;

/// <summary>
/// "Local wallpapers" tab of <see cref="MineWallpaperPage"/> (navigation parameter: its view model).
/// </summary>
public sealed partial class SubLocalWallpaperPage : Page
{
    private readonly GridView gridView = new();

    public SubLocalWallpaperPage()
    {
        Content = gridView;
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        if (e.Parameter is SubLocalWallpaperViewModel viewModel)
        {
            DataContext = viewModel;
            gridView.ItemsSource = viewModel.LoadingCollection;
        }
        base.OnNavigatedTo(e);
    }
}

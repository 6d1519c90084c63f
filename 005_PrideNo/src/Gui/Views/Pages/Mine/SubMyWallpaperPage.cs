using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using PrideNo.Gui.ViewModels;

namespace PrideNo.Gui.Views.Pages.Mine;

/// <summary>
/// "My wallpapers" tab of <see cref="MineWallpaperPage"/> (navigation parameter: its view model).
/// </summary>
public sealed partial class SubMyWallpaperPage : Page
{
    private readonly GridView gridView = new();

    public SubMyWallpaperPage()
    {
        Content = gridView;
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        if (e.Parameter is SubMineWallpaperViewModel viewModel)
        {
            DataContext = viewModel;
            gridView.ItemsSource = viewModel.LoadingCollection;
        }
        base.OnNavigatedTo(e);
    }
}

using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using PrideNo.Gui.ViewModels;
using PrideNo.Services;

namespace PrideNo.Gui.Views.Pages.Mine;

/// <summary>
/// "My wallpapers" tab of <see cref="MineWallpaperPage"/> (navigation parameter: its view model):
/// the obtained wallpapers; a click opens a wallpaper's detail.
/// </summary>
public sealed partial class SubMyWallpaperPage : Page
{
    public SubMyWallpaperPage()
    {
        InitializeComponent();
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        if (e.Parameter is SubMineWallpaperViewModel viewModel)
        {
            DataContext = viewModel;
        }
        base.OnNavigatedTo(e);
    }

    /// <summary>A wallpaper of a list clicked: its detail page (the production lists use it too).</summary>
    internal static void OpenWallpaperDetail(object sender, ItemClickEventArgs e)
    {
        if (e.ClickedItem is WallpaperItemViewModel item)
        {
            App.GetService<MainRouterService>().GotoWallpaperDetailPage(item.WallpaperInfo.Id);
        }
    }
}

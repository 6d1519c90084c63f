using System.Collections.Generic;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using PrideNo.Services;

namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// One wallpaper's detail (navigation parameter: a <see cref="DetailParam"/>); its view model comes
/// from <see cref="WallpaperManageService"/>, which keeps one per wallpaper id.
/// </summary>
public sealed partial class WallpaperDetailPage : Page
{
    public record DetailParam(string Id, Dictionary<string, string> Query);

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        if (e.Parameter is DetailParam param)
        {
            DataContext = App.GetService<WallpaperManageService>().GetWallpaperDetailViewModel(param.Id);
        }
        base.OnNavigatedTo(e);
    }
}

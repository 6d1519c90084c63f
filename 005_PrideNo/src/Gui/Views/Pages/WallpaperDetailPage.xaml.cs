using System.Collections.Generic;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using PrideNo.Gui.ViewModels;
using PrideNo.Helpers;
using PrideNo.Models;
using PrideNo.Net;
using PrideNo.Services;

namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// One wallpaper's detail (navigation parameter: a <see cref="DetailParam"/>); its view model comes
/// from <see cref="WallpaperManageService"/>, which keeps one per wallpaper id. The wallpaper itself
/// is fetched by id and shown through a <see cref="WallpaperItemViewModel"/>; the commands that act on
/// it get it as their parameter.
/// </summary>
public sealed partial class WallpaperDetailPage : Page
{
    public record DetailParam(string Id, Dictionary<string, string> Query);

    private WallpaperDetailViewModel? viewModel;
    private WallpaperInfo? wallpaper;

    public WallpaperDetailPage()
    {
        InitializeComponent();
        ResourceExtensions.LocalizeContent(InUseBox, ApplyDesktopButton, ApplyLockScreenButton, ScreenSaverButton, CarouselButton,
            CancelCarouselButton, PreviewButton, DesktopPreviewButton, LockScreenPreviewButton, SendToPhoneButton, PropertyButton,
            DownloadButton, DownloadCurrentButton, PreCheckDownloadButton, CancelDownloadButton, OpenFolderButton, OpenFileButton, CopyInfoButton, CopyIdButton);
    }

    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        if (e.Parameter is not DetailParam param) return;
        viewModel = App.GetService<WallpaperManageService>().GetWallpaperDetailViewModel(param.Id);
        var res = await App.GetService<EngineClient>().GetWallpaper(param.Id);
        if (!res.IsSuccess || res.Data == null)
        {
            ToastsHelper.ShowMainError(res.ErrMsg);
            return;
        }
        // The commands are offered once the wallpaper they act on is here.
        wallpaper = res.Data;
        InfoPanel.DataContext = new WallpaperItemViewModel(wallpaper);
        foreach (var button in new[] { ApplyDesktopButton, ApplyLockScreenButton, DownloadCurrentButton, PreCheckDownloadButton, CopyInfoButton, CopyIdButton })
        {
            button.CommandParameter = wallpaper;
        }
        DataContext = viewModel;
    }

    private async void OnScreenSaverClick(object sender, RoutedEventArgs e)
    {
        if (viewModel == null || wallpaper == null) return;
        var result = await viewModel.SetScreenSaverAsync(wallpaper);
        await App.GetService<MainWindow>().ShowResultMessageDialog(result.ErrMsg, result.ErrorType, viewModel.Entrance);
    }

    private void OnPropertyClick(object sender, RoutedEventArgs e)
    {
        _ = viewModel?.DoShowWallpaperPropertyAsync();
    }
}

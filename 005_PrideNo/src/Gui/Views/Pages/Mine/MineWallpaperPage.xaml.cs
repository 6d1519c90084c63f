/*
 * Shows a two-tab selector bar that swaps a frame between a personal wallpaper sub-page and a
 * local wallpaper sub-page. Each tab's view model is created on first visit and kept for the
 * page's lifetime. The import button runs the local import flow with the local view model and, on
 * success, moves the selector to the local tab, which in turn navigates the frame.
 */
using PrideNo.Extensions;
using PrideNo.Gui.ViewModels;
using PrideNo.Helpers;
using PrideNo.Interface;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.Views.Pages.Mine;

public sealed partial class MineWallpaperPage : Page, IVisitorRequired
{
    /// <summary>
    /// Kept after creation, so returning to a tab hands the same view model back to the frame.
    /// </summary>
    SubMineWallpaperViewModel? subMineWallpaperViewModel;
    SubLocalWallpaperViewModel? subLocalWallpaperViewModel;

    public MineWallpaperPage()
    {
        InitializeComponent();
        // Nothing is selected at first: the first tab opens with the page.
        modeSelectorBar.SelectedItem = modeSelectorBar.Items[0];
    }

    ~MineWallpaperPage()
    {
        Serilog.Log.Debug($"MineWallpaperPage.~MineWallpaperPage()");
    }

    private void OnSelectorBarSelectionChanged(SelectorBar sender, SelectorBarSelectionChangedEventArgs args)
    {
        SelectorBarItem selectedItem = sender.SelectedItem;
        int currentSelectedIndex = sender.Items.IndexOf(selectedItem);

        // An index of -1 (no selection) or any index past 1 leaves the frame where it is.
        switch (currentSelectedIndex)
        {
            case 0:
                subMineWallpaperViewModel ??= new();
                contentFrame.Navigate(typeof(SubMyWallpaperPage), subMineWallpaperViewModel);
                break;
            case 1:
                subLocalWallpaperViewModel ??= new();
                contentFrame.Navigate(typeof(SubLocalWallpaperPage), subLocalWallpaperViewModel);
                break;
        }
    }

    private async void OnImportButtonClicked(object sender, RoutedEventArgs e)
    {
        // Disposed only when the method returns, after the awaited import has finished.
        using var preventer = new DoubleClickPreventer(sender);

        App.GetService<Common.Services.SensorsReporter>().Track("ClickWallpaperAddLocal", null);

        bool imported = await LocalImportHelper.StartImportFlowAsync(subLocalWallpaperViewModel!, "local_page");

        // Selecting the second item raises the selection handler, which navigates to the local
        // sub-page; the checks skip this when that tab is missing or already shown.
        if (imported && modeSelectorBar.Items.Count > 1 && modeSelectorBar.SelectedItem != modeSelectorBar.Items[1])
        {
            modeSelectorBar.SelectedItem = modeSelectorBar.Items[1];
        }
    }
}

using System;
using Common.Rpc.Models;
using Common.Services;
using Microsoft.UI.Xaml.Controls;
using PrideNo.Gui.ViewModels;
using WallpaperRender.Interface;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using PrideNo.Gui.Views.Pages;
using Windows.Graphics;

namespace PrideNo.Gui.Views;

/// <summary>
/// Members the main window's other parts call and no file declares.
/// </summary>
public sealed partial class MainWindow
{
    /// <summary>The window's own clean-up when it goes away: its child windows are closed once.</summary>
    private void RealClose()
    {
        if (_isExiting) return;
        _isExiting = true;
        _propertiesConfigWindow?.Close();
        _applyWindow?.Close();
        _upgradeWindow?.Close();
        previewWindow?.Close();
        _previewWindow?.Close();
        _guideWindow?.Close();
        _logWindow?.Close();
    }

    /// <summary>Lays the title bar out again (insets and passthrough regions).</summary>
    private void RefreshWindowLayout()
    {
        OnTitleBarLayoutChanged(this, EventArgs.Empty);
    }

    private void RefreshLayoutOnIdle()
    {
        RefreshWindowLayout();
    }

    /// <summary>The given rectangles (physical pixels) become the title bar's drag region.</summary>
    private void SetDragRegion(RectInt32[] rects)
    {
        InputNonClientPointerSource.GetForWindowId(AppWindow.Id).SetRegionRects(NonClientRegionKind.Caption, rects);
    }

    /// <summary>Back to the index page with an empty page history.</summary>
    private async void ReloadIndex()
    {
        await NavigateToPage(typeof(IndexPage), null);
        AbkframeNav.BackStack.Clear();
    }

    /// <summary>The web page asked to close: leave it.</summary>
    private async void WebViewPage_CloseHandler(object? sender, EventArgs e)
    {
        if (AbkframeNav.CanGoBack)
            AbkframeNav.GoBack();
        else
            await NavigateToPage(typeof(IndexPage), null);
    }

    /// <summary>Empties the search boxes.</summary>
    private void ClearSearch()
    {
        TopSearchTextInput.Text = string.Empty;
        SearchResultTextInput.Text = string.Empty;
    }

    /// <summary>The window's XAML side: its root element, its content and its UI-thread dispatcher.</summary>
    private XamlParts Xaml => new(AbkRootGrid, Content, DispatcherQueue);

    private sealed record XamlParts(FrameworkElement Root, UIElement Content, DispatcherQueue Dispatcher);

    /// <summary>The editor plugin, as the plugin constants name it (LaunchEditor starts it).</summary>
    private static PluginInformation EditorPluginInfo => new(Common.Constants.Plugins.EvsaRiaEditorName,
        Common.Constants.Plugins.EvsaRiaEditorDisplayName, Common.Constants.Plugins.EvsaRiaEditorPackageName,
        Common.Constants.Plugins.EvsaRiaEditorLauncherProcessName, Common.Constants.Plugins.EvsaRiaEditorDefaultArgs);

    /// <summary>The signed-in user's view model (its UserId is the current user's id).</summary>
    private static UserViewModel GetCurrentUser() => App.GetService<UserViewModel>();

    /// <summary>The user settings the window reads (SettingService.Settings).</summary>
    private static IUserSettingsService SettingService => App.GetService<IUserSettingsService>();

    /// <summary>Template part name of the search button inside the search boxes (not in the repository: a placeholder from its name).</summary>
    private const string SearchButtonElementName = nameof(SearchButtonElementName);

    /// <summary>Plugin upgrade progress from the server process's common service, handed on to PluginUpgradeHandle's listener.</summary>
    private event EventHandler<PluginUpgradeInformation>? PluginUpgradeProgressChanged;

    private void OnPluginUpgradeProgressChanged(object? sender, PluginUpgradeInformation e) => PluginUpgradeProgressChanged?.Invoke(sender, e);

    /// <summary>The side navigation's items, each by its kind: the index page, the productions, the personal page, feedback and settings.</summary>
    private void AbkNavigationView_ItemInvoked(NavigationView sender, NavigationViewItemInvokedEventArgs args)
    {
        var item = args.InvokedItemContainer;
        if (item == WPBSearchKindItem) WPBOnClick(item, EventArgs.Empty);
        else if (item == WPBProductionsKindItem) GotoProduction(item, EventArgs.Empty);
        else if (item == WPBFeatureKindItem) BtnOnPersonalHomeTapped(item, EventArgs.Empty);
        else if (item == WPBFeedbackKindItem) FeedbackBtn_OnClick(item, null);
        else if (item == WPBSettingKindItem) ClearData();
    }

    /// <summary>The title bar's minimise button.</summary>
    private void MinusButtonOnClick(object sender, RoutedEventArgs e)
    {
        (AppWindow.Presenter as Microsoft.UI.Windowing.OverlappedPresenter)?.Minimize();
        OnWindowMinimized();
    }

    /// <summary>The choose-screen dialog's confirm: saves the screens chosen in its view model.</summary>
    private void _chooseScreenDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        if (((FrameworkElement)sender.Content).DataContext is ChooseScreenViewModel vm)
            vm.SaveDisplayConfigs(vm.SelectedDisplayConfig == 1, vm.SelectedDisplay, false, false);
    }
}

using System;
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
        apc?.Close();
        _applyWindow?.Close();
        apD?.Close();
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
}

using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using PrideNo.Services;
using PrideNo.Webview;

namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// A page that shows one web address (the navigation parameter, when it is an absolute URL) in a
/// web view from <see cref="WebviewManagerService"/>: the bridge answers the page's scripts, deep
/// links go to the router, and the page's close request raises <see cref="CloseHandler"/>.
/// </summary>
public partial class WebLinkPage : Page
{
    public EventHandler? CloseHandler;

    private WebViewWrapper? wrapper;
    private Uri? source;

    public WebLinkPage()
    {
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    /// <summary>The address shown when the navigation brings none.</summary>
    protected virtual string? DefaultUrl => null;

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        source = Uri.TryCreate(e.Parameter as string ?? DefaultUrl, UriKind.Absolute, out var uri) ? uri : null;
        if (source is not null && wrapper?.GetWebview() is { } webview)
        {
            webview.Source = source;
        }
        base.OnNavigatedTo(e);
    }

    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        wrapper ??= await App.GetService<WebviewManagerService>().GetWebViewWrapper();
        wrapper.GetMsgHandler().RegisterHandler(WebviewBridgeMsgHandler.CommonClose, (_, _) => CloseHandler?.Invoke(this, EventArgs.Empty));
        var webview = wrapper.GetWebview();
        Content = webview;
        if (source is not null && webview is not null)
        {
            webview.Source = source;
        }
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        // The view goes back to the pool (its page blanked) once the page leaves the tree.
        Content = null;
        App.GetService<WebviewManagerService>().RecycleWebView(wrapper);
        wrapper = null;
    }

    public bool CanGoBack() => wrapper?.GetWebview()?.CanGoBack == true;

    public void GoBack() => wrapper?.GetWebview()?.GoBack();
}

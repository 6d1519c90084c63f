using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using PrideNo.Interface;

namespace PrideNo.Gui.Views.Pages.Web;

/// <summary>
/// A web address shown inside the main window (navigation parameter: the url). The main window
/// listens to <see cref="CloseHandler"/> to leave the page when the web content asks to close.
/// </summary>
public sealed partial class WebViewPage : Page, IPageBack
{
    public EventHandler? CloseHandler;

    private readonly WebView2 webview = new();

    public WebViewPage()
    {
        Content = webview;
        Unloaded += (_, _) => webview.Close();
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        if (e.Parameter is string url && Uri.TryCreate(url, UriKind.Absolute, out var uri))
        {
            webview.Source = uri;
        }
        base.OnNavigatedTo(e);
    }

    public bool CanGoBack() => webview.CanGoBack;

    public void GoBack() => webview.GoBack();
}

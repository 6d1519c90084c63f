using System;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// A page that shows one web address in a WebView2: the navigation parameter, when it is an absolute URL.
/// </summary>
public partial class WebLinkPage : Page
{
    private readonly WebView2 webview = new();

    public WebLinkPage()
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
}

using System;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// The feedback form (navigation parameter: its web address, or null).
/// </summary>
public sealed partial class FeedbackPage : Page
{
    private readonly WebView2 webview = new();

    public FeedbackPage()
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

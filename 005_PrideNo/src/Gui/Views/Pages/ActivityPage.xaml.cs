/*
 * Hosts a WebView2 that shows either the address passed as the navigation parameter or the
 * resolved "RatingUrl" string. OnNavigatedTo stores the address, and OnLoaded builds the shared
 * environment, applies settings and loads it. A page that is already loaded reloads the view
 * directly on a later navigation. Deeplink addresses are cancelled and handed to MainRouterService
 * instead, and the view is made visible half a second after each finished navigation.
 */
using System;
using System.Threading.Tasks;
using PrideNo.Helpers;
using PrideNo.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Web.WebView2.Core;
using Serilog;
using Common.Helpers;

namespace PrideNo.Gui.Views.Pages;
public sealed partial class ActivityPage : Page
{
    public EventHandler? CloseHandler;
    private string? url;
    public ActivityPage()
    {
        InitializeComponent();
        this.Loaded += OnLoaded;
        this.Unloaded += ActivityPage_Unloaded;
    }

    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        var environment = await WebView2Helper.GetEnviroment();
        // Awaited so that the settings update and the source below act on an initialised core.
        await webview.EnsureCoreWebView2Async(environment);


        WebView2Helper.UpdateSettings(webview);
        webview.Source = new Uri(url ?? Strings.ResolveString("RatingUrl"));

        webview.NavigationCompleted += Webview_NavigationCompleted;
        webview.NavigationStarting += Webview_NavigationStarting;
    }


    private void Webview_NavigationStarting(WebView2 sender, CoreWebView2NavigationStartingEventArgs args)
    {
        var url2 = args.Uri;
        Log.Information(Strings.ResolveString("NavigatedTo") + url2);

        // Deeplinks never load in the view; the router handles them instead.
        if (UriHelper.IsDeeplink(url2))
        {
            args.Cancel = true;
            App.GetService<MainRouterService>().NavigateTo(url2);
        }
    }

    private async void Webview_NavigationCompleted(WebView2 sender, CoreWebView2NavigationCompletedEventArgs args)
    {
        await Task.Delay(500);
        webview.Visibility = Visibility.Visible;
    }

    private void ActivityPage_Unloaded(object sender, RoutedEventArgs e)
    {
        webview.Close();
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        // Before the page has loaded, only url is stored and OnLoaded picks it up. A parameter
        // that is not a string becomes null and falls back to "RatingUrl".
        url = e.Parameter as string;
        if (IsLoaded)
        {
            webview.Source = new Uri(url ?? Strings.ResolveString("RatingUrl"));
        }

        base.OnNavigatedTo(e);
    }

    public bool CanGoBack()
    {
        return webview.CanGoBack;
    }

    public void GoBack()
    {
        webview.GoBack();
    }
}

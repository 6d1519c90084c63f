// Written by hand in place of what the XAML compiler generates from OutWebViewPage.xaml (the compiler runs only
// on Windows): load the markup, set the x:Name fields, attach the handlers.
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.Views.Pages;

public sealed partial class OutWebViewPage
{
    private WebView2 WebView;
    private bool _contentLoaded;

    public void InitializeComponent()
    {
        if (_contentLoaded) return;
        _contentLoaded = true;
        Application.LoadComponent(this, new Uri("ms-appx:///src/Gui/Views/Pages/OutWebViewPage.xaml"));
        WebView = (WebView2)FindName(nameof(WebView));
        WebView.NavigationCompleted += WebView_NavigationCompleted;
        WebView.NavigationStarting += WebView_NavigationStarting;
    }
}

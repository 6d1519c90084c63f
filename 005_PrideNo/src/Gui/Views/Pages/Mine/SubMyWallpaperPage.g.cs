// Written by hand in place of what the XAML compiler generates from SubMyWallpaperPage.xaml (the compiler runs
// only on Windows): load the markup, set the x:Name fields, attach the item click.
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.Views.Pages.Mine;

public sealed partial class SubMyWallpaperPage
{
    private GridView gridView;
    private bool _contentLoaded;

    public void InitializeComponent()
    {
        if (_contentLoaded) return;
        _contentLoaded = true;
        Application.LoadComponent(this, new Uri("ms-appx:///src/Gui/Views/Pages/Mine/SubMyWallpaperPage.xaml"));
        gridView = (GridView)FindName(nameof(gridView));
        gridView.ItemClick += OpenWallpaperDetail;
    }
}

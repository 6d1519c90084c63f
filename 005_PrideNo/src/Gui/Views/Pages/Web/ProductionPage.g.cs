// Written by hand in place of what the XAML compiler generates from ProductionPage.xaml (the compiler runs only
// on Windows): load the markup, set the x:Name fields, attach the events.
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using PrideNo.Gui.Views.Pages.Mine;

namespace PrideNo.Gui.Views.Pages.Web;

public sealed partial class ProductionPage
{
    private ComboBox launchTypeBox;
    private ComboBox wallpaperTypeBox;
    private ComboBox rankTypeBox;
    private GridView gridView;
    private bool _contentLoaded;

    public void InitializeComponent()
    {
        if (_contentLoaded) return;
        _contentLoaded = true;
        Application.LoadComponent(this, new Uri("ms-appx:///src/Gui/Views/Pages/Web/ProductionPage.xaml"));
        launchTypeBox = (ComboBox)FindName(nameof(launchTypeBox));
        wallpaperTypeBox = (ComboBox)FindName(nameof(wallpaperTypeBox));
        rankTypeBox = (ComboBox)FindName(nameof(rankTypeBox));
        gridView = (GridView)FindName(nameof(gridView));
        launchTypeBox.SelectionChanged += OnFilterChanged;
        wallpaperTypeBox.SelectionChanged += OnFilterChanged;
        rankTypeBox.SelectionChanged += OnFilterChanged;
        gridView.ItemClick += SubMyWallpaperPage.OpenWallpaperDetail;
    }
}

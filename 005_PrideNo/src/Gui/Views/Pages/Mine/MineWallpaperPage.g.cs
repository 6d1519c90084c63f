// Written by hand in place of what the XAML compiler generates from MineWallpaperPage.xaml (the compiler runs only
// on Windows): load the markup, set the x:Name fields, attach the handlers.
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.Views.Pages.Mine;

public sealed partial class MineWallpaperPage
{
    private SelectorBar modeSelectorBar;
    private Frame contentFrame;
    private bool _contentLoaded;

    public void InitializeComponent()
    {
        if (_contentLoaded) return;
        _contentLoaded = true;
        Application.LoadComponent(this, new Uri("ms-appx:///src/Gui/Views/Pages/Mine/MineWallpaperPage.xaml"));
        modeSelectorBar = (SelectorBar)FindName(nameof(modeSelectorBar));
        contentFrame = (Frame)FindName(nameof(contentFrame));
        modeSelectorBar.SelectionChanged += OnSelectorBarSelectionChanged;
        // The import button has no x:Name: it is the selector bar's sibling in the top row.
        var importButton = (Button)((Grid)modeSelectorBar.Parent).Children[1];
        importButton.Click += OnImportButtonClicked;
    }
}

// Written by hand in place of what the XAML compiler generates from IndexPage.xaml (the compiler runs only
// on Windows): load the markup, set the x:Name fields, attach the handlers.
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.Views.Pages;

public sealed partial class IndexPage
{
    private Grid _mainGrid;
    private TabView _mainTabView;
    private bool _contentLoaded;

    public void InitializeComponent()
    {
        if (_contentLoaded) return;
        _contentLoaded = true;
        Application.LoadComponent(this, new Uri("ms-appx:///src/Gui/Views/Pages/IndexPage.xaml"));
        _mainGrid = (Grid)FindName(nameof(_mainGrid));
        _mainTabView = (TabView)FindName(nameof(_mainTabView));
        _mainGrid.PreviewKeyDown += _mainGrid_PreviewKeyDown;
        _mainTabView.SelectionChanged += _mainTabView_SelectionChanged;
    }
}

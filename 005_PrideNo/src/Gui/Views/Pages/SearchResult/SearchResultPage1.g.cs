// Written by hand in place of what the XAML compiler generates from SearchResultPage1.xaml (the compiler
// runs only on Windows): load the markup, set the x:Name fields, attach the page's handlers.
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.Views.Pages.SearchResult;

public sealed partial class SearchResultPage1
{
    private Button UserBackwardButton;
    private Button UserForwardButton;
    private ListView UserList;
    private GridView WallpaperGrid;
    private Button RetryButton;
    private Button SuggestionButton;
    private GridView SuggestionGrid;
    private bool _contentLoaded;

    public void InitializeComponent()
    {
        if (_contentLoaded) return;
        _contentLoaded = true;
        Application.LoadComponent(this, new Uri("ms-appx:///src/Gui/Views/Pages/SearchResult/SearchResultPage1.xaml"));
        UserBackwardButton = (Button)FindName(nameof(UserBackwardButton));
        UserForwardButton = (Button)FindName(nameof(UserForwardButton));
        UserList = (ListView)FindName(nameof(UserList));
        WallpaperGrid = (GridView)FindName(nameof(WallpaperGrid));
        RetryButton = (Button)FindName(nameof(RetryButton));
        SuggestionButton = (Button)FindName(nameof(SuggestionButton));
        SuggestionGrid = (GridView)FindName(nameof(SuggestionGrid));
        UserList.ItemClick += OnUserClick;
        WallpaperGrid.ItemClick += OnWallpaperClick;
        SuggestionGrid.ItemClick += OnWallpaperClick;
    }
}

// Written by hand in place of what the XAML compiler generates from SearchPage.xaml (the compiler runs
// only on Windows): load the markup, set the x:Name fields, attach the page's handlers.
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.Views.Pages;

public sealed partial class SearchPage
{
    private ListView HistoryList;
    private Button ClearHistoryButton;
    private GridView HotKeywordList;
    private bool _contentLoaded;

    public void InitializeComponent()
    {
        if (_contentLoaded) return;
        _contentLoaded = true;
        Application.LoadComponent(this, new Uri("ms-appx:///src/Gui/Views/Pages/SearchPage.xaml"));
        HistoryList = (ListView)FindName(nameof(HistoryList));
        ClearHistoryButton = (Button)FindName(nameof(ClearHistoryButton));
        HotKeywordList = (GridView)FindName(nameof(HotKeywordList));
        HistoryList.ItemClick += OnHistoryClick;
        ClearHistoryButton.Click += OnClearHistoryClick;
        HotKeywordList.ItemClick += OnHotKeywordClick;
    }
}

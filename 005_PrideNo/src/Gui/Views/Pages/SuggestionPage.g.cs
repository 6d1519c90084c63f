// Written by hand in place of what the XAML compiler generates from SuggestionPage.xaml (the compiler runs
// only on Windows): load the markup, set the x:Name fields, attach the page's handlers.
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;

namespace PrideNo.Gui.Views.Pages;

public sealed partial class SuggestionPage
{
    private GridView WallpaperGrid;
    private Button ShowGuideButton;
    private Button CloseGuideButton;
    private ListView BannerList;
    private ListView SmallBannerList;
    private ListView MiddleBannerList;
    private ListView RankList;
    private Button RetryBannerButton;
    private StackPanel FilterRow;
    private ToggleButton FiltersToggle;
    private StackPanel FilterPanel;
    private Button ResetFiltersButton;
    private Button RetryButton;
    private bool _contentLoaded;

    public void InitializeComponent()
    {
        if (_contentLoaded) return;
        _contentLoaded = true;
        Application.LoadComponent(this, new Uri("ms-appx:///src/Gui/Views/Pages/SuggestionPage.xaml"));
        WallpaperGrid = (GridView)FindName(nameof(WallpaperGrid));
        ShowGuideButton = (Button)FindName(nameof(ShowGuideButton));
        CloseGuideButton = (Button)FindName(nameof(CloseGuideButton));
        BannerList = (ListView)FindName(nameof(BannerList));
        SmallBannerList = (ListView)FindName(nameof(SmallBannerList));
        MiddleBannerList = (ListView)FindName(nameof(MiddleBannerList));
        RankList = (ListView)FindName(nameof(RankList));
        RetryBannerButton = (Button)FindName(nameof(RetryBannerButton));
        FilterRow = (StackPanel)FindName(nameof(FilterRow));
        FiltersToggle = (ToggleButton)FindName(nameof(FiltersToggle));
        FilterPanel = (StackPanel)FindName(nameof(FilterPanel));
        ResetFiltersButton = (Button)FindName(nameof(ResetFiltersButton));
        RetryButton = (Button)FindName(nameof(RetryButton));
        WallpaperGrid.ItemClick += OnWallpaperClick;
        WallpaperGrid.ContainerContentChanging += OnWallpaperContainerChanging;
        BannerList.ItemClick += OnBannerClick;
        SmallBannerList.ItemClick += OnBannerClick;
        MiddleBannerList.ItemClick += OnBannerClick;
        RankList.ItemClick += OnRankClick;
        ShowGuideButton.Click += OnShowGuideClick;
        CloseGuideButton.Click += OnCloseGuideClick;
        FiltersToggle.Click += OnFiltersToggleClick;
        ResetFiltersButton.Click += OnResetFiltersClick;
    }
}

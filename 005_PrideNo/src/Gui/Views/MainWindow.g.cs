// Written by hand in place of what the XAML compiler generates from MainWindow.xaml (the compiler
// runs only on Windows): load the markup, set the x:Name fields the code uses, attach the events
// the markup names, and fill what the markup bound with x:Bind.
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using PrideNo.Gui.Controls;
using PrideNo.Gui.ViewModels;
using PrideNo.Gui.Views.Pages;

namespace PrideNo.Gui.Views;

public sealed partial class MainWindow
{
    private Grid AbkRootGrid;
    private Frame AbkframeNav;
    private Border TopDarkOverlay;
    private AbkImageButton WPBLogoImageBtn;
    private Border SearchBarHolder;
    private AbkImageButton TopSearchBtn;
    private PopTextboxWithFavorite TopSearchTextInput;
    private Border SearchPopup;
    private StackPanel SearchResultPanel;
    private ListView HotWordList;
    private CustomGridView HistoryGridView;
    private bool _contentLoaded;

    /// <summary>
    /// The search history and hot keywords shown in the search pop-up.
    /// </summary>
    private readonly SearchRecommendViewModel model = App.GetService<SearchRecommendViewModel>();

    // The markup's handlers that take plain EventArgs are called through a lambda, as the XAML
    // compiler's connector does.
    public void InitializeComponent()
    {
        if (_contentLoaded) return;
        _contentLoaded = true;
        Application.LoadComponent(this, new Uri("ms-appx:///src/Gui/Views/MainWindow.xaml"));
        AbkRootGrid = (Grid)Content;
        T Find<T>(string name) where T : class => (T)AbkRootGrid.FindName(name);
        AbkframeNav = Find<Frame>(nameof(AbkframeNav));
        TopDarkOverlay = Find<Border>(nameof(TopDarkOverlay));
        WPBLogoImageBtn = Find<AbkImageButton>(nameof(WPBLogoImageBtn));
        SearchBarHolder = Find<Border>(nameof(SearchBarHolder));
        TopSearchBtn = Find<AbkImageButton>(nameof(TopSearchBtn));
        TopSearchTextInput = Find<PopTextboxWithFavorite>(nameof(TopSearchTextInput));
        SearchPopup = Find<Border>(nameof(SearchPopup));
        SearchResultPanel = Find<StackPanel>(nameof(SearchResultPanel));
        HotWordList = Find<ListView>(nameof(HotWordList));
        HistoryGridView = Find<CustomGridView>(nameof(HistoryGridView));

        Closed += OnClosed;
        Activated += OnActivated;
        AbkRootGrid.KeyDown += RootGrid_OnKeyDown;
        AbkRootGrid.PreviewKeyDown += RootGrid_OnPreviewKeyDown;
        TopDarkOverlay.SizeChanged += TopDarkOverlayOnSizeChanged;
        TopDarkOverlay.Loaded += TopDarkOverlayOnLoaded;
        WPBLogoImageBtn.Click += (s, _) => WPBOnClick(s, EventArgs.Empty);
        SearchBarHolder.SizeChanged += AutoSuggestBoxTextChanged;
        TopSearchBtn.Click += TopSearchBtn_Click;
        TopSearchTextInput.KeyDown += SearchKeyDown;
        TopSearchTextInput.PreviewKeyDown += OnSearchTextPreviewKeyDown;
        TopSearchTextInput.SizeChanged += TopSearchTextInputSizeChanged;
        TopSearchTextInput.SelectionChanged += TopSearchTextInputSelectionChanged;
        AbkframeNav.Navigating += OnNavigating;
        AbkframeNav.Navigated += OnPageNavigated;
        Find<Button>("TopDreamBtn").Click += (s, _) => GotoProduction(s, EventArgs.Empty);
        Find<AbkImageButton>("TopLogoutBtn").Click += (s, _) => BtnOnPersonalHomeTapped(s, EventArgs.Empty);
        Find<Grid>("TopComboboxHolder").Loaded += PingStatusOnLoaded;
        SearchResultPanel.Tapped += SearchResultPanelTapped;
        Find<Button>("ClearSearchHistoryButton").Click += ClearSearchHistoryBtn;
        HotWordList.ItemClick += HotWordListItemClickAction;
        Find<AbkImageButton>("CreateProductionBtn").Click += (s, _) => GotoProduction(s, EventArgs.Empty);
        Find<TextBlock>("CreateProductionText").Tapped += (s, _) => GotoProduction(s, EventArgs.Empty);
        Find<AbkImageButton>("MeishaminItceBtn").Click += NavigateToMeishaminItce;

        HistoryGridView.ItemsSource = model.HistoryKeywords;
    }
}

// Written by hand in place of what the XAML compiler generates from MainWindow.xaml (the compiler
// runs only on Windows): load the markup, set the x:Name fields the code uses, attach the handlers
// and fill the controls from the window's view models.
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using PrideNo.Gui.Controls;
using PrideNo.Gui.UserControls;
using PrideNo.Gui.ViewModels;
using PrideNo.Gui.Views.Pages;
using PrideNo.Helpers;

namespace PrideNo.Gui.Views;

public sealed partial class MainWindow
{
    private Grid AbkRootGrid;
    private Frame AbkframeNav;
    private RankNavigationView AbkNavigationView;
    private Border TopDarkOverlay;
    private AbkImageButton WPBLogoImageBtn;
    private Border SearchBarHolder;
    private AbkImageButton TopSearchBtn;
    private PopTextboxWithFavorite TopSearchTextInput;
    private Border SearchPopup;
    private StackPanel SearchResultPanel;
    private ListView HotWordList;
    private CustomGridView HistoryGridView;
    private AbkImageButton AbkBackBtn;
    private NavigationViewItem WPBFeatureKindItem;
    private NavigationViewItem WPBProductionsKindItem;
    private NavigationViewItem WPBSearchKindItem;
    private NavigationViewItem WPBFeedbackKindItem;
    private NavigationViewItem WPBSettingKindItem;
    private Grid MainContentGrid;
    private ColumnDefinition SidePanelColumn;
    private Grid mainContentView;
    private Grid loadingView;
    private Button TheCollapsedEntry;
    private StackPanel TheExpandedPanel;
    private TextBox TheInputBox;
    private Image aQG;
    private Image aQg;
    private Image aQh;
    private Image aQI;
    private TextBox apT;
    private PopTextboxWithFavorite aQc;
    private Grid AbkfloatWindow;
    private Grid apo;
    private ColumnDefinition LeftPaddingColumn;
    private ColumnDefinition RightPaddingColumn;
    private IconButton ActivityEntranceBtn;
    private Button MyDownloadsButton;
    private Border LoginButtonHost;
    private Button LoginButton;
    private Border LoginButton2Host;
    private Button LoginButton2;
    private Grid TitleBarInDetailGrid;
    private TextBox SearchResultTextInput;
    private InfoBar applyMainNotification;
    private InfoBar applyQuickNotification;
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
        AbkNavigationView = Find<RankNavigationView>(nameof(AbkNavigationView));
        TopDarkOverlay = Find<Border>(nameof(TopDarkOverlay));
        WPBLogoImageBtn = Find<AbkImageButton>(nameof(WPBLogoImageBtn));
        SearchBarHolder = Find<Border>(nameof(SearchBarHolder));
        TopSearchBtn = Find<AbkImageButton>(nameof(TopSearchBtn));
        TopSearchTextInput = Find<PopTextboxWithFavorite>(nameof(TopSearchTextInput));
        SearchPopup = Find<Border>(nameof(SearchPopup));
        SearchResultPanel = Find<StackPanel>(nameof(SearchResultPanel));
        HotWordList = Find<ListView>(nameof(HotWordList));
        HistoryGridView = Find<CustomGridView>(nameof(HistoryGridView));
        AbkBackBtn = Find<AbkImageButton>(nameof(AbkBackBtn));
        WPBFeatureKindItem = Find<NavigationViewItem>(nameof(WPBFeatureKindItem));
        WPBProductionsKindItem = Find<NavigationViewItem>(nameof(WPBProductionsKindItem));
        WPBSearchKindItem = Find<NavigationViewItem>(nameof(WPBSearchKindItem));
        WPBFeedbackKindItem = Find<NavigationViewItem>(nameof(WPBFeedbackKindItem));
        WPBSettingKindItem = Find<NavigationViewItem>(nameof(WPBSettingKindItem));
        MainContentGrid = Find<Grid>(nameof(MainContentGrid));
        SidePanelColumn = Find<ColumnDefinition>(nameof(SidePanelColumn));
        mainContentView = Find<Grid>(nameof(mainContentView));
        loadingView = Find<Grid>(nameof(loadingView));
        TheCollapsedEntry = Find<Button>(nameof(TheCollapsedEntry));
        TheExpandedPanel = Find<StackPanel>(nameof(TheExpandedPanel));
        TheInputBox = Find<TextBox>(nameof(TheInputBox));
        aQG = Find<Image>(nameof(aQG));
        aQg = Find<Image>(nameof(aQg));
        aQh = Find<Image>(nameof(aQh));
        aQI = Find<Image>(nameof(aQI));
        apT = Find<TextBox>(nameof(apT));
        aQc = Find<PopTextboxWithFavorite>(nameof(aQc));
        AbkfloatWindow = Find<Grid>(nameof(AbkfloatWindow));
        apo = Find<Grid>(nameof(apo));
        LeftPaddingColumn = Find<ColumnDefinition>(nameof(LeftPaddingColumn));
        RightPaddingColumn = Find<ColumnDefinition>(nameof(RightPaddingColumn));
        ActivityEntranceBtn = Find<IconButton>(nameof(ActivityEntranceBtn));
        MyDownloadsButton = Find<Button>(nameof(MyDownloadsButton));
        LoginButtonHost = Find<Border>(nameof(LoginButtonHost));
        LoginButton = Find<Button>(nameof(LoginButton));
        LoginButton2Host = Find<Border>(nameof(LoginButton2Host));
        LoginButton2 = Find<Button>(nameof(LoginButton2));
        TitleBarInDetailGrid = Find<Grid>(nameof(TitleBarInDetailGrid));
        SearchResultTextInput = Find<TextBox>(nameof(SearchResultTextInput));
        applyMainNotification = Find<InfoBar>(nameof(applyMainNotification));
        applyQuickNotification = Find<InfoBar>(nameof(applyQuickNotification));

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
        TheCollapsedEntry.Click += ExpandInputPanel_OnClick;
        ((FrameworkElement)aQG.Parent).PointerEntered += FirstIcon_PointerEntered;
        ((FrameworkElement)aQh.Parent).PointerEntered += SecondIcon_PointerEntered;
        ((FrameworkElement)aQh.Parent).PointerExited += SecondIcon_PointerExited;
        apT.TextChanged += ScreenTextBoxStep_TextChanged;
        aQc.TextChanged += ScreenTextBox_TextChanged;
        ActivityEntranceBtn.Click += (s, _) => ActivityEntranceBtnClick(s, EventArgs.Empty);
        SearchResultTextInput.SizeChanged += SearchResultTextInputSizeChanged;
        SearchResultTextInput.SelectionChanged += SearchResultTextInputSelectionChanged;
        applyMainNotification.Loaded += InfoBar_OnLoaded;
        applyMainNotification.Unloaded += InfoBar_OnUnloaded;

        AbkBackBtn.Click += (_, _) => LeftNavBack.Execute(null);
        AbkNavigationView.ItemInvoked += AbkNavigationView_ItemInvoked;
        Find<AbkImageButton>("TopMainPageBtn").Click += FeedbackBtn_OnClick;
        Find<AbkImageButton>("AbkfTopMinusBtn").Click += MinusButtonOnClick;
        LoginButton.Click += (_, _) => LoginHelper.CheckAndTriggerLogin();
        LoginButton2.Click += Logout_OnClick;

        // The search pop-up: the history keywords' buttons search their keyword, the hot keywords
        // follow the view model's list.
        HistoryGridView.ItemsSource = model.HistoryKeywords;
        HistoryGridView.ContainerContentChanging += (_, args) =>
        {
            if (args.ItemContainer.ContentTemplateRoot is Button button)
            {
                button.Click -= ClickSearchIcon;
                button.Click += ClickSearchIcon;
            }
        };
        HotWordList.ItemsSource = model.HotKeywords;
        model.PropertyChanged += (_, args) =>
        {
            if (args.PropertyName == nameof(SearchRecommendViewModel.HotKeywords))
                HotWordList.ItemsSource = model.HotKeywords;
        };

        // The app's toasts (App.MainToastViewModel, written by ToastsHelper) show in the main InfoBar.
        var toast = App.MainToastViewModel;
        void ShowToast()
        {
            applyMainNotification.Message = toast.Message;
            applyMainNotification.Severity = toast.Level switch
            {
                ToastViewModel.ToastLevel.Success => InfoBarSeverity.Success,
                ToastViewModel.ToastLevel.Error => InfoBarSeverity.Error,
                _ => InfoBarSeverity.Informational,
            };
            applyMainNotification.IsOpen = toast.IsOpen;
        }
        toast.PropertyChanged += (_, _) => DispatcherQueue.TryEnqueue(ShowToast);
        applyMainNotification.Closed += (_, _) => toast.IsOpen = false;
        ShowToast();
    }
}

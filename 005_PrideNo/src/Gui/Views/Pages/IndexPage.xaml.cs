/*
 * Builds a tab strip of wallpaper categories and fills each tab lazily with a SuggestionPage when
 * it is shown. OnActiveAsync fetches the categories and reconciles them into TabViewItems. It runs
 * on navigation when no categories exist yet, or on bus events; if the page is not loaded then, a
 * flag defers it to the next Loaded. Selection changes are debounced by a DispatcherTimer before
 * LoadTabViewItem builds or refreshes the tab's content. Per-category view models live in
 * _indexViewModels, _lruTabCache decides which page is evicted, and a category id passed on
 * navigation is selected once tabs exist.
 */
using Common.Extensions;
using Common.Services;
using Common.UI.Events;
using Common.UI.Utils;
using PrideNo.Gui.ViewModels;
using PrideNo.Helpers;
using PrideNo.Services;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Serilog;
using Windows.UI;

namespace PrideNo.Gui.Views.Pages;

public sealed partial class IndexPage : Page
{
    private readonly IndexViewModel _vm;
    private const int MaxCacheTabCount = 1;
    private DispatcherTimer _timer;
    private TabViewItem _oldSelectedTabViewItem;

    /// <summary>
    /// Category ids whose cached view model must run RefreshCommand the next time its tab is
    /// loaded; after each OnActiveAsync it holds every cached id.
    /// </summary>
    private HashSet<string> _needLoadTabs = [];
    /// <summary>
    /// Set when an event arrives while the page is not loaded, so the next Loaded reruns
    /// OnActiveAsync.
    /// </summary>
    private bool load = false;
    /// <summary>
    /// Category id from the navigation parameter, waiting to be selected; LoadCategoryTabs clears
    /// it after one attempt, whether or not a tab matched.
    /// </summary>
    private string _currentCategoryId;

    /// <summary>
    /// Ids of tabs whose SuggestionPage can be evicted, newest at the front; the back entry is
    /// removed whenever another non-pinned tab gets its page.
    /// </summary>
    private LinkedList<string> _lruTabCache = new();
    /// <summary>
    /// One SuggestionViewModel per category id, reused across selections until its tab is evicted.
    /// </summary>
    private Dictionary<string, SuggestionViewModel> _indexViewModels = [];
    /// <summary>
    /// Ids whose pages are never evicted; OnActiveAsync adds only the first category, and only
    /// while the set is empty, so that tab stays pinned.
    /// </summary>
    private HashSet<string> _loadedTabs = [];

    public IndexPage()
    {
        _vm = new IndexViewModel();
        this.InitializeComponent();

        this.Loaded += IndexPage_Loaded;
        this.Unloaded += IndexPage_Unloaded;
        _mainTabView.Loaded += _mainTabView_Loaded;

        // Registration lets the bus call the OnEvent overloads below; the only Unregister call in
        // this class is in the finalizer.
        App.GetService<EventBusService>().Register(this);
    }
    ~IndexPage()
    {
        Log.Debug("~IndexPage");
        App.GetService<EventBusService>().Unregister(this);
    }

    /// <summary>
    /// Does nothing unless the page still reports IsLoaded when Unloaded fires; then the tab view
    /// is detached from _mainGrid and re-added 150 ms later.
    /// </summary>
    private async void IndexPage_Unloaded(object sender, RoutedEventArgs e)
    {
        try
        {
            Log.Debug("IndexPage_Unloaded");

            if (this.IsLoaded)
            {
                Log.Error("Stop IndexPage:unload => new Log Error");
                _mainGrid.Children.Remove(_mainTabView);

                await Task.Delay(150);
                _mainGrid.Children.Add(_mainTabView);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "IndexPage_Unloaded error");
        }
    }


    /// <summary>
    /// The deferred reload runs before the pending category is applied, so the tabs it selects from
    /// are current.
    /// </summary>
    private async void IndexPage_Loaded(object sender, RoutedEventArgs e)
    {
        try
        {
            Log.Debug("IndexPage_Loaded");

            if (load)
            {
                load = false;
                await OnActiveAsync();
            }
            LoadCategoryTabs();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "IndexPage_Loaded error");
        }

    }


    /// <summary>
    /// A token change always reloads the categories, at once if the page is loaded, otherwise on
    /// the next Loaded.
    /// </summary>
    public async void OnEvent(TokenInfoChangedEvent param)
    {
        try
        {
            if (this.IsLoaded)
            {
                Log.Information("Token Info Changed!");
                await OnActiveAsync();
            }
            else
            {
                load = true;
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "IndexPage OnEvent error");
        }
    }

    /// <summary>
    /// Reloads only when the category list is null, empty or holds at most one item; a longer list
    /// is left unchanged.
    /// </summary>
    public async void OnEvent(RefreshCatogeryEvent param)
    {
        try
        {
            if (LangExtensions.IsNullOrEmpty(_vm.CategoryTagItems) || _vm.CategoryTagItems.Count <= 1)
            {
                if (this.IsLoaded)
                {

                    Log.Information("Refresh category.");
                    await OnActiveAsync();
                }
                else
                {
                    load = true;
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "IndexPage OnEvent error");
        }
    }

    private void _mainTabView_Loaded(object sender, RoutedEventArgs e)
    {
        // The handler removes itself, so the size hook and tooltips are set up only once; the
        // scroll buttons are looked up by name in the TabView template and skipped if absent.
        _mainTabView.Loaded -= _mainTabView_Loaded;

        _mainTabView.SizeChanged += _mainTabView_SizeChanged;

        var btn = _mainTabView.GetFrameworkElementByName<RepeatButton>("TabsScrollingPreviousButton");
        if (btn != null)
        {
            ToolTipService.SetToolTip(btn, "LastPage");
        }

        btn = _mainTabView.GetFrameworkElementByName<RepeatButton>("TabsScrollingNextButton");
        if (btn != null)
        {
            ToolTipService.SetToolTip(btn, "LastPage");
        }
    }

    /// <summary>
    /// Switching to Equal width and back to SizeToContent, with a layout pass after each, makes the
    /// tabs measure again on every resize.
    /// </summary>
    private void _mainTabView_SizeChanged(object sender, Microsoft.UI.Xaml.SizeChangedEventArgs e)
    {
        _mainTabView.TabWidthMode = Microsoft.UI.Xaml.Controls.TabViewWidthMode.Equal;
        this.UpdateLayout();
        _mainTabView.TabWidthMode = Microsoft.UI.Xaml.Controls.TabViewWidthMode.SizeToContent;
        this.UpdateLayout();
    }

    /// <summary>
    /// Checks the visitor login, fetches categories, then reconciles tabs by position. Example:
    /// tabs [A,B,C] and data [B,C]: at i=0, A is not B, so B moves to 0 giving [B,A,C]; at i=1, C
    /// moves to 1 giving [B,C,A]; the trailing loop then removes A.
    /// </summary>
    private async Task OnActiveAsync()
    {
        await LoginHelper.CheckAndTriggerVisitorLoginAsync();

        await _vm.GetWallpaperCategoriesCommand.TryExecuteAsync(null);

        var dataList = _vm.CategoryTagItems;
        var tabs = _mainTabView.TabItems;

        for (int i = 0; i < dataList.Count; i++)
        {

            string id = dataList[i].Id;

            string category = dataList[i].Name;
            string img = dataList[i].Image;
            double width = dataList[i].Width;

            string color = dataList[i].Color;

            if (_loadedTabs.Count < 1)
            {
                _loadedTabs.Add(id);
            }

            // A tab whose Tag already matches at this index is kept as is.
            var tab = tabs.OfType<TabViewItem>().ElementAtOrDefault(i);
            if (tab == null || ((tab.Tag as string) != id))
            {
                // An existing tab is moved rather than rebuilt, so its content grid and any
                // SuggestionPage in it survive.
                var t = tabs.OfType<TabViewItem>().LastOrDefault(e => (e.Tag as string) == id);
                if (t != null)
                {
                    tabs.Remove(t);
                    tabs.Insert(i, t);
                    continue;
                }
                TabViewItem tabviewitem = new()
                {
                    MinWidth = 88d,
                    MinHeight = 32d,
                    MaxHeight = 32d,
                    IsClosable = false,
                    Tag = id,
                    Header = CreateTabHeaderContextBox(category, img, width, color),
                    HorizontalContentAlignment = HorizontalAlignment.Center
                };

                // Empty placeholder; LoadTabViewItem casts Content to Grid and adds the page on
                // first show.
                tabviewitem.Content = new Grid();
                ToolTipService.SetToolTip(tabviewitem, null);

                tabs.Insert(i, tabviewitem);
            }

        }

        // Tabs past the end of the data list belong to categories no longer returned.
        while (dataList.Count < tabs.Count)
        {
            tabs.RemoveAt(tabs.Count - 1);
        }
        // The categories were refetched, so every cached view model is marked to refresh when next
        // shown.
        foreach (var item in _indexViewModels)
        {
            _needLoadTabs.Add(item.Key);
        }

        string currentTag = App.GetService<VisitedPageViewModel>().IndexPageCategoryId;

        // Restores the last visited category. If it is gone, the first tab is selected and
        // SelectionChanged loads it; if found, it is loaded directly without changing
        // SelectedItem.
        var tab1 = LangExtensions.IsNullOrEmpty(currentTag) ? null : _mainTabView.TabItems.OfType<TabViewItem>().FirstOrDefault(e => (e.Tag as string) == currentTag);
        if (tab1 == null)
        {
            if (_mainTabView.TabItems.OfType<TabViewItem>().FirstOrDefault() is TabViewItem first)
            {
                _mainTabView.SelectedItem = first;
            }
        }
        else
        {
            LoadTabViewItem(tab1);
        }


        Log.Debug("Finish on active!!");
        // Applies a pending navigation category now that the tabs exist.
        LoadCategoryTabs();
    }

    private void LoadCategoryTabs()
    {
        // Needs a pending id, a non-empty category list and a loaded page; setting SelectedItem
        // then goes through the debounced SelectionChanged path.
        if (!LangExtensions.IsNullOrEmpty(_currentCategoryId) && !LangExtensions.IsNullOrEmpty(_vm.CategoryTagItems) && this.IsLoaded)
        {
            Log.Debug("Select pending category tab: {CategoryId}", _currentCategoryId);
            var tab = LangExtensions.IsNullOrEmpty(_currentCategoryId) ? null : _mainTabView.TabItems.OfType<TabViewItem>().FirstOrDefault(e => (e.Tag as string) == _currentCategoryId);
            if (tab != null)
            {
                Log.Debug("Pending category tab found: {CategoryId}", _currentCategoryId);
                _mainTabView.SelectedItem = tab;
            }
            _currentCategoryId = null;
        }
    }

    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        // Fetches only when no categories exist yet; otherwise the existing tabs are kept.
        if (LangExtensions.IsNullOrEmpty(_vm.CategoryTagItems))
        {
            await OnActiveAsync();
        }

        // A string parameter is taken as a category id to select.
        string categoryId = e.Parameter as string;
        if (!LangExtensions.IsNullOrEmpty(categoryId))
        {
            Log.Debug("Navigated with category: {CategoryId}", categoryId);
            _currentCategoryId = categoryId;
            Log.Debug("Pending category set: {CategoryId}", categoryId);
            LoadCategoryTabs();
        }

        base.OnNavigatedTo(e);
    }

    private void _mainTabView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // AddedItems 不得为空
        if (LangExtensions.IsNullOrEmpty(e.AddedItems)) return;

        // The first selection loads at once and creates a timer. Later changes while it runs
        // restart it at 350 ms, so rapid switching loads only after a pause. Example: clicks at 0,
        // 100 and 200 ms load the first tab at 0, reset at 100 and 200, and the tick near 550 ms
        // loads the tab selected then.
        if (_timer == null)
        {
            if (_mainTabView.SelectedItem is TabViewItem tabViewItem2 && _oldSelectedTabViewItem != tabViewItem2)
            {
                LoadTabViewItem(tabViewItem2);
            }
            _timer = new DispatcherTimer();
            _timer.Tick += (s, e) =>
            {
                // On each tick the timer stops and restarts at 500 ms only if the selection
                // differs from the last tab loaded.
                _timer.Stop();

                if (_mainTabView.SelectedItem is TabViewItem tabViewItem && _oldSelectedTabViewItem != tabViewItem)
                {
                    LoadTabViewItem(tabViewItem);
                    _timer.Interval = TimeSpan.FromMilliseconds(500);
                    _timer.Start();
                }
            };
            _timer.Interval = TimeSpan.FromMilliseconds(500);
            _timer.Start();
        }
        else
        {
            if (_timer.IsEnabled)
            {
                Log.Debug("Tab Changed  Timer Reset!!");
                _timer.Stop();
                _timer.Interval = TimeSpan.FromMilliseconds(350);
                _timer.Start();
            }
            else
            {
                // With the timer idle, a new tab loads immediately and the timer restarts with its
                // last interval.
                if (_mainTabView.SelectedItem is TabViewItem tabViewItem && _oldSelectedTabViewItem != tabViewItem)
                {
                    LoadTabViewItem(tabViewItem);
                    _timer.Start();
                }
            }
        }
    }

    private void LoadTabViewItem(TabViewItem tabViewItem)
    {
        // Tabs not in the TabView are ignored.
        if (tabViewItem == null) return;

        int index = _mainTabView.TabItems.IndexOf(tabViewItem);
        if (index == -1) return;

        // Recorded so the debounce logic skips reloading a tab that is already showing.
        _oldSelectedTabViewItem = tabViewItem;
        string id = tabViewItem.Tag as string;

        var namedata = this._vm.GetCategoryName(id);

        // The tracked index is 1-based.
        App.GetService<SensorsReporter>().Track(nameof(IndexPage.LoadTabViewItem), new Dictionary<string, object>
        {
            { nameof(index), index + 1 },
            { nameof(namedata), namedata }
        });

        // Computed before any view model is created, so a freshly created one is never refreshed
        // at once.
        bool hasRefresh = _indexViewModels.ContainsKey(id) && _needLoadTabs.Contains(id);

        if (!_indexViewModels.ContainsKey(id))
        {
            WallpaperCategoryItemViewModel vm = _vm.GetCategoryItem(id, namedata);

            SuggestionViewModel indexViewModel = new(vm);
            _indexViewModels.Add(id, indexViewModel);
        }

        var indexViewModel2 = _indexViewModels[id];


        Grid grid = tabViewItem.Content as Grid;
        // A page is built only when the grid is empty: on first show or after eviction.
        if (grid.Children.IsNullOrEmpty())
        {

            // The pinned first category gets its page without entering the LRU list.
            if (_loadedTabs.Contains(id))
            {
                SuggestionPage suggestionPage = new(indexViewModel2);
                grid.Children.Add(suggestionPage);
            }
            else
            {
                if (_lruTabCache.Count < 0)
                {
                    SuggestionPage suggestionPage = new(indexViewModel2);
                    grid.Children.Add(suggestionPage);

                    _lruTabCache.AddFirst(id);
                }
                else
                {
                    // The oldest entry is evicted first: its page is unregistered, removed from
                    // its grid and its view model dropped. Since one entry leaves per entry added,
                    // at most one non-pinned tab holds a page at a time.
                    if (!LangExtensions.IsNullOrEmpty(_lruTabCache))
                    {
                        // remove last;
                        var lastNodeValue = _lruTabCache.Last;
                        _lruTabCache.RemoveLast();
                        var value = lastNodeValue.Value;
                        var lastTabViewItem = _mainTabView.TabItems.OfType<TabViewItem>().FirstOrDefault(e => (e.Tag as string) == value);
                        if (lastTabViewItem != null)
                        {
                            var tabViewItem_lru = lastTabViewItem.Content as Grid;
                            // Children[0] is taken to be the SuggestionPage added when that tab
                            // was loaded.
                            var lru_suggestionPage = tabViewItem_lru.Children[0] as SuggestionPage;
                            lru_suggestionPage.UnregisterEvents();

                            tabViewItem_lru.Children.Remove(lru_suggestionPage);

                            lru_suggestionPage.RemoveViewModel();
                        }

                        _indexViewModels.Remove(value);
                    }

                    SuggestionPage suggestionPage = new(indexViewModel2);
                    grid.Children.Add(suggestionPage);

                    _lruTabCache.AddFirst(id);
                }

            }
        }

        // A reused view model refreshes once, then is unmarked until the next OnActiveAsync.
        if (hasRefresh)
        {
            _needLoadTabs.Remove(id);
            indexViewModel2.RefreshCommand.Execute(null);
        }

        // Stored so OnActiveAsync can reselect this category later.
        App.GetService<VisitedPageViewModel>().IndexPageCategoryId = tabViewItem.Tag as string;
        App.GetService<VisitedPageViewModel>().IndexPageCategoryName = this._vm.GetCategoryName(tabViewItem.Tag as string);
    }

    /// <summary>
    /// Image and text share one grid cell, with the text over the image. Width, bold text and
    /// colour are applied only when an image is given; a width of 0 or less falls back to 88.
    /// </summary>
    private static Grid CreateTabHeaderContextBox(string content, string img, double width, string color = null)
    {

        Grid grid = new();

        ImageEx.ImageEx imgex = new()
        {
            Height = 32,
            Stretch = Stretch.UniformToFill,
            IsCacheEnabled = true
        };

        TextBlock tb = new()
        {
            Text = content,

            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Stretch,

            TextAlignment = TextAlignment.Center,

            TextTrimming = TextTrimming.CharacterEllipsis,

            TextWrapping = TextWrapping.NoWrap,

            Margin = new Thickness(16, 0, 16, 0)
        };

        if (!string.IsNullOrEmpty(img))
        {
            grid.Width = width > 0 ? width : 88;
            imgex.Source = img;

            // 尝试将颜色应用到文本上
            var textColor = TryParseHexColor(color);
            if (textColor.HasValue)
            {
                tb.Foreground = new SolidColorBrush(textColor.Value);
            }

            tb.FontWeight = FontWeights.Bold;
        }

        grid.Children.Add(imgex);
        grid.Children.Add(tb);

        return grid;
    }

    /// <summary>
    /// Accepts RRGGBB as opaque or AARRGGBB, and leading '#' characters are optional. Example:
    /// "#FF8000" gives A=255, R=255, G=128, B=0. Other lengths return null, and any non-hex digit
    /// throws inside the try, which also yields null.
    /// </summary>
    private static Color? TryParseHexColor(string hex)
    {
        if (string.IsNullOrEmpty(hex))
            return null;

        try
        {
            hex = hex.TrimStart('#');

            if (hex.Length == 6)
            {
                return Color.FromArgb(
                    255,
                    Convert.ToByte(hex.Substring(0, 2), 16),
                    Convert.ToByte(hex.Substring(2, 2), 16),
                    Convert.ToByte(hex.Substring(4, 2), 16)
                );
            }
            else if (hex.Length == 8)
            {
                return Color.FromArgb(
                    Convert.ToByte(hex.Substring(0, 2), 16),
                    Convert.ToByte(hex.Substring(2, 2), 16),
                    Convert.ToByte(hex.Substring(4, 2), 16),
                    Convert.ToByte(hex.Substring(6, 2), 16)
                );
            }
        }
        catch
        {
            // 解析失败就返回默认颜色
        }

        return null;
    }

    private void _mainGrid_PreviewKeyDown(object sender, KeyRoutedEventArgs e)
    {
        // Every key press that reaches the grid in the preview phase is marked handled, so KeyDown
        // handlers on elements inside it do not receive it.
        e.Handled = true;
    }
}

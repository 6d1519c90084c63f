/*
 * Drives one category's wallpaper suggestion page: a paged wallpaper list, a header of banners and
 * ranks, filter and sort input, first-use guides, and exposure tracking. The
 * IncrementalLoadingCollection calls GetQuery for each request and calls the start, end and error
 * callbacks handed to it in the constructor. For page 0, a start callback fetches the category's
 * banners and ranks into private staging lists, and the matching end callback copies them into the
 * bound collections and drops the lists, so a start must run before its end. AddExposeItem gathers
 * shown wallpaper ids under a lock, and the two report commands send them on, each id once until
 * Refresh clears the sets.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PrideNo.Events;
using PrideNo.Helpers;
using PrideNo.Models;
using PrideNo.Net;
using PrideNo.Services;
using Common.Extensions;
using Common.Helpers;
using Common.Interface;
using Common.Net;
using Common.Services;
using Common.Utils;
using Common.UI.Models;
using Resources;
using Serilog;

namespace PrideNo.Gui.ViewModels;
using StringTable = Resources.StringTable;

public partial class SuggestionViewModel : ObservableObject
{
    /// <summary>
    /// Raised by both LoadStartCallBack and LoadMoreItemsStart before any fetch, so subscribers see
    /// the page number whichever start path runs.
    /// </summary>
    public event EventHandler<PageLoadArgs>? LoadStartCallback;
    /// <summary>
    /// Raised only by LoadEndCallBack, after the page-0 header has been published; LoadMoreItemsEnd
    /// raises LoadBannerEndCallback instead.
    /// </summary>
    public event EventHandler<PageLoadArgs>? LoadEndCallback;
    public event EventHandler<PageLoadArgs>? LoadBannerEndCallback;

    /// <summary>
    /// Set only by GetQuery, and only when a non-empty unexpired value is found in the registry, so
    /// an expired value leaves whatever id was stored earlier.
    /// </summary>
    private string? _channelRecommandId;
    /// <summary>
    /// Chosen in the constructor by matching CategoryId against settings;
    /// UpdateShowCategoryGuideBtn and CloseGuideAsync map the same keys to the same user-behavior
    /// flags, so a new key must be added to both.
    /// </summary>
    private string? _currentGuideKey;
    private string? CatetoryName;

    /// <summary>
    /// Guards all four exposure sets, since AddExposeItem, ClearExposeItems and both report
    /// commands read and change them.
    /// </summary>
    private object _reportLock = new object();
    /// <summary>
    /// Ids waiting for ReportExposeItems; an id moves to _reportedExposeItems when taken for a
    /// report and isn't queued again until ClearExposeItems.
    /// </summary>
    private HashSet<string> _exposeItems = new HashSet<string>();
    /// <summary>
    /// Ids waiting for ReportExposeItemsUnload, tracked apart from _exposeItems so each report path
    /// removes only its own ids.
    /// </summary>
    private HashSet<string> _exposeLongItems = new HashSet<string>();
    private HashSet<string> _reportedExposeItems = new HashSet<string>();
    private HashSet<string> _reportedExposeLongItems = new HashSet<string>();
    /// <summary>
    /// Capacity 1; RankClick drops clicks while it is held.
    /// </summary>
    private SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

    /// <summary>
    /// Non-null only after a successful resource fetch; while it is null, every page-0 start
    /// callback fetches again.
    /// </summary>
    private ResourcesResp? _resourcesResp;

    /// <summary>
    /// Handed to SensorsReportHelper when ReportExposeItemsUnload builds its analytics data.
    /// </summary>
    public PageStack CurrentPageStack;

    [ObservableProperty]
    private IncrementalLoadingCollection<SuggestionSource, WallpaperItemViewModel> _loadingCollection;

    [ObservableProperty]
    public LoadingViewModel _loadingViewModel = new();

    public string CategoryId { get; }

    [ObservableProperty]
    private ObservableCollection<BannerViewModel>? _banners;

    [ObservableProperty]
    private ObservableCollection<BannerViewModel>? _middleBanners;

    [ObservableProperty]
    private ObservableCollection<BannerViewModel>? _smallBanners;

    [ObservableProperty]
    private ObservableCollection<RankViewModel>? _ranks;

    [ObservableProperty]
    private bool _showGuideBtn;

    [ObservableProperty]
    private bool _showQualityGuideBtn;

    [ObservableProperty]
    private bool _showCatetoryGuideBtn;

    [ObservableProperty]
    private string? _categoryGuideText;

    [ObservableProperty]
    private bool _showScrollToTopBtn;

    [ObservableProperty]
    private ObservableCollection<WallpaperTagItemViewModel>? _tags;

    /// <summary>
    /// Exposes the last channel recommend id GetQuery put in a query.
    /// </summary>
    public string ChannelRecommadId => _channelRecommandId;

    [ObservableProperty]
    private bool _filtersExpanded;

    [ObservableProperty]
    private bool _filtersHasChanged;

    /// <summary>
    /// GetQuery reads SelectedFilters, SelectedTags and SelectedSort each time it builds a query,
    /// so new values apply to queries built after they are set.
    /// </summary>
    public Dictionary<string, object>? SelectedFilters;
    public List<WallpaperTagItemViewModel>? SelectedTags;

    public string? SelectedSort;

    /// <summary>
    /// Takes id, name and tags from the category item, creates the paged collection, then picks a
    /// guide for the category.
    /// </summary>
    public SuggestionViewModel(WallpaperCategoryItemViewModel item)
    {
        CategoryId = item.Id;
        CatetoryName = item.Name;
        Tags = item.Tags;
        // Tags the loading view with a fixed prefix plus the category id, so each category's
        // loading view has its own tag.
        LoadingViewModel.Tag = StringTable.CachedString2305() + CategoryId;
        // One category id, which LoadEndCallBack also checks, shows no filters; every other
        // category shows them.
        if (CategoryId != StringTable.CachedString2114())
        {
            LoadingViewModel.ShowFilters = true;
        }
        // The collection receives the page size, the query builder, two start and end callback
        // pairs and the error handler.
        LoadingCollection = new IncrementalLoadingCollection<SuggestionSource, WallpaperItemViewModel>(
           24, GetQuery, LoadStartCallBack, LoadEndCallBack, LoadMoreItemsStart, LoadMoreItemsEnd, LoadErrorCallBack);

        // Each guide button stays visible until the user-behavior store records that the user
        // closed that guide.
        ShowGuideBtn = !App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasClosedWallpaperGuide;
        ShowQualityGuideBtn = !App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasClosedQualityGuide;
        // Each branch compares CategoryId with a setting string read with a shared first key and
        // its own second key, and the first match wins. A match sets the guide text and guide key
        // and starts ShowGuideAsync without awaiting it, so construction doesn't wait for the
        // guide. With no match, _currentGuideKey stays null and ShowCatetoryGuideBtn keeps its
        // default false.
        if (CategoryId == App.GetService<LogicSettingService>().GetString(StringTable.CachedString2125(), StringTable.CachedString2306()))
        {
            CategoryGuideText = CatetoryName + StringTable.CachedString2307();
            _currentGuideKey = StringTable.CachedString1658();
            ShowGuideAsync(false);
        }
        else if (CategoryId == App.GetService<LogicSettingService>().GetString(StringTable.CachedString2125(), StringTable.CachedString2308()))
        {
            CategoryGuideText = CatetoryName + StringTable.CachedString2307();
            _currentGuideKey = StringTable.CachedString1659();
            ShowGuideAsync(false);
        }
        else if (CategoryId == App.GetService<LogicSettingService>().GetString(StringTable.CachedString2125(), StringTable.CachedString2309()))
        {
            // Uses fixed text alone, without the category name prefix used by most branches.
            CategoryGuideText = StringTable.CachedString2310();
            _currentGuideKey = StringTable.CachedString1660();
            ShowGuideAsync(false);
        }
        else if (CategoryId == App.GetService<LogicSettingService>().GetString(StringTable.CachedString2125(), StringTable.CachedString2311()))
        {
            CategoryGuideText = CatetoryName + StringTable.CachedString2307();
            _currentGuideKey = StringTable.CachedString1661();
            ShowGuideAsync(false);
        }
        else if (CategoryId == App.GetService<LogicSettingService>().GetString(StringTable.CachedString2125(), StringTable.CachedString2312()))
        {
            CategoryGuideText = CatetoryName + StringTable.CachedString2307();
            _currentGuideKey = StringTable.CachedString1662();
            ShowGuideAsync(false);
        }
        else if (CategoryId == App.GetService<LogicSettingService>().GetString(StringTable.CachedString2125(), StringTable.CachedString2313()))
        {
            CategoryGuideText = CatetoryName + StringTable.CachedString2307();
            _currentGuideKey = StringTable.CachedString1663();
            ShowGuideAsync(false);
        }
        else if (CategoryId == App.GetService<LogicSettingService>().GetString(StringTable.CachedString2125(), StringTable.CachedString2314()))
        {
            CategoryGuideText = CatetoryName + StringTable.CachedString2307();
            _currentGuideKey = StringTable.CachedString1664();
            ShowGuideAsync(false);
        }
        else if (CategoryId == App.GetService<LogicSettingService>().GetString(StringTable.CachedString2125(), StringTable.CachedString2315()))
        {
            CategoryGuideText = StringTable.CachedString2316();
            _currentGuideKey = StringTable.CachedString1665();
            ShowGuideAsync(false);
        }
        // Runs after the branch so the category guide button follows the key just chosen.
        UpdateShowCategoryGuideBtn();
    }


    /// <summary>
    /// Sets ShowCatetoryGuideBtn from the closed flag that matches _currentGuideKey; a null or
    /// unknown key leaves the button as it was. Call it again after CloseGuideAsync, which only
    /// records the flag.
    /// </summary>
    public void UpdateShowCategoryGuideBtn()
    {
        if (_currentGuideKey == StringTable.CachedString1658())
        {
            ShowCatetoryGuideBtn = !App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasClosedWallpaperMouseGuide;
        }
        else if (_currentGuideKey == StringTable.CachedString1660())
        {
            ShowCatetoryGuideBtn = !App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasClosedWallpaperCustomGuide;
        }
        else if (_currentGuideKey == StringTable.CachedString1659())
        {
            ShowCatetoryGuideBtn = !App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasClosedWallpaperMusicGuide;
        }
        else if (_currentGuideKey == StringTable.CachedString1661())
        {
            ShowCatetoryGuideBtn = !App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasClosedWallpaperTimeGuide;
        }
        else if (_currentGuideKey == StringTable.CachedString1662())
        {
            ShowCatetoryGuideBtn = !App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasClosedWallpaperMonitorGuide;
        }
        else if (_currentGuideKey == StringTable.CachedString1663())
        {
            ShowCatetoryGuideBtn = !App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasClosedWallpaperCloudMusicGuide;
        }
        else if (_currentGuideKey == StringTable.CachedString1664())
        {
            ShowCatetoryGuideBtn = !App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasClosedWallpaperGameGuide;
        }
        else if (_currentGuideKey == StringTable.CachedString1665())
        {
            ShowCatetoryGuideBtn = !App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasClosedWallpaperHarmonizationGuide;
        }
    }
    public void ToggleExpanded()
    {
        FiltersExpanded = !FiltersExpanded;
    }

    /// <summary>
    /// Builds a new query dictionary on each call; the category entry is always present, and each
    /// other entry is added only when its source is set.
    /// </summary>
    private object GetQuery()
    {
        var query = new Dictionary<string, object>
        {
            // The key SuggestionSource takes the category from.
            [caa.cup.Wo()] = CategoryId
        };

        if (!SelectedTags.IsNullOrEmpty())
        {
            // Tags without an id are skipped; if none has one, the tag key is left out instead of
            // being sent empty. Example: ids "a", "", "b" give "a" and "b" joined with the
            // StringTable separator.
            var validTags = SelectedTags.Where(tag => !tag.Id.IsNullOrEmpty());
            if (!validTags.IsNullOrEmpty())
                query[StringTable.CachedString2318()] = string.Join(StringTable.CachedString1647(), validTags.Select(tag => tag.Id));
        }

        if (!SelectedFilters.IsNullOrEmpty())
        {
            query.AddRange(SelectedFilters);
        }
        // Sort is written through the indexer after the filters are added, so it replaces any
        // filter entry with the same key.
        if (!SelectedSort.IsNullOrEmpty())
        {
            query[StringTable.CachedString2319()] = SelectedSort;
        }

        // 添加频道推荐ID
        if ((RegistryHelper.GetAppRegistryValue(StringTable.CachedString2320()) as string).SafeLong() > TimeUtils.TimeStamp())
        {
            string channelRecommandId = RegistryHelper.GetAppRegistryValue(StringTable.CachedString2321()) as string;
            if (!channelRecommandId.IsNullOrEmpty())
            {
                query[StringTable.CachedString2322()] = channelRecommandId;
                _channelRecommandId = channelRecommandId;
            }
        }

        return query;
    }

    /// <summary>
    /// First-load start callback: sets the loading state (true only for page 0), raises
    /// LoadStartCallback, then fetches and stages the page-0 header once.
    /// </summary>
    private async Task LoadStartCallBack(int page)
    {
        LoadingViewModel.SetLoadState(page == 0);
        LoadStartCallback?.Invoke(this, new PageLoadArgs(page));
        // Only page 0 fetches the header, and only until one fetch succeeds.
        if (page == 0 && _resourcesResp == null)
        {
            var result = await App.GetService<EngineClient>().GetTotalResources(CategoryId);
            Log.Information($"{StringTable.GetString3415()}{CategoryId}{StringTable.StringEntry3401()}{result.IsSuccess}{StringTable.CachedString2324()}{result.ErrCode}{StringTable.CachedString2325()}{result.ErrMsg}{StringTable.GetString3416()}{result.Data?.Banners?.LoopBanners.CountOrZero()}{StringTable.GetString3417()}{result.Data?.Banners?.MiddleBanners.CountOrZero()}{StringTable.GetString3418()}{result.Data?.Banners?.SmallBanners.CountOrZero()}{StringTable.GetString3419()}{result.Data?.Ranks.CountOrZero()}");

            // The lists are recreated even when the fetch fails, so the end callback copies empty
            // lists and publishes an empty Banners.
            _loopBannerItems = new List<BannerViewModel>();
            _smallBannerItems = new List<BannerViewModel>();
            _middleBannerItems = new List<BannerViewModel>();
            _rankItems = new List<RankViewModel>();
            // Nothing is cached unless the call succeeds with data and banners, so a failed fetch
            // is tried again on the next page-0 start.
            if (result.IsSuccess && result.Data != null && result.Data.Banners != null)
            {
                _resourcesResp = result.Data;
                // Each view model gets its index within its group and a placement name from
                // StringTable, one name per group.
                foreach (var (bannerItem, index) in result.Data.Banners.LoopBanners.WithIndex())
                {
                    _loopBannerItems.Add(new BannerViewModel(bannerItem, index, StringTable.GetString3420()));
                }
                foreach (var (bannerItem, index) in result.Data.Banners.SmallBanners.WithIndex())
                {
                    _smallBannerItems.Add(new BannerViewModel(bannerItem, index, StringTable.GetString3421()));
                }
                // Pads small banners to two with empty BannerItem placeholders indexed 0 and 1;
                // one real banner gets a placeholder at index 1.
                if (_smallBannerItems.Count == 0)
                {
                    var place1 = new BannerViewModel(new PrideNo.Models.BannerItem(), 0, StringTable.GetString3421());
                    var place2 = new BannerViewModel(new PrideNo.Models.BannerItem(), 1, StringTable.GetString3421());
                    _smallBannerItems.Add(place1);
                    _smallBannerItems.Add(place2);
                }
                else if (_smallBannerItems.Count == 1)
                {
                    var place2 = new BannerViewModel(new PrideNo.Models.BannerItem(), 1, StringTable.GetString3421());
                    _smallBannerItems.Add(place2);
                }
                foreach (var (bannerItem, index) in result.Data.Banners.MiddleBanners.WithIndex())
                {
                    _middleBannerItems.Add(new BannerViewModel(bannerItem, index, StringTable.GetString3422()));
                }
                // Middle banners get one placeholder when the response has none.
                if (_middleBannerItems.Count == 0)
                {
                    var place = new BannerViewModel(new PrideNo.Models.BannerItem(), 0, StringTable.GetString3422());
                    _middleBannerItems.Add(place);
                }
                foreach (var (item, _) in result.Data.Ranks.WithIndex())
                {
                    _rankItems.Add(new RankViewModel(item));
                }
                // Pads ranks to three slots with a hidden placeholder. None gives three hidden
                // slots, one gives the real rank plus two hidden, and two get a hidden slot
                // inserted at index 1, so [A, B] becomes [A, hidden, B]. Three or more stay as
                // they are.
                if (_rankItems.Count == 0)
                {
                    var place = new RankViewModel(new RankItem());
                    place.Show = false;
                    _rankItems.Add(place);
                    _rankItems.Add(place);
                    _rankItems.Add(place);
                }
                else if (_rankItems.Count == 1)
                {
                    var place = new RankViewModel(new RankItem());
                    place.Show = false;
                    _rankItems.Add(place);
                    _rankItems.Add(place);
                }
                else if (_rankItems.Count == 2)
                {
                    var place = new RankViewModel(new RankItem());
                    place.Show = false;
                    _rankItems.Insert(1, place);
                }
            }
        }
    }

    /// <summary>
    /// End callback for the first load: publishes the header on page 0, raises LoadEndCallback,
    /// logs the result and moves the loading view to success or error.
    /// </summary>
    private async Task LoadEndCallBack(int page, bool success)
    {
        try
        {
            if (page == 0)
            {
                try
                {
                    // Banners is replaced on every page-0 end; the other header collections are
                    // replaced only when loop banners exist.
                    Banners = new ObservableCollection<BannerViewModel>(_loopBannerItems);
                    if (!Banners.IsNullOrEmpty())
                    {
                        var newSmallBanners = new List<BannerViewModel>(_smallBannerItems);
                        int index = 0;
                        int bannersCount = _smallBannerItems.CountOrZero();
                        // Cycles the real small banners by index modulo their count until there
                        // are two; [X] would become [X, X]. With no banners the loop doesn't run.
                        while (newSmallBanners.CountOrZero() < 2 && bannersCount > 0)
                        {
                            newSmallBanners.Add(_smallBannerItems[index % bannersCount]);
                            ++index;
                        }
                        SmallBanners = new ObservableCollection<BannerViewModel>(newSmallBanners);
                        MiddleBanners = new ObservableCollection<BannerViewModel>(_middleBannerItems);
                        Ranks = new ObservableCollection<RankViewModel>(_rankItems);
                        // Sends one tracking event per rank slot, placeholders included, with the
                        // rank's value and link.
                        foreach (var rank in Ranks)
                        {
                            App.GetService<SensorsReporter>().Track(StringTable.GetString3404(), new Dictionary<string, object> {
                            {StringTable.StringAt2044(), rank.Item.Rank},
                            {StringTable.CachedString2107(), rank.Item.Link},
                        });
                        }
                    }
                    // Drops the loop, small and rank staging lists after publishing; only a start
                    // callback that fetches builds them again.
                    _loopBannerItems = null;
                    _smallBannerItems = null;
                    _rankItems = null;
                }
                catch (Exception ex)
                {
                    Log.Error(ex, StringTable.GetString3411());
                }
            }
            LoadEndCallback?.Invoke(this, new PageLoadArgs(page));
            // The page counts as really empty only when both the banners and the wallpaper list
            // are empty.
            var isReallyEmpty = Banners.IsNullOrEmpty() && LoadingCollection.IsNullOrEmpty();
            var log = $"{StringTable.GetString3412()}{CategoryId}{StringTable.GetString3407()}{page}{StringTable.StringEntry3401()}{success}" +
                $"{StringTable.GetString3413()}{isReallyEmpty}{StringTable.GetString3408()}{Banners.CountOrZero()}{StringTable.GetString3409()}{LoadingCollection.CountOrZero()}";
            Log.Information(log);
            if (success)
            {
                // The second argument is true only for the category that hides filters when it has
                // no banners.
                LoadingViewModel.SetSuccessState(isReallyEmpty, Banners.IsNullOrEmpty() && CategoryId == StringTable.CachedString2114());
            }
            else
            {
                LoadingViewModel.SetErrorState(isReallyEmpty, Banners.IsNullOrEmpty() && CategoryId == StringTable.CachedString2114());
            }

        }
        catch (Exception ex)
        {
            Log.Error(ex, StringTable.GetString3414());
        }
    }

    /// <summary>
    /// Same fetch, staging and padding as LoadStartCallBack, but it leaves the loading state alone.
    /// Both share _resourcesResp, so after one successful page-0 fetch neither fetches again.
    /// </summary>
    private async Task LoadMoreItemsStart(int page)
    {
        LoadStartCallback?.Invoke(this, new PageLoadArgs(page));
        if (page == 0 && _resourcesResp == null)
        {
            var result = await App.GetService<EngineClient>().GetTotalResources(CategoryId);
            Log.Information($"{StringTable.GetString3415()}{CategoryId}{StringTable.StringEntry3401()}{result.IsSuccess}{StringTable.CachedString2324()}{result.ErrCode}{StringTable.CachedString2325()}{result.ErrMsg}{StringTable.GetString3416()}{result.Data?.Banners?.LoopBanners.CountOrZero()}{StringTable.GetString3417()}{result.Data?.Banners?.MiddleBanners.CountOrZero()}{StringTable.GetString3418()}{result.Data?.Banners?.SmallBanners.CountOrZero()}{StringTable.GetString3419()}{result.Data?.Ranks.CountOrZero()}");

            _loopBannerItems = new List<BannerViewModel>();
            _smallBannerItems = new List<BannerViewModel>();
            _middleBannerItems = new List<BannerViewModel>();
            _rankItems = new List<RankViewModel>();
            if (result.IsSuccess && result.Data != null && result.Data.Banners != null)
            {
                _resourcesResp = result.Data;
                foreach (var (bannerItem, index) in result.Data.Banners.LoopBanners.WithIndex())
                {
                    _loopBannerItems.Add(new BannerViewModel(bannerItem, index, StringTable.GetString3420()));
                }
                foreach (var (bannerItem, index) in result.Data.Banners.SmallBanners.WithIndex())
                {
                    _smallBannerItems.Add(new BannerViewModel(bannerItem, index, StringTable.GetString3421()));
                }
                if (_smallBannerItems.Count == 0)
                {
                    var place1 = new BannerViewModel(new PrideNo.Models.BannerItem(), 0, StringTable.GetString3421());
                    var place2 = new BannerViewModel(new PrideNo.Models.BannerItem(), 1, StringTable.GetString3421());
                    _smallBannerItems.Add(place1);
                    _smallBannerItems.Add(place2);
                }
                else if (_smallBannerItems.Count == 1)
                {
                    var place2 = new BannerViewModel(new PrideNo.Models.BannerItem(), 1, StringTable.GetString3421());
                    _smallBannerItems.Add(place2);
                }
                foreach (var (bannerItem, index) in result.Data.Banners.MiddleBanners.WithIndex())
                {
                    _middleBannerItems.Add(new BannerViewModel(bannerItem, index, StringTable.GetString3422()));
                }
                if (_middleBannerItems.Count == 0)
                {
                    var place = new BannerViewModel(new PrideNo.Models.BannerItem(), 0, StringTable.GetString3422());
                    _middleBannerItems.Add(place);
                }
                foreach (var (item, _) in result.Data.Ranks.WithIndex())
                {
                    _rankItems.Add(new RankViewModel(item));
                }
                if (_rankItems.Count == 0)
                {
                    var place = new RankViewModel(new RankItem());
                    place.Show = false;
                    _rankItems.Add(place);
                    _rankItems.Add(place);
                    _rankItems.Add(place);
                }
                else if (_rankItems.Count == 1)
                {
                    var place = new RankViewModel(new RankItem());
                    place.Show = false;
                    _rankItems.Add(place);
                    _rankItems.Add(place);
                }
                else if (_rankItems.Count == 2)
                {
                    var place = new RankViewModel(new RankItem());
                    place.Show = false;
                    _rankItems.Insert(1, place);
                }
            }
        }
    }

    /// <summary>
    /// Publishes the header the same way as LoadEndCallBack, then raises LoadBannerEndCallback and
    /// hands SetBannerState the list and banner emptiness instead of a success or error state.
    /// </summary>
    private async Task LoadMoreItemsEnd(int page)
    {
        try
        {
            if (page == 0)
            {
                try
                {
                    Banners = new ObservableCollection<BannerViewModel>(_loopBannerItems);
                    if (!Banners.IsNullOrEmpty())
                    {
                        var newSmallBanners = new List<BannerViewModel>(_smallBannerItems);
                        int index = 0;
                        int bannersCount = _smallBannerItems.CountOrZero();
                        while (newSmallBanners.CountOrZero() < 2 && bannersCount > 0)
                        {
                            newSmallBanners.Add(_smallBannerItems[index % bannersCount]);
                            ++index;
                        }
                        SmallBanners = new ObservableCollection<BannerViewModel>(newSmallBanners);
                        MiddleBanners = new ObservableCollection<BannerViewModel>(_middleBannerItems);
                        Ranks = new ObservableCollection<RankViewModel>(_rankItems);
                        foreach (var rank in Ranks)
                        {
                            App.GetService<SensorsReporter>().Track(StringTable.GetString3404(), new Dictionary<string, object> {
                            {StringTable.StringAt2044(), rank.Item.Rank},
                            {StringTable.CachedString2107(), rank.Item.Link},
                        });
                        }
                    }
                    _loopBannerItems = null;
                    _smallBannerItems = null;
                    _rankItems = null;
                }
                catch (Exception ex)
                {
                    Log.Error(ex, StringTable.GetString3405());
                }
            }
            LoadBannerEndCallback?.Invoke(this, new PageLoadArgs(page));
            string log = $"{StringTable.GetString3406()}{CategoryId}{StringTable.GetString3407()}{page}" +
                $"{StringTable.GetString3408()}{Banners.CountOrZero()}{StringTable.GetString3409()}{LoadingCollection.CountOrZero()}";
            Log.Information(log);
            LoadingViewModel.SetBannerState(LoadingCollection.IsNullOrEmpty(), Banners.IsNullOrEmpty());
        }
        catch (Exception ex)
        {
            Log.Error(ex, StringTable.GetString3410());
        }
    }

    /// <summary>
    /// Logs the category, code and message, and shows the message as a main error toast.
    /// </summary>
    private void LoadErrorCallBack(int code, string message)
    {
        Log.Warning($"{StringTable.CachedString2323()}{CategoryId}{StringTable.CachedString2324()}{code}{StringTable.CachedString2325()}{message}");
        ToastsHelper.ShowMainError(message);
    }

    /// <summary>
    /// Runs the rank's click command, then holds the semaphore for one second so clicks that arrive
    /// meanwhile return at the CurrentCount check.
    /// </summary>
    public async void RankClick(int index)
    {
        if (_semaphoreSlim.CurrentCount <= 0)
        {
            return;
        }
        try
        {
            await _semaphoreSlim.WaitAsync();
            // Indexes at or past Ranks.Count are ignored; Ranks is padded to at least three slots
            // whenever a header was published.
            if (Ranks.Count > index)
            {
                // The command is started without awaiting, so the one-second hold begins right
                // away.
                Ranks[index].RankClickedCommand.ExecuteAsync(null);
            }
            await Task.Delay(1000);
        }
        catch (Exception ex)
        {
            Log.Error(ex, StringTable.GetString3423());
        }
        finally
        {
            // Releases even after an exception, so later clicks are accepted again.
            _semaphoreSlim.Release();
        }
    }

    [RelayCommand]
    private async Task Refresh()
    {
        // Clears the exposure sets after the refresh, so wallpapers seen before it can be reported
        // again.
        await LoadingCollection.RefreshAsync();
        ClearExposeItems();
    }

    [RelayCommand]
    private async Task RefreshIfEmpty()
    {
        if (LoadingCollection.IsNullOrEmpty())
        {
            await LoadingCollection.RefreshAsync();
        }
    }

    /// <summary>
    /// Restarts from page 0 when nothing is loaded; otherwise retries only the next page and keeps
    /// the items already loaded.
    /// </summary>
    [RelayCommand]
    private async Task AutoRetryLoad()
    {
        if (LoadingCollection.IsNullOrEmpty())
        {
            await LoadingCollection.RefreshAsync();
        }
        else
        {
            await LoadingCollection.RetryLoadMoreAsync();
        }
    }

    /// <summary>
    /// Both empty gives a full refresh, banners alone missing refreshes only the banners, and when
    /// banners exist nothing happens.
    /// </summary>
    [RelayCommand]
    private async Task RetryLoadBanner()
    {
        var bannersEmpty = Banners.IsNullOrEmpty();
        var itemsEmpty = LoadingCollection.IsNullOrEmpty();
        if (bannersEmpty && itemsEmpty)
        {
            await LoadingCollection.RefreshAsync();
        }
        else if (bannersEmpty)
        {
            await LoadingCollection.RefreshBannerAsync();
        }
    }

    /// <summary>
    /// Queues the wallpapers at indexes start through end, both included; indexes outside the
    /// loaded list are skipped. Example: start -2 and end 3 with two items loaded queue indexes 0
    /// and 1.
    /// </summary>
    public void AddExposeItem(int start, int end)
    {
        lock (_reportLock)
        {
            for (int i = start; i <= end; i++)
            {
                if (i >= 0 && i < LoadingCollection.CountOrZero())
                {
                    var wallpaperId = LoadingCollection[i].WallpaperInfo.Id;
                    // An id already reported or already pending isn't queued again for that report
                    // path.
                    if (!_reportedExposeItems.Contains(wallpaperId) &&
                       !_exposeItems.Contains(wallpaperId))
                    {
                        _exposeItems.Add(wallpaperId);
                    }
                    if (!_reportedExposeLongItems.Contains(wallpaperId) &&
                        !_exposeLongItems.Contains(wallpaperId))
                    {
                        _exposeLongItems.Add(wallpaperId);
                    }
                }
            }
        }
    }

    private void ClearExposeItems()
    {
        lock (_reportLock)
        {
            _exposeItems.Clear();
            _reportedExposeItems.Clear();
            _exposeLongItems.Clear();
            _reportedExposeLongItems.Clear();
        }
    }

    /// <summary>
    /// Reports pending ids for this category to the engine client; while the user isn't logged in,
    /// pending ids stay queued.
    /// </summary>
    [RelayCommand]
    private async Task ReportExposeItems()
    {
        if (LoginHelper.IsUnlogin()) return;
        var wallpaperIds = new HashSet<string>();
        // Ids are taken and marked reported under the lock, before the network call, so a second
        // call running meanwhile finds an empty set.
        lock (_reportLock)
        {
            if (_exposeItems.IsNullOrEmpty()) return;
            wallpaperIds.AddRange(_exposeItems);
            _exposeItems.Clear();
            _reportedExposeItems.AddRange(wallpaperIds);
        }
        Log.Debug(StringTable.GetString3424() + wallpaperIds.JsonStringify());
        await App.GetService<EngineClient>().ReportViewedWallpapers(CategoryId, wallpaperIds.ToList());
    }

    /// <summary>
    /// Sends a tracking event for each loaded wallpaper with this id, including its list position,
    /// then opens the detail page whether or not a match was found.
    /// </summary>
    public void DetailClick(string id)
    {
        //埋点、高热度查询
        foreach (var (_wallpaper, index) in LoadingCollection.WithIndex())
        {
            if (_wallpaper.WallpaperInfo.Id == id)
            {
                var info = _wallpaper.WallpaperInfo;
                var dic = SensorsReportHelper.CreateWallpaperData(info);
                // Categories are joined with the same separator GetQuery uses for tag ids.
                dic[StringTable.StringAt1779()] = info.Categories.Join(StringTable.CachedString1647());
                dic[StringTable.CachedString2243()] = info.HotValue;
                dic[StringTable.StringAt2044()] = index;
                App.GetService<SensorsReporter>().Track(StringTable.CachedString2244(), dic);
            }
        }
        App.GetService<MainRouterService>().GotoWallpaperDetailPage(id, null);
    }

    private List<BannerViewModel>? _loopBannerItems;
    private List<BannerViewModel>? _smallBannerItems;
    private List<BannerViewModel>? _middleBannerItems;
    private List<RankViewModel>? _rankItems;

    /// <summary>
    /// Sends one analytics event for each loaded wallpaper whose id was pending, with its position
    /// and the page stack; unlike ReportExposeItems it doesn't check login.
    /// </summary>
    [RelayCommand]
    private async Task ReportExposeItemsUnload()
    {
        var wallpaperIds = new HashSet<string>();
        //过滤重复上报
        lock (_reportLock)
        {
            if (_exposeLongItems.IsNullOrEmpty()) return;
            wallpaperIds.AddRange(_exposeLongItems);
            _exposeLongItems.Clear();
            _reportedExposeLongItems.AddRange(wallpaperIds);
        }

        //埋点曝光
        foreach (var (_wallpaper, index) in LoadingCollection.WithIndex())
        {
            // Pending ids no longer in the loaded list produce no event, but they still count as
            // reported.
            if (wallpaperIds.Contains(_wallpaper.WallpaperInfo.Id))
            {
                var info = _wallpaper.WallpaperInfo;
                var dic = SensorsReportHelper.CreateWallpaperData(info, CurrentPageStack);
                dic[StringTable.StringAt1779()] = info.Categories.Join(StringTable.CachedString1647());
                dic[StringTable.CachedString2243()] = info.HotValue;
                dic[StringTable.StringAt2044()] = index;
                App.GetService<SensorsReporter>().Track(StringTable.StringEntry3394(), dic);
            }
        }
    }

    /// <summary>
    /// With no category guide key, a default key is stored and shown. The service call isn't
    /// awaited and the method has no await, so it returns as soon as the call is started.
    /// </summary>
    public async Task ShowGuideAsync(bool forceShow)
    {
        if (_currentGuideKey.IsNullOrEmpty())
        {
            _currentGuideKey = StringTable.CachedString1657();
        }
        // forceShow is passed through unchanged; the constructor always passes false.
        App.GetService<UserGuideService>().ShowWallpaperGuideAsync(_currentGuideKey, forceShow);
    }



    /// <summary>
    /// Records that the current guide was closed, using the same key-to-flag mapping as
    /// UpdateShowCategoryGuideBtn. The default key stored by ShowGuideAsync matches no branch, so
    /// nothing is recorded for it.
    /// </summary>
    public async Task CloseGuideAsync()
    {
        if (_currentGuideKey == StringTable.CachedString1658())
        {
            App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasClosedWallpaperMouseGuide = true;
        }
        else if (_currentGuideKey == StringTable.CachedString1660())
        {
            App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasClosedWallpaperCustomGuide = true;
        }
        else if (_currentGuideKey == StringTable.CachedString1659())
        {
            App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasClosedWallpaperMusicGuide = true;
        }
        else if (_currentGuideKey == StringTable.CachedString1661())
        {
            App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasClosedWallpaperTimeGuide = true;
        }
        else if (_currentGuideKey == StringTable.CachedString1662())
        {
            App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasClosedWallpaperMonitorGuide = true;
        }
        else if (_currentGuideKey == StringTable.CachedString1663())
        {
            App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasClosedWallpaperCloudMusicGuide = true;
        }
        else if (_currentGuideKey == StringTable.CachedString1664())
        {
            App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasClosedWallpaperGameGuide = true;
        }
        else if (_currentGuideKey == StringTable.CachedString1665())
        {
            App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasClosedWallpaperHarmonizationGuide = true;
        }
    }
}

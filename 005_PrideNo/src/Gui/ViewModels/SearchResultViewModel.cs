/*
 * Drives a search results page for one keyword, backed by three incremental collections: matching
 * users, wallpapers matched by description, and keyword-independent suggestions. Each collection
 * reports page starts and ends through callbacks. These callbacks update one loading view model
 * per section, plus an aggregate LoadingViewModel that reports success only after both the users
 * and description collections have finished their first page. Short previews are slices of the
 * already loaded collections, and a separate paged user list is fetched directly through
 * GetUsersResp. Exposure and click events for wallpapers are sent to SensorsReporter with each
 * item's index in its collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common.Extensions;
using PrideNo.Events;
using PrideNo.Helpers;
using PrideNo.Models;
using PrideNo.Net;
using PrideNo.Services;
using Common.UI.Models;
using Microsoft.UI.Dispatching;
using Serilog;
using WinUIEx;
using Common.Services;

namespace PrideNo.Gui.ViewModels;

[ObservableObject]
public partial class SearchResultViewModel
{
    public event EventHandler<PageLoadArgs>? LoadStartCallback;
    /// <summary>
    /// Raised with null arguments from whichever first-page finish callback (users or description)
    /// completes last, so listeners learn when the whole page has its initial data.
    /// </summary>
    public event EventHandler<PageLoadArgs>? LoadEndCallback;

    #region Obsevable Property

    /// <summary>
    /// Aggregate state for the whole page; it combines the users and description collections, and
    /// its RefreshFinish is recomputed from theirs.
    /// </summary>
    [ObservableProperty] 
    private LoadingViewModel _loadingViewModel = new LoadingViewModel();

    /// <summary>
    /// Section state for the users collection, driven by UsersPageLoadingCallback and
    /// UsersPageLoadFinishCallback.
    /// </summary>
    [ObservableProperty] 
    private LoadingViewModel _loadingUsersViewModel = new LoadingViewModel();

    [ObservableProperty] 
    private LoadingViewModel _loadingTagWallpapersViewModel = new LoadingViewModel();

    /// <summary>
    /// Section state for the description wallpaper collection, driven by PageLoadingCallback and
    /// PageLoadFinishCallback.
    /// </summary>
    [ObservableProperty] 
    private LoadingViewModel _loadingDescriptionWallpapersViewModel = new LoadingViewModel();

    /// <summary>
    /// Section state for the suggestion collection, driven by the lambdas passed in the keyword
    /// constructor.
    /// </summary>
    [ObservableProperty] 
    private LoadingViewModel _loadingSuggestionWallpapersViewModel = new LoadingViewModel();

    /// <summary>
    /// The collections read this through parameterGetter at fetch time, so a changed keyword
    /// applies to the next page they request.
    /// </summary>
    [ObservableProperty] 
    private string _keyword;

    [ObservableProperty] 
    private int _tabIndex = 0;

    #endregion

    #region 搜索的 Users
    /// <summary>
    /// Total user count reported by the last GetUsersResp call, or 0 after a failed call.
    /// </summary>
    [ObservableProperty]
    private int _userResultCount;

    [ObservableProperty]
    private bool _userHasPrevious;

    [ObservableProperty]
    private bool _userHasMore;

    /// <summary>
    /// True when either direction of user paging is available; recomputed at the end of
    /// GetUsersResp.
    /// </summary>
    [ObservableProperty]
    private bool _userShowNavi;

    /// <summary>
    /// Set by InitPreviewLoader when the server total exceeds the preview size, e.g. 10 users with
    /// a preview of 4 gives true.
    /// </summary>
    [ObservableProperty]
    private bool _hasMoreUsers = false;

    /// <summary>
    /// Replaced with a new collection on every GetUsersResp call, including an empty one when the
    /// request fails.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<SearchUserResultViewModel> _userResultList;

    [ObservableProperty]
    private ObservableCollection<SearchUserResultViewModel> _searchingUsersPreview = [];

    [ObservableProperty]
    private IncrementalLoadingCollection<SearchUsersSource, SearchUserResultViewModel> _searchingUsersCollection;

    #endregion

    #region 搜索的 Wallpapers

    /// <summary>
    /// Filled by GetHintCountAsync from the server total; 0 when that request fails.
    /// </summary>
    [ObservableProperty]
    private int _wallpaperResultCount;

    [ObservableProperty]
    private int _searchingByTagsResultCount;

    [ObservableProperty]
    private bool _hasMoreTagWallpapers = false;

    [ObservableProperty]
    private bool _hasMoreDescriptionWallpapers = false;

    [ObservableProperty]
    private ObservableCollection<WallpaperItemViewModel> _searchingByDescriptionPreview = [];

    [ObservableProperty]
    private ObservableCollection<WallpaperItemViewModel> _searchingByTagsPreview = [];

    /// <summary>
    /// Holds the wallpapers matched by description; it is the collection behind the description
    /// preview and the click and exposure reports.
    /// </summary>
    [ObservableProperty]
    private IncrementalLoadingCollection<SearchSource, WallpaperItemViewModel> _loadingCollection;

    [ObservableProperty]
    private IncrementalLoadingCollection<SearchByTagsSource, WallpaperItemViewModel> _searchingByTagsCollection;

    [ObservableProperty]
    private IncrementalLoadingCollection<SearchSuggestionSource, WallpaperItemViewModel> _searchSuggestionCollection;

    #endregion

    [ObservableProperty] 
    private bool _showAllScrollToTopBtn = false;
    [ObservableProperty] 
    private bool _showTagsScrollToTopBtn = false;
    [ObservableProperty] 
    private bool _showDescriptionScrollToTopBtn = false;
    [ObservableProperty] 
    private bool _showEmptyScrollToTopBtn = false;
    [ObservableProperty]
    private bool _showAuthorScrollToTopBtn = false;

    /// <summary>
    /// Zero-based index of the last user page that loaded successfully; GetUsersResp changes it
    /// only on success.
    /// </summary>
    private int PreUserpage;

    /// <summary>
    /// Serves as both the preview length and the page size GetUsersResp requests; it defaults to 4
    /// and is changed through SetUserHintCount.
    /// </summary>
    private int itemCountPerPage = 4;

    // 关联父级PageStack(搜索第二级PageStack, 且有可能在当前PageStack内搜索)
    public PageStack? CurrentPageStack;

    /// <summary>
    /// Only the keyword constructor creates the incremental collections; with this constructor they
    /// remain null.
    /// </summary>
    public SearchResultViewModel()
    {
    }
    public SearchResultViewModel(string keyword)
    {
        // Set before the collections are built so the first fetch triggered by Refresh already
        // sees the keyword.
        Keyword = keyword;
        SearchingUsersCollection = new IncrementalLoadingCollection<SearchUsersSource, SearchUserResultViewModel>(
            itemsPerPage: 24, // 需是2的倍数
            parameterGetter: () => this.Keyword,
            onEndLoading: this.UsersPageLoadFinishCallback,
            onStartLoading: this.UsersPageLoadingCallback,
            onError: (page, msg) => ToastsHelper.ShowMainError(msg)
        );

        LoadingCollection = new IncrementalLoadingCollection<SearchSource, WallpaperItemViewModel>(
            itemsPerPage: 24, // 需是2的倍数
            parameterGetter: () => this.Keyword,
            onEndLoading: this.PageLoadFinishCallback,
            onStartLoading: this.PageLoadingCallback,
            onError: (page, msg) => ToastsHelper.ShowMainError(msg)
        );

        // No parameterGetter is passed here because SearchSuggestionSource ignores its parameter
        // and fetches recommendations that do not depend on the keyword.
        SearchSuggestionCollection = new IncrementalLoadingCollection<SearchSuggestionSource, WallpaperItemViewModel>(
            itemsPerPage: 24, // 需是2的倍数
            onEndLoading: async (page, isHead) =>
            {
                // The boolean chooses between the success path (true) and the error path (false)
                // for this section.
                if (isHead)
                {
                    LoadingSuggestionWallpapersViewModel.SetSuccessState(SearchSuggestionCollection.IsNullOrEmpty(), false);
                    // The "finished" footer shows only when there are items and no more pages,
                    // e.g. 30 items with HasMoreItems false gives true, while an empty result
                    // shows the empty page instead.
                    LoadingSuggestionWallpapersViewModel.ShowLoadFinished = !SearchSuggestionCollection.HasMoreItems && !LoadingSuggestionWallpapersViewModel.ShowEmptyPage;
                }
                else
                {
                    LoadingSuggestionWallpapersViewModel.SetErrorState(SearchSuggestionCollection.IsNullOrEmpty(), false);
                }
            },
            onStartLoading: async page =>
            {
                // Only the first page puts the section into its full loading state; later pages
                // pass false.
                LoadingSuggestionWallpapersViewModel.SetLoadState(page == 0);
            },
            onError: (page, msg) => ToastsHelper.ShowMainError(msg)
        );

        // Started without awaiting so the constructor returns at once while the first pages load
        // in the background.
        _ = Refresh();
    }

    #region SearchResultsPage ---- 顶部刷新 以及 相关 Source 的处理

    /// <summary>
    /// The bool is true on success. isEmpty covers both users and wallpapers because the aggregate
    /// view is empty only when neither section has results.
    /// </summary>
    private async Task PageLoadFinishCallback(int page, bool back)
    {
        bool isEmpty = SearchingUsersCollection.IsNullOrEmpty() && LoadingCollection.IsNullOrEmpty();

        if (back)
        {
            LoadingDescriptionWallpapersViewModel.SetSuccessState(LoadingCollection.IsNullOrEmpty(), false);
            LoadingDescriptionWallpapersViewModel.ShowLoadFinished = !LoadingCollection.HasMoreItems &&
                                                                     !LoadingDescriptionWallpapersViewModel.
                                                                         ShowEmptyPage;
        }
        else
        {
            // On failure the aggregate and the description section both switch to error, each
            // using its own emptiness check.
            LoadingViewModel.SetErrorState(isEmpty, false);
            LoadingDescriptionWallpapersViewModel.SetErrorState(LoadingCollection.IsNullOrEmpty(), false);
        }

        // After the first page, this section marks itself done. The aggregate finishes only when
        // the users section is also done. For example, if users finished first (true) and this
        // sets true, then true && true raises LoadEndCallback here; otherwise the users callback
        // raises it later.
        if (page == 0)
        {
            LoadingDescriptionWallpapersViewModel.RefreshFinish = true;
            LoadingViewModel.RefreshFinish = LoadingDescriptionWallpapersViewModel.RefreshFinish && LoadingUsersViewModel.RefreshFinish;
            if (LoadingViewModel.RefreshFinish)
            {
                LoadingViewModel.SetSuccessState(isEmpty, false);
                Log.Debug($"LoadFinishCallback: page = {page}, descriptionPage.IsEmpty = {isEmpty}");
                LoadEndCallback?.Invoke(this, null);

            }
        }
    }

    /// <summary>
    /// Runs before each page request from the description collection; at that moment isEmpty
    /// reflects the data already loaded.
    /// </summary>
    private async Task PageLoadingCallback(int page)
    {
        bool isEmpty = SearchingUsersCollection.IsNullOrEmpty() && LoadingCollection.IsNullOrEmpty();
        if (page == 0)
        {
            // The aggregate loading state is entered only for a first page, so scrolling for more
            // wallpapers does not reset the whole page.
            LoadingViewModel.SetLoadState(isEmpty);
        }
        Log.Debug($"PageLoadingCallback: page = {page}, descriptionPage.IsEmpty = {isEmpty}");
        LoadingDescriptionWallpapersViewModel.SetLoadState(page == 0);
    }

    /// <summary>
    /// Mirrors PageLoadFinishCallback for the users collection; the two share the RefreshFinish
    /// handshake so LoadEndCallback fires once per refresh.
    /// </summary>
    private async Task UsersPageLoadFinishCallback(int page, bool back)
    {
        bool isEmpty = SearchingUsersCollection.IsNullOrEmpty() && LoadingCollection.IsNullOrEmpty();

        if (back)
        {
            LoadingUsersViewModel.SetSuccessState(SearchingUsersCollection.IsNullOrEmpty(), false);
            LoadingUsersViewModel.ShowLoadFinished = !SearchingUsersCollection.HasMoreItems &&
                                                     !LoadingUsersViewModel.ShowEmptyPage;
        }
        else
        {
            LoadingViewModel.SetErrorState(isEmpty, false);
            LoadingUsersViewModel.SetErrorState(SearchingUsersCollection.IsNullOrEmpty(), false);
        }

        if (page == 0)
        {
            // Marks users done for this refresh; the aggregate completes only if the description
            // section has already set its flag.
            LoadingUsersViewModel.RefreshFinish = true;
            LoadingViewModel.RefreshFinish = LoadingDescriptionWallpapersViewModel.RefreshFinish && LoadingUsersViewModel.RefreshFinish;
            if (LoadingViewModel.RefreshFinish)
            {
                LoadingViewModel.SetSuccessState(isEmpty, false);
                Log.Debug($"UsersLoadFinishCallback: page = {page}, descriptionPage.IsEmpty = {isEmpty}; (LoadEndCallback != null) = {LoadEndCallback != null}");
                LoadEndCallback?.Invoke(this, null);
            }
        }
    }

    /// <summary>
    /// Mirrors PageLoadingCallback for the users collection.
    /// </summary>
    private async Task UsersPageLoadingCallback(int page)
    {
        bool isEmpty = SearchingUsersCollection.IsNullOrEmpty() && LoadingCollection.IsNullOrEmpty();
        if (page == 0)
        {
            LoadingViewModel.SetLoadState(isEmpty);
        }
        Log.Debug($"UsersLoadingCallback: page = {page}, descriptionPage.IsEmpty = {isEmpty}");
        LoadingUsersViewModel.SetLoadState(page == 0);
    }
    #endregion

    #region SimpleSearchResultsPage 预览搜索数据（当搜索数量大于指定数量时启用）
    public int GetUserHintCount()
    {
        return itemCountPerPage;
    }

    /// <summary>
    /// Changing the preview size rebuilds both previews right away, which may trigger more loading.
    /// </summary>
    public void SetUserHintCount(int count)
    {
        itemCountPerPage = count;
        InitPreviewLoader();
    }

    /// <summary>
    /// For each collection: if fewer items are loaded than the preview needs and more exist, it
    /// starts a load without awaiting it and leaves that preview unchanged. Otherwise it rebuilds
    /// the preview from the first itemCountPerPage items. Example: 2 loaded, preview 4,
    /// HasMoreItems true leads to RetryLoadMoreAsync, and the preview updates on a later call.
    /// </summary>
    private void InitPreviewLoader()
    {
        if (LoadingCollection.Count < itemCountPerPage && LoadingCollection.HasMoreItems)
        {
            LoadingCollection.RetryLoadMoreAsync();
        }
        else
        {
            SearchingByDescriptionPreview = new ObservableCollection<WallpaperItemViewModel>(LoadingCollection.Take(itemCountPerPage));
            // Compares against the server total rather than the loaded count, so the flag is right
            // even when only one page is loaded.
            HasMoreDescriptionWallpapers = LoadingCollection.Total > itemCountPerPage;
        }
        if (SearchingUsersCollection.Count < itemCountPerPage && SearchingUsersCollection.HasMoreItems)
        {
            SearchingUsersCollection.RetryLoadMoreAsync();
        }
        else
        {
            SearchingUsersPreview = new ObservableCollection<SearchUserResultViewModel>(SearchingUsersCollection.Take(itemCountPerPage));
            HasMoreUsers = SearchingUsersCollection.Total > itemCountPerPage;
        }
    }
    #endregion

    #region UserResultsPage - Scroll To Top
    /// <summary>
    /// Clears both result collections and the user paging flags, then reloads users first and
    /// description wallpapers second, one after the other.
    /// </summary>
    [RelayCommand]
    private async Task Refresh()
    {
        Log.Debug("SearchResultsViewModel.Refresh");
        SearchingUsersCollection.Clear();
        LoadingCollection.Clear();
        UserHasPrevious = false;
        UserHasMore = false;
        UserShowNavi = false;
        // Resetting all three RefreshFinish flags makes the finish callbacks wait again for both
        // first pages before raising LoadEndCallback.
        LoadingViewModel.RefreshFinish = false;
        LoadingUsersViewModel.RefreshFinish = false;
        LoadingDescriptionWallpapersViewModel.RefreshFinish = false;
        await SearchingUsersCollection.RefreshAsync();
        await LoadingCollection.RefreshAsync();
        Log.Debug("RefreshFinish = true");
    }

    [RelayCommand]
    private async Task RefreshSuggestion()
    {
        // Clears before refreshing so the old suggestions are not kept beside the new ones.
        SearchSuggestionCollection.Clear();
        await SearchSuggestionCollection.RefreshAsync();
    }
    #endregion

    #region SearchUserResults

    /// <summary>
    /// For each collection, a collection that already has items retries its next page, and an empty
    /// one starts again from a full refresh. Users are handled before wallpapers.
    /// </summary>
    [RelayCommand]
    private async Task AutoRetryLoad()
    {
        if (!SearchingUsersCollection.IsNullOrEmpty())
        {
            await SearchingUsersCollection.RetryLoadMoreAsync();
        }
        else
        {
            await SearchingUsersCollection.RefreshAsync();
        }

        if (!LoadingCollection.IsNullOrEmpty())
        {
            await LoadingCollection.RetryLoadMoreAsync();
        }
        else
        {
            await LoadingCollection.RefreshAsync();
        }
    }

    /// <summary>
    /// Sends one exposure event per loaded item in the description and suggestion collections.
    /// Position is the index within each collection, so suggestion positions start again at 0.
    /// </summary>
    [RelayCommand]
    private async Task ReportExposeItems()
    {
        foreach (var (item, idx) in LoadingCollection.WithIndex())
        {
            var wallpaperInfo = item.WallpaperInfo;
            // The current page stack is passed here, while DetailClick passes null.
            var wallpaperData = SensorsReportHelper.CreateWallpaperData(wallpaperInfo, CurrentPageStack, null);
            wallpaperData[SensorsReporter.Prop.WallpaperCategories] =
                wallpaperInfo.Categories.Join(SensorsReporter.Value.CategorySeparator);
            wallpaperData[SensorsReporter.Prop.WallpaperHotScore] = wallpaperInfo.HotValue;
            wallpaperData[SensorsReporter.Prop.WallpaperPosition] = idx;
            var sensorsReporter = App.GetService<SensorsReporter>();
            sensorsReporter.Track(SensorsReporter.Event.EvResultsExposeItem, wallpaperData);
        }
        foreach (var (item, idx) in SearchSuggestionCollection.WithIndex())
        {
            var wallpaperInfo = item.WallpaperInfo;
            var wallpaperData = SensorsReportHelper.CreateWallpaperData(wallpaperInfo, CurrentPageStack, null);
            wallpaperData[SensorsReporter.Prop.WallpaperCategories] =
                wallpaperInfo.Categories.Join(SensorsReporter.Value.CategorySeparator);
            wallpaperData[SensorsReporter.Prop.WallpaperHotScore] = wallpaperInfo.HotValue;
            wallpaperData[SensorsReporter.Prop.WallpaperPosition] = idx;
            var sensorsReporter = App.GetService<SensorsReporter>();
            sensorsReporter.Track(SensorsReporter.Event.EvResultsExposeItem, wallpaperData);
        }
    }

    /// <summary>
    /// Reports a click for every item with this id in either collection, so an id present in both
    /// produces two events. It then navigates to the detail page whether or not any item matched.
    /// </summary>
    public void DetailClick(string id)
    {
        foreach (var (item, idx) in LoadingCollection.WithIndex())
        {
            if (item.WallpaperInfo.Id == id)
            {
                var wallpaperInfo = item.WallpaperInfo;
                var wallpaperData = SensorsReportHelper.CreateWallpaperData(wallpaperInfo, null, null);
                wallpaperData[SensorsReporter.Prop.WallpaperCategories] =
                    wallpaperInfo.Categories.Join(SensorsReporter.Value.CategorySeparator);
                wallpaperData[SensorsReporter.Prop.WallpaperHotScore] = wallpaperInfo.HotValue;
                wallpaperData[SensorsReporter.Prop.WallpaperPosition] = idx;
                var sensorsReporter = App.GetService<SensorsReporter>();
                sensorsReporter.Track(SensorsReporter.Event.EvResultsClickItem, wallpaperData);
            }
        }
        foreach (var (item, idx) in SearchSuggestionCollection.WithIndex())
        {
            if (item.WallpaperInfo.Id == id)
            {
                var wallpaperInfo = item.WallpaperInfo;
                var wallpaperData = SensorsReportHelper.CreateWallpaperData(wallpaperInfo, null, null);
                wallpaperData[SensorsReporter.Prop.WallpaperCategories] =
                    wallpaperInfo.Categories.Join(SensorsReporter.Value.CategorySeparator);
                wallpaperData[SensorsReporter.Prop.WallpaperHotScore] = wallpaperInfo.HotValue;
                wallpaperData[SensorsReporter.Prop.WallpaperPosition] = idx;
                var sensorsReporter = App.GetService<SensorsReporter>();
                sensorsReporter.Track(SensorsReporter.Event.EvResultsClickItem, wallpaperData);
            }
        }
        var mainRouterService = App.GetService<MainRouterService>();
        mainRouterService.GotoWallpaperDetailPage(id, null);
    }


    /// <summary>
    /// Does nothing on the first page; otherwise it loads the previous page.
    /// </summary>
    [RelayCommand]
    private async Task UserResultBackward()
    {
        if (PreUserpage > 0)
            await GetUsersResp(PreUserpage - 1);
    }

    /// <summary>
    /// Requests the next page without checking UserHasMore; if the request fails, PreUserpage stays
    /// where it was.
    /// </summary>
    [RelayCommand]
    private async Task UserResultForward()
    {
        await GetUsersResp(PreUserpage + 1);
    }

    /// <summary>
    /// Reloads the paged user list from page 0.
    /// </summary>
    [RelayCommand]
    private async Task RefreshUserResult()
    {
        await GetUsersResp(0);
    }

    #endregion

    #region Increment Source
    /// <summary>
    /// Treats the parameter as the search keyword. It maps each returned record to a
    /// WallpaperItemViewModel, yields an empty sequence when there are no records, and takes the
    /// total from the response or 0 when Data is null.
    /// </summary>
    public class SearchSource : IIncrementalSource<WallpaperItemViewModel>
    {
        public async Task<IncrementalResult<WallpaperItemViewModel>> GetPagedItemsAsync(int pageIndex, int pageSize,
            object? paramter, CancellationToken cancellationToken = default)
        {
            // The `as` cast gives null for a non-string parameter, and the null-forgiving operator
            // then passes it on unchanged.
            var tag = paramter as string;
            Log.Information($"loading wallpaper search result of {tag}, page is {pageIndex}");
            var resp = await App.GetService<EngineClient>().GetWallpapersBySearch(tag!, pageIndex, pageSize);
            return resp.ToIncrementalResult(n => n.Records.IsNullOrEmpty() ? [] : n.Records.WithIndex().Select((tuple) =>
            {
                var item = tuple.Item1;
                var info = item;
                var wallpaperItem = new WallpaperItemViewModel(info);
                return wallpaperItem;
            }), resp.Data?.Total ?? 0);
        }
    }

    /// <summary>
    /// Same mapping as SearchSource, but it queries wallpapers by tag.
    /// </summary>
    public class SearchByTagsSource : IIncrementalSource<WallpaperItemViewModel>
    {
        public async Task<IncrementalResult<WallpaperItemViewModel>> GetPagedItemsAsync(int pageIndex, int pageSize,
            object? paramter, CancellationToken cancellationToken = default)
        {
            var tag = paramter as string;
            Log.Information($"loading wallpaper search result of {tag}, page is {pageIndex}");
            var resp = await App.GetService<EngineClient>().SearchWallpapersByTag(tag!, pageIndex, pageSize);
            return resp.ToIncrementalResult(n => n.Records.IsNullOrEmpty() ? [] : n.Records.WithIndex().Select((tuple) =>
            {
                var item = tuple.Item1;
                var info = item;
                var wallpaperItem = new WallpaperItemViewModel(info);
                return wallpaperItem;
            }), resp.Data?.Total ?? 0);
        }
    }

    /// <summary>
    /// Builds user view models from the records; a null Records list yields an empty page.
    /// </summary>
    public class SearchUsersSource : IIncrementalSource<SearchUserResultViewModel>
    {
        public async Task<IncrementalResult<SearchUserResultViewModel>> GetPagedItemsAsync(int pageIndex, int pageSize,
            object? paramter, CancellationToken cancellationToken = default)
        {
            var tag = paramter as string;
            Log.Information($"loading user search result of {tag}, page is {pageIndex}");
            var resp = await App.GetService<EngineClient>().GetUsersBySearch(tag!, pageIndex, pageSize);
            return resp.ToIncrementalResult(n =>
            {
                var searchUserResultList = new List<SearchUserResultViewModel>();
                n.Records?.ForEach(p =>
                {
                    // Users without an avatar get the default avatar constant so the view always
                    // has an image source.
                    var rawAvatar = p.Avatar.NullOrEmptyDefault(Constants.DEFAULT_AVATAR);
                    searchUserResultList.Add(new SearchUserResultViewModel(p.Id, p.Nickname, rawAvatar,
                        p.Intro, p.Wallpapers, p.WallpapersDisplay));
                });
                return searchUserResultList;
            }, resp.Data?.Total ?? 0);
        }
    }

    /// <summary>
    /// Fetches search recommendations by page index and size only; the parameter is not used.
    /// </summary>
    public class SearchSuggestionSource: IIncrementalSource<WallpaperItemViewModel>
    {
        public async Task<IncrementalResult<WallpaperItemViewModel>> GetPagedItemsAsync(int pageIndex, int pageSize,
            object? paramter, CancellationToken cancellationToken = default)
        {
            Log.Information($"loading wallpaper search suggestions ... {pageIndex}");
            var resp = await App.GetService<EngineClient>().GetWallpapersSearchRecommendations(pageIndex, pageSize);
            return resp.ToIncrementalResult(n => n.Records.IsNullOrEmpty() ? [] : n.Records.WithIndex().Select((tuple) =>
            {
                var item = tuple.Item1;
                var info = item;
                var wallpaperItem = new WallpaperItemViewModel(info);
                return wallpaperItem;
            }), resp.Data?.Total ?? 0);
        }
    }
    #endregion

    /// <summary>
    /// Fetches one page of users directly, outside the incremental collections, with
    /// itemCountPerPage as the page size. Example: page 1 succeeds with HasNextPage false, so
    /// UserHasMore is false, UserHasPrevious is true and UserShowNavi is true.
    /// </summary>
    private async Task GetUsersResp(int page)
    {
        var engine = App.GetService<EngineClient>();
        var tmp = new List<SearchUserResultViewModel>();
        var ret = await engine.GetUsersBySearch(Keyword, page, itemCountPerPage);
        if (ret.IsSuccess && ret.Data != null)
        {
            // Recorded only on success, so Backward and Forward step from the last page that
            // really loaded.
            PreUserpage = page;
            ret.Data.Records?.ForEach(p =>
            {
                var rawAvatar = p.Avatar.NullOrEmptyDefault(Constants.DEFAULT_AVATAR);
                tmp.Add(new SearchUserResultViewModel(p.Id, p.Nickname, rawAvatar,
                    p.Intro, p.Wallpapers, p.WallpapersDisplay));
            });

            UserResultCount = ret.Data.Total;
            UserHasMore = ret.Data.HasNextPage;
        }
        else
        {
            // On failure the count and forward flag are cleared; the list below ends up empty
            // because nothing was added to tmp.
            ToastsHelper.ShowMainError(ret.ErrMsg);
            UserResultCount = 0;
            UserHasMore = false;
        }
        UserHasPrevious = PreUserpage > 0;
        UserShowNavi = UserHasMore || UserHasPrevious;

        UserResultList = new ObservableCollection<SearchUserResultViewModel>(tmp);
    }

    /// <summary>
    /// Returns whether the keyword changed. It does not reload anything; the new keyword reaches
    /// the collections on their next fetch, such as after Refresh.
    /// </summary>
    public bool UpdateKeyword(string keyword)
    {
        if (Keyword != keyword)
        {
            Keyword = keyword;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Requests page 0 with a page size of 1 only to read the server's total count cheaply.
    /// </summary>
    private async Task GetHintCountAsync()
    {
        var engine = App.GetService<EngineClient>();
        var ret = await engine.GetWallpapersBySearch(Keyword, 0, 1);
        if (ret.IsSuccess && ret.Data != null)
        {
            WallpaperResultCount = ret.Data.Total;
        }
        else
        {
            WallpaperResultCount = 0;
        }
    }
}

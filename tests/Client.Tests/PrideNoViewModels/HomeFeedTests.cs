/*
 * Exercises the home feed view models against the local server. IndexViewModel's category tabs
 * fall back to the list cached in UserInfoProvider, SuggestionViewModel covers the banner refresh
 * and the guide button, and the paging collection runs over SuggestionSource. Wallpapers builds
 * the JSON page bodies that the other feed tests also use.
 */
using global::Common.Interface;
using global::PrideNo.Gui.ViewModels;
using global::PrideNo.Helpers;
using global::PrideNo.Services;
using Newtonsoft.Json;
using Xunit;
using UiApp = global::PrideNo.App;

namespace Client.Tests.PrideNoViewModels;

/// <summary>
/// The home feed: the category tabs (IndexViewModel) and a category's wallpaper pages
/// (SuggestionSource under the paging collection), from the local server.
/// </summary>
public class HomeFeedTests
{
    /// <summary>
    /// Builds a page body of count records numbered from 'from', with ids feed-{i} and the overall
    /// total. For example, Wallpapers(24, 6, 30) gives feed-24 to feed-29 with total 30.
    /// </summary>
    internal static string Wallpapers(int from, int count, int total) => JsonConvert.SerializeObject(new
    {
        records = Enumerable.Range(from, count).Select(i => new { _id = "feed-" + i, name = "Wallpaper " + i, hot_value = i }),
        total,
    });

    [Fact]
    public async Task Categories_come_from_the_server_and_are_kept_for_later()
    {
        Answers.Set(("/WallpaperCategories", 200,
            """{"records":[{"category_id":"c1","category_name":"Anime"},{"category_id":"c2","category_name":"Nature"}]}"""));
        var index = new IndexViewModel();

        await index.GetWallpaperCategoriesCommand.ExecuteAsync(null);

        Assert.Equal(new[] { "c1", "c2" }, index.CategoryTagItems.Select(c => c.Id));
        Assert.Equal("Nature", index.GetCategoryName("c2"));
        var cached = UiApp.GetService<IUserInfoReader, UserInfoProvider>().CachedCategories;
        Assert.Equal(new[] { "c1", "c2" }, cached.Select(c => c.CategoryId));
    }

    [Fact]
    public async Task A_list_with_a_nameless_category_is_refused_and_the_kept_list_shown()
    {
        // Seeding the cache first shows that a rejected server list falls back to the kept list
        // rather than to an empty tab set.
        UiApp.GetService<IUserInfoReader, UserInfoProvider>().CachedCategories =
            [new() { CategoryId = "k1", CategoryName = "Kept" }];
        Answers.Set(("/WallpaperCategories", 200,
            """{"records":[{"category_id":"n1","category_name":"New"},{"category_id":"n2","category_name":""}]}"""));
        var index = new IndexViewModel();

        await index.GetWallpaperCategoriesCommand.ExecuteAsync(null);

        // The whole server list is refused, valid n1 included, because one entry has an empty
        // name; only the cached k1 tab remains and an error toast is raised.
        Assert.Equal("k1", Assert.Single(index.CategoryTagItems).Id);
        Assert.Equal(ToastViewModel.ToastLevel.Error, UiApp.MainToastViewModel.Level);
    }

    [Fact]
    public async Task With_no_categories_from_the_server_or_kept_one_All_tab_is_shown()
    {
        // With the cache cleared and a 500 answer, neither source has categories, so the single
        // All tab appears and the server's message reaches the toast.
        UiApp.GetService<IUserInfoReader, UserInfoProvider>().CachedCategories = null;
        Answers.Set(("/WallpaperCategories", 500, """{"Code":500,"Message":"busy"}"""));
        var index = new IndexViewModel();

        await index.GetWallpaperCategoriesCommand.ExecuteAsync(null);

        Assert.Equal(global::PrideNo.Gui.ViewModels.Enums.EnumExt.All, Assert.Single(index.CategoryTagItems).Id);
        Assert.Equal("busy", UiApp.MainToastViewModel.Message);
    }

    [Fact]
    public async Task Banner_and_ranking_slots_are_asked_for_the_category_again_until_the_server_has_them()
    {
        // (Banners the server does send are built with a date culture whose name is a hidden
        // string, so a category without banners is what runs here.)
        Answers.Set(("/Resources", 200, """{"banners":null,"ranks":[]}"""));
        var feed = new SuggestionViewModel(new WallpaperCategoryItemViewModel(new() { CategoryId = "c1", CategoryName = "Anime" }));
        var bannerLoads = 0;
        feed.LoadBannerEndCallback += (_, _) => bannerLoads++;

        // Each of the two refreshes with no banners raises LoadBannerEndCallback and sends its own
        // request carrying the category id.
        await feed.LoadingCollection.RefreshBannerAsync();
        await feed.LoadingCollection.RefreshBannerAsync();

        Assert.Equal(2, bannerLoads);
        Assert.Empty(feed.Banners);
        Assert.False(feed.LoadingViewModel.ShowBannerErrorPage);
        var requests = Answers.To("/Resources");
        Assert.Equal(2, requests.Count);
        Assert.All(requests, r => Assert.Contains("category_id=c1", r));
    }

    [Fact]
    public void A_category_with_an_unclosed_guide_shows_its_guide_button()
    {
        // App's EngineClient is built on the server settings when first resolved: they must point at the local server first.
        global::Client.Tests.PrideNo.PrideNoServer.Use();
        var behavior = UiApp.GetService<IUserBehaviorReader, UserBehaviorProvider>();
        behavior.HasClosedWallpaperMouseGuide = false;
        // The guide category id is read through the app's setting service, so the feed is built
        // for whatever id that service returns.
        var guideCategory = UiApp.GetService<LogicSettingService>().GetString(
            global::Resources.StringTable.CachedString2125(), global::Resources.StringTable.CachedString2306());

        var feed = new SuggestionViewModel(new WallpaperCategoryItemViewModel(new() { CategoryId = guideCategory, CategoryName = "Mouse" }));

        Assert.True(feed.ShowCatetoryGuideBtn);
    }

    [Fact]
    public async Task Feed_pages_through_the_categorys_recommendations()
    {
        Answers.Set(("/WallpaperRecommendations", request =>
            request.QueryString["page"] == "0" ? (200, Wallpapers(0, 24, 30)) : (200, Wallpapers(24, 6, 30))));
        // The category goes in under the key SuggestionSource reads it from (SuggestionViewModel.GetQuery
        // builds it); the other entries travel as request arguments.
        var feed = new IncrementalLoadingCollection<SuggestionSource, WallpaperItemViewModel>(24,
            () => new Dictionary<string, object> { [global::caa.cup.Wo()] = "c1", ["sort"] = "hot" });

        // Page size is 24 against a total of 30: the first page fills 24 and leaves more to load,
        // and the second request (page=1) brings the last 6, after which HasMoreItems turns false.
        await feed.RefreshAsync();
        Assert.Equal(24, feed.Count);
        Assert.True(feed.HasMoreItems);

        await feed.LoadMoreItemsAsync(24).AsTask();
        Assert.Equal(30, feed.Count);
        Assert.Equal(30, feed.Total);
        Assert.False(feed.HasMoreItems);
        // feed-29 is the last record of the second page, which checks that order is kept across
        // pages.
        Assert.Equal("feed-29", feed[29].WallpaperInfo.Id);
        var requests = Answers.To("/WallpaperRecommendations");
        Assert.Equal(2, requests.Count);
        Assert.All(requests, r => Assert.Contains("category_id=c1", r));
        Assert.All(requests, r => Assert.Contains("sort=hot", r));
        Assert.Contains("page=1", requests[1]);
    }
}

/*
 * Checks the search view models: a keyword history kept across instances, hot words trimmed to
 * whole rows, and the result page's users, wallpapers and suggestions loaded from canned answers.
 * Users builds one user search page, and HomeFeedTests.Wallpapers builds the wallpaper pages;
 * handlers pick a page by the "page" query parameter. The keyword constructor sets off the first
 * load, so those tests wait for LoadEndCallback, with a 20 second limit, before asserting.
 */
using global::PrideNo.Gui.ViewModels;
using Newtonsoft.Json;
using Xunit;

namespace Client.Tests.PrideNoViewModels;

/// <summary>
/// Search: the keyword history kept between runs, the server's hot words, and the result page's
/// users and wallpapers (paged) and suggestions, from the local server.
/// </summary>
public class SearchTests
{
    /// <summary>
    /// Builds count records numbered from "from", plus the total and has_next_page flag the view
    /// model pages by; for example Users(24, 2, 26, false) gives user-24 and user-25, total 26, no
    /// next page.
    /// </summary>
    private static string Users(int from, int count, int total, bool more) => JsonConvert.SerializeObject(new
    {
        records = Enumerable.Range(from, count).Select(i => new { id = "user-" + i, nickname = "User " + i, wallpapers = i }),
        total,
        has_next_page = more,
    });

    [Fact]
    public void History_keeps_the_ten_latest_keywords_newest_first_across_runs()
    {
        // A throwaway instance clears whatever history earlier runs stored, so the instance below
        // starts empty.
        new SearchRecommendViewModel().ClearHistory();
        var search = new SearchRecommendViewModel();
        Assert.False(search.HasHistory);

        // Eleven keywords k0 to k10 are one more than the ten kept, so k0 drops out; adding k5
        // again moves it to the front instead of storing it twice.
        for (var i = 0; i < 11; i++) search.AddHistoryKeyWord("k" + i);
        search.AddHistoryKeyWord("k5");

        var expected = new[] { "k5", "k10", "k9", "k8", "k7", "k6", "k4", "k3", "k2", "k1" };
        Assert.Equal(expected, search.HistoryKeywords);
        // A fresh instance sees the same list, which shows the history is stored rather than held
        // by one instance.
        var nextRun = new SearchRecommendViewModel();
        Assert.True(nextRun.HasHistory);
        Assert.Equal(expected, nextRun.HistoryKeywords);
    }

    [Fact]
    public async Task Hot_words_are_shown_in_full_rows_of_three()
    {
        // Fourteen words; the first has no shown_keyword, the rest show an upper-case form.
        var words = Enumerable.Range(1, 14).Select(i => new { keyword = "w" + i, shown_keyword = i == 1 ? null : "W" + i });
        Answers.Set(("/GetHotSearchs", 200, JsonConvert.SerializeObject(new { records = words })));
        var search = new SearchRecommendViewModel();

        await search.GetHotSearchKeywordsCommand.ExecuteAsync(null);

        // Fourteen words make four rows of three with two over; the two are dropped, leaving 12.
        // The first word falls back to its keyword w1, and Index is zero-based, so the twelfth
        // word has 11.
        Assert.Equal(12, search.HotKeywords.Count);
        Assert.Equal("w1", search.HotKeywords[0].ShownKeyword);
        Assert.Equal("W12", search.HotKeywords[11].ShownKeyword);
        Assert.Equal(11, search.HotKeywords[11].Index);
    }

    [Fact]
    public async Task Results_page_users_and_wallpapers_for_the_keyword_and_suggestions_load_apart()
    {
        // Users: page 0 gives 24 of 26 with more to come, any other page the last 2. Wallpapers:
        // page 0 gives 24 of 34, any other page the last 10. Suggestions: 5, from their own path.
        Answers.Set(
            ("/GetUsersSearch", request => request.QueryString["page"] == "0" ? (200, Users(0, 24, 26, true)) : (200, Users(24, 2, 26, false))),
            ("/GetWallpapersSearch", request => request.QueryString["page"] == "0"
                ? (200, HomeFeedTests.Wallpapers(0, 24, 34)) : (200, HomeFeedTests.Wallpapers(24, 10, 34))),
            ("/WallpapersSearchRecommendations", _ => (200, HomeFeedTests.Wallpapers(100, 5, 5))));
        var ended = new TaskCompletionSource();

        var results = new SearchResultViewModel("cat");
        results.LoadEndCallback += (_, _) => ended.TrySetResult();
        await ended.Task.WaitAsync(TimeSpan.FromSeconds(20));

        // Only the first page of users and of wallpapers arrives with the first load.
        Assert.Equal(24, results.SearchingUsersCollection.Count);
        Assert.Equal(24, results.LoadingCollection.Count);
        Assert.True(results.LoadingViewModel.ShowLoadSuccess);
        // Asking for more fetches the next wallpaper page, reaching all 34, after which the
        // collection reports no more items.
        await results.LoadingCollection.LoadMoreItemsAsync(24).AsTask();
        Assert.Equal(34, results.LoadingCollection.Count);
        Assert.False(results.LoadingCollection.HasMoreItems);
        Assert.All(Answers.To("/GetWallpapersSearch"), r => Assert.Contains("keyword=cat", r));
        // Suggestions are not part of the first load; they wait for RefreshSuggestionCommand.
        Assert.Empty(results.SearchSuggestionCollection);

        await results.RefreshSuggestionCommand.ExecuteAsync(null);
        Assert.Equal(5, results.SearchSuggestionCollection.Count);
        Assert.True(results.LoadingSuggestionWallpapersViewModel.ShowLoadSuccess);
    }

    [Fact]
    public async Task User_pages_step_forward_and_back_and_a_failed_page_keeps_the_position()
    {
        var fail = false;
        // Page p holds four users starting at user-(4p), out of 12; page 2 is the last. While fail
        // is set every request gets 500.
        Answers.Set(("/GetUsersSearch", request => fail
            ? (500, """{"Code":500,"Message":"busy"}""")
            : (200, Users(int.Parse(request.QueryString["page"]!) * 4, 4, 12, request.QueryString["page"] != "2"))));
        // Built with an initializer rather than the keyword constructor, and no first load is
        // awaited; the first forward step lands on user-4, the first record of page 1.
        var results = new SearchResultViewModel { Keyword = "cat" };

        await results.UserResultForwardCommand.ExecuteAsync(null);
        Assert.Equal("user-4", results.UserResultList[0].UserId);
        Assert.True(results.UserHasPrevious);
        Assert.True(results.UserHasMore);

        fail = true;
        // The failed page 2 empties the list and clears UserHasMore but keeps UserHasPrevious;
        // stepping back then loads page 0, which shows the position stayed at page 1 through the
        // failure.
        await results.UserResultForwardCommand.ExecuteAsync(null);
        Assert.Empty(results.UserResultList);
        Assert.False(results.UserHasMore);
        Assert.True(results.UserHasPrevious);

        fail = false;
        await results.UserResultBackwardCommand.ExecuteAsync(null);
        Assert.Equal("user-0", results.UserResultList[0].UserId);
        Assert.False(results.UserHasPrevious);
    }
}

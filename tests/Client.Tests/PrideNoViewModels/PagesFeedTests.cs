using global::PrideNo.Gui.ViewModels;
using Xunit;

namespace Client.Tests.PrideNoViewModels;

/// <summary>
/// What the pages ask of their view models, past what the view models' own tests cover: the home
/// feed reloaded with the filters chosen on its page and the results searched again for a new
/// keyword, from the local server.
/// </summary>
public class PagesFeedTests
{
    [Fact]
    public async Task The_feed_reloads_with_the_filters_chosen_on_its_page()
    {
        Answers.Set(("/WallpaperRecommendations", 200, HomeFeedTests.Wallpapers(0, 2, 2)), ("/Resources", 200, """{"banners":null,"ranks":[]}"""));
        var feed = new SuggestionViewModel(new WallpaperCategoryItemViewModel(new() { CategoryId = "c1", CategoryName = "Anime" }));

        feed.SelectedFilters = new() { ["tag"] = "nature", ["sub_tag"] = "forest" };
        await feed.RefreshCommand.ExecuteAsync(null);

        Assert.Equal(2, feed.LoadingCollection.Count);
        var request = Assert.Single(Answers.To("/WallpaperRecommendations"));
        Assert.Contains("tag=nature", request);
        Assert.Contains("sub_tag=forest", request);
        Assert.Contains("category_id=c1", request);
    }

    [Fact]
    public async Task A_new_keyword_searches_the_users_and_wallpapers_again()
    {
        Answers.Set(("/GetUsersSearch", 200, """{"records":[{"id":"user-1","nickname":"User 1"}],"total":1,"has_next_page":false}"""),
            ("/GetWallpapersSearch", 200, HomeFeedTests.Wallpapers(0, 3, 3)));
        var ended = new TaskCompletionSource();
        var results = new SearchResultViewModel("cat");
        results.LoadEndCallback += (_, _) => ended.TrySetResult();
        await ended.Task.WaitAsync(TimeSpan.FromSeconds(20));

        Assert.True(results.UpdateKeyword("dog"));
        await results.RefreshCommand.ExecuteAsync(null);
        await results.RefreshUserResultCommand.ExecuteAsync(null);

        Assert.Equal(3, results.LoadingCollection.Count);
        Assert.Equal("user-1", Assert.Single(results.UserResultList).UserId);
        Assert.Contains("keyword=dog", Answers.To("/GetWallpapersSearch").Last());
        Assert.All(Answers.To("/GetUsersSearch").TakeLast(2), r => Assert.Contains("keyword=dog", r));
    }
}

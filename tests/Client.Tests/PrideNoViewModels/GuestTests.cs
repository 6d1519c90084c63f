/*
 * Tests the guest profile and guest works view models against canned answers keyed by request
 * path, reusing HomeFeedTests.Wallpapers to build the paged wallpaper lists.
 */
using global::PrideNo.Gui.ViewModels;
using Xunit;
using UiApp = global::PrideNo.App;

namespace Client.Tests.PrideNoViewModels;

/// <summary>
/// Another user's page: the profile and the paged list of their works, from the local server.
/// </summary>
public class GuestTests
{
    [Fact]
    public async Task Profile_shows_the_users_details_and_counts_digits_when_no_display_text()
    {
        // The empty avatar string leaves the default avatar in place, and with no display text the
        // count 1234 is shown as its plain digits.
        Answers.Set(("/Users/u-7", 200, """{"id":"u-7","nickname":"Mika","avatar":"","intro":"hi","verified_author":true,"wallpapers":1234}"""));
        var guest = new GuestUserViewModel("u-7");
        var defaultAvatar = guest.Avatar;

        await guest.GetUserProfileCommand.ExecuteAsync(null);

        Assert.Equal("Mika", guest.Nickname);
        Assert.True(guest.Verified);
        Assert.Equal("1234", guest.WallpapersDisplay);
        Assert.Equal(defaultAvatar, guest.Avatar);
    }

    [Fact]
    public async Task A_failed_profile_keeps_what_was_shown_and_says_why()
    {
        Answers.Set(("/Users/u-8", 404, """{"Code":40400,"Message":"no such user"}"""));
        // The nickname is preset so the test can show that a 404 leaves it unchanged and puts the
        // server's Message into the toast.
        var guest = new GuestUserViewModel("u-8") { Nickname = "before" };

        await guest.GetUserProfileCommand.ExecuteAsync(null);

        Assert.Equal("before", guest.Nickname);
        Assert.Equal("no such user", UiApp.MainToastViewModel.Message);
    }

    [Fact]
    public async Task Works_page_through_the_users_wallpapers()
    {
        // Page 0 returns 24 of 25 records and any other page returns the last one. One refresh
        // plus one LoadMoreItemsAsync therefore reaches the total, with exactly two requests made.
        Answers.Set(("/Users/u-7/Wallpapers", request => request.QueryString["page"] == "0"
            ? (200, HomeFeedTests.Wallpapers(0, 24, 25)) : (200, HomeFeedTests.Wallpapers(24, 1, 25))));
        var works = new GuestProductionViewModel("u-7");

        await works.RefreshCommand.ExecuteAsync(null);
        Assert.Equal(24, works.LoadingCollection.Count);
        Assert.True(works.LoadingViewModel.ShowLoadSuccess);
        await works.LoadingCollection.LoadMoreItemsAsync(24).AsTask();

        Assert.Equal(25, works.LoadingCollection.Count);
        Assert.False(works.LoadingCollection.HasMoreItems);
        Assert.Equal(2, Answers.To("/Users/u-7/Wallpapers").Count);
    }
}

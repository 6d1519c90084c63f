/*
 * Each test sets the in-use list on WallpaperProcessStandIn.Serve(), loads one of the mine sources
 * through IncrementalLoadingCollection, and checks which items come back marked in use. The
 * obtained and productions lists come from canned server answers; the local list comes from rows
 * inserted into the app's database. The last test also executes the close command and polls until
 * the wallpaper process records the close.
 */
using global::Common.Consts;
using global::Common.Rpc.Models;
using global::PrideNo.Gui.ViewModels;
using global::PrideNo.Helpers;
using global::PrideNo.Models;
using global::PrideNo.Services;
using Xunit;
using UiApp = global::PrideNo.App;

namespace Client.Tests.PrideNoViewModels;

/// <summary>
/// The "mine" lists: obtained wallpapers and own productions from the local server, local imports
/// from the database; each marks the wallpaper the wallpaper process (a local RPC stand-in) reports
/// in use.
/// </summary>
public class MineTests
{
    /// <summary>
    /// An in-use record on DISPLAY1 in video format; only the id varies between tests.
    /// </summary>
    private static ApplyedInformation InUse(string id) => new() { ApplyedId = id, Window = "DISPLAY1", Format = WallpaperType.VIDEO };

    [Fact]
    public async Task Obtained_list_pages_from_the_server_and_marks_the_one_in_use()
    {
        WallpaperProcessStandIn.Serve().Used = [InUse("feed-1")];
        Answers.Set(("/MyWallpaper", 200, HomeFeedTests.Wallpapers(0, 3, 3)));
        var obtained = new IncrementalLoadingCollection<SubMineWallpaperSource, WallpaperItemViewModel>(24);

        await obtained.RefreshAsync();

        Assert.Equal(new[] { "feed-0", "feed-1", "feed-2" }, obtained.Select(w => w.WallpaperInfo.Id));
        Assert.Equal(new[] { false, true, false }, obtained.Select(w => w.DetailViewModel.IsInUse));
        Assert.Contains("page=0", Assert.Single(Answers.To("/MyWallpaper")));
    }

    [Fact]
    public async Task Productions_list_asks_with_the_chosen_filters_and_heads_the_first_page()
    {
        WallpaperProcessStandIn.Serve().Used = [InUse("feed-11")];
        Answers.Set(("/MineProductions", 200, HomeFeedTests.Wallpapers(10, 2, 2)));
        var productions = new IncrementalLoadingCollection<SubProductionSource, object>(24,
            () => new ProductionFilterParams { StatusType = "online", Formats = "video", Order = "new" });

        await productions.RefreshAsync();

        // The productions source puts a title entry ahead of the first page's wallpapers, which is
        // why the item type is object and the wallpapers are read from index 1.
        Assert.Equal(ConstStr.MINES_WALLPAPER_TITLE, productions[0]);
        var items = productions.Skip(1).Cast<WallpaperItemViewModel>().ToList();
        Assert.Equal(new[] { false, true }, items.Select(w => w.DetailViewModel.IsInUse));
        var request = Assert.Single(Answers.To("/MineProductions"));
        // The filter parameters reach the query as status, format and order, in that order.
        Assert.Contains("status=online&format=video&order=new", request);
    }

    [Fact]
    public async Task Local_imports_list_the_database_marks_the_one_in_use_and_close_reaches_the_wallpaper_process()
    {
        // A fresh tag keeps these rows apart from others already in the shared database; the list
        // is filtered by it below.
        var tag = Guid.NewGuid().ToString("N");
        var db = UiApp.GetService<DatabaseService>();
        await db.InsertOrUpdateLocalWallpaper(new LocalWallpaperInfo { Id = "local-a-" + tag, Name = "a", Type = "VIDEO_LOCAL", CreateTime = DateTime.Now.AddMinutes(-1) });
        await db.InsertOrUpdateLocalWallpaper(new LocalWallpaperInfo { Id = "local-b-" + tag, Name = "b", Type = "VIDEO_LOCAL", CreateTime = DateTime.Now });
        var process = WallpaperProcessStandIn.Serve();
        process.Used = [InUse("local-a-" + tag)];
        var local = new IncrementalLoadingCollection<SubLocalWallpaperSource, LocalWallpaperItemViewModel>(24);

        await local.RefreshAsync();

        var mine = local.Where(l => l.WallpaperInfo.Id.EndsWith(tag)).ToList();
        // b was created a minute after a and is listed first, so index 1 is the in-use a.
        Assert.Equal(new[] { "b", "a" }, mine.Select(l => l.Name));
        Assert.Equal(new[] { false, true }, mine.Select(l => l.IsInUse));

        mine[1].CloseWallpaperDesktopCommand.Execute(null);
        // Closing completes asynchronously, so the test polls up to about 5 s for the close to
        // reach the process with the same window.
        for (var i = 0; i < 100 && !process.Closed.Any(c => c.ApplyedId == "local-a-" + tag); i++) await Task.Delay(50);
        Assert.Contains(process.Closed, c => c.ApplyedId == "local-a-" + tag && c.Window == "DISPLAY1");
    }
}

/*
 * Drives WallpaperCarouselService against stubs. Host plays both the wallpaper service and the
 * carousel settings, recording each applied id and answering each apply with a queued result code.
 * A code of 0 replaces Wallpapers with an ImageWallpaper for the model, which later assertions
 * read back; any other code leaves Wallpapers as it was. The carousel applies on another thread,
 * so each test waits with WaitApplied before it checks order, status, reports or errors.
 */
using Common.Consts;
using Common.Display;
using Common.Interface;
using Common.Lang;
using Common.Rpc.Models;
using WallpaperRender.Helpers;
using WallpaperRender.Interface;
using WallpaperRender.Models;
using WallpaperRender.Services;
using WallpaperRender.Wallpapers;
using Xunit;

namespace Client.Tests.Render;

public class WallpaperCarouselServiceTests
{
    /// <summary>A wallpaper service that answers each carousel apply with the next given code.</summary>
    private sealed class Host
    {
        /// <summary>
        /// The carousel's thread writes Applied while the test thread reads it, so both sides lock
        /// it.
        /// </summary>
        public readonly List<string> Applied = new();
        public readonly List<IWallpaper> Wallpapers = new();
        /// <summary>
        /// Codes are used up in apply order; once the queue is empty, every apply succeeds with 0.
        /// </summary>
        public readonly Queue<int> Codes = new();
        /// <summary>
        /// Playlist is the very list the settings stub returns as CarouselWallpapers, so status
        /// changes and the Remove delegate show up here.
        /// </summary>
        public readonly List<ICarouselWallpaperModel> Playlist = new();
        public IWallpaperService Service = null!;
        public ICarouselSettingsService Settings = null!;

        public Host(params ICarouselWallpaperModel[] items)
        {
            Playlist.AddRange(items);
            Service = Stub<IWallpaperService>.Create(new Dictionary<string, object?>
            {
                ["Wallpapers"] = Wallpapers,
                ["SetCarouselWallpaperAsync"] = (Func<WallpaperModel, DisplayMonitor, bool, Task<int>>)((model, display, force) =>
                {
                    lock (Applied) Applied.Add(model.WallpaperInfo.Id!);
                    var code = Codes.Count > 0 ? Codes.Dequeue() : 0;
                    if (code == 0)
                    {
                        Wallpapers.Clear();
                        Wallpapers.Add(new ImageWallpaper(model.FilePath!, model, display, 0, 0, 0));
                    }
                    return Task.FromResult(code);
                }),
            });
            Settings = Stub<ICarouselSettingsService>.Create(new Dictionary<string, object?>
            {
                ["CarouselWallpapers"] = Playlist,
                ["Remove"] = (Action<string>)(id => Playlist.RemoveAll(w => w.Id == id)),
            });
        }

        public WallpaperCarouselService Carousel()
        {
            // Only SelectedDisplay is seeded; any other setting the carousel reads comes back as
            // its type's default.
            var settings = Stub<ISettingsModel>.Create(new Dictionary<string, object?> { ["SelectedDisplay"] = new DisplayMonitor("DISPLAY1") });
            var user = Stub<IUserSettingsService>.Create(new Dictionary<string, object?> { ["Settings"] = settings });
            return new WallpaperCarouselService(user, Stub<IDisplayService>.Create(), Service, Settings);
        }

        /// <summary>
        /// Polls for up to five seconds until count applies are recorded, then sleeps another 50 ms
        /// so work the carousel does after an apply returns can finish.
        /// </summary>
        public void WaitApplied(int count)
        {
            var until = DateTime.UtcNow.AddSeconds(5);
            while (true)
            {
                lock (Applied) if (Applied.Count >= count) break;
                Assert.True(DateTime.UtcNow < until, "carousel did not apply in time");
                Thread.Sleep(10);
            }
            Thread.Sleep(50);
        }
    }

    private static CarouselWallpaperModel Item(string id, WallpaperType type = WallpaperType.picture) =>
        new CarouselWallpaperModel(id, "/w/" + id, type, "1920x1080", id + ".png");

    [Fact]
    public void PlaysTheListInOrderSkippingUnavailableAndArmsTheInterval()
    {
        var host = new Host(Item("a"), Item("b"), Item("c"));
        var carousel = host.Carousel();
        // Index 1 is item b, so the run should skip it.
        carousel.SetWallpaperAvailable(1, false);

        Assert.True(carousel.Start());
        host.WaitApplied(1);
        carousel.Next();
        host.WaitApplied(2);
        carousel.Next();
        host.WaitApplied(3);

        // The order a, c, a shows b skipped and Next wrapping from the last item back to the
        // first.
        Assert.Equal(new[] { "a", "c", "a" }, host.Applied);
        Assert.Equal(CarouselStatus.Started, carousel.CurrentStatus());
        Assert.Equal(CarouselWallpaperStatus.Playing, host.Playlist[0].Status);
        // Without a stored interval the next switch is due three minutes after the last one.
        var due = host.Wallpapers[0].Model.CarouselExpireTime - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        // The range of 170 000 to 180 000 ms allows ten seconds of slack below the three-minute
        // due time.
        Assert.InRange(due, 170_000, 180_000);
    }

    [Fact]
    public void SceneSwitchLimitSetByTheServerRaisesTheReport()
    {
        var host = new Host(Item("s1", WallpaperType.scene), Item("s2", WallpaperType.scene), Item("p", WallpaperType.picture));
        var carousel = host.Carousel();
        var reports = new List<string>();
        carousel.CarouselWallpaperReport += (_, key) => reports.Add(key);
        // With a limit of 2, the first scene s1 raises nothing and the second scene s2 raises the
        // desktop-dance report.
        carousel.ResetDDProjectSwitchTimes(2);

        carousel.Start();
        host.WaitApplied(1);
        Assert.Empty(reports);
        carousel.Next();
        host.WaitApplied(2);
        Assert.Equal(new[] { LangKeys.CarouselDesktopDance }, reports);
        carousel.Next();   // a picture does not count
        host.WaitApplied(3);
        Assert.Single(reports);
    }

    [Fact]
    public void DamagedWallpaperIsTakenOutAndTheNextOnePlays()
    {
        // Registers a player delegate whose network check reports the network as available; its
        // other members return defaults.
        WallpaperPlayerHelper.RegisterDelegate(Stub<IWallpaperPlayerDelegate>.Create(new Dictionary<string, object?>
        {
            ["CheckNetworkAvailable"] = (Func<Task<bool>>)(() => Task.FromResult(true)),
        }));
        var host = new Host(Item("a"), Item("b"));
        // The first apply, for a, gets 20121, and every later apply gets 0.
        host.Codes.Enqueue(20121);
        var carousel = host.Carousel();
        var errors = new List<int>();
        carousel.CarouselWallpaperError += (_, e) => errors.Add(e.Item1);

        carousel.Start();
        // Two applies are awaited: the failed one for a and the one for b that follows it.
        host.WaitApplied(2);

        Assert.Equal(new[] { "a", "b" }, host.Applied);
        Assert.Equal(new[] { 20121 }, errors);
        Assert.Equal(CarouselWallpaperStatus.Damaged, host.Playlist[0].Status);
        // Item a stays in the list but is marked Damaged and unavailable rather than removed.
        Assert.True(host.Playlist[0].UnAvailable);
    }
}

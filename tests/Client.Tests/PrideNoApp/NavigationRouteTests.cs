using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using PrideNo.Gui.Views;
using PrideNo.Gui.Views.Pages;
using PrideNo.Gui.Views.Pages.Mine;
using PrideNo.Gui.Views.Pages.Web;
using PrideNo.Services;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Xunit;

namespace Client.Tests.PrideNoApp;

/// <summary>
/// MainRouterService.Routes (a deep link's host → the MainWindow Goto* call) against the page type
/// MainWindow.NavigateToPage is asked to show. The window is allocated without its constructor (no
/// WinUI object is created); NavigateToPage logs the page type right before it hands it to the frame
/// (which does not exist here), and that log line is what the test reads.
/// </summary>
public class NavigationRouteTests
{
    private sealed class Messages : ILogEventSink
    {
        public readonly ConcurrentQueue<string> All = new();
        public void Emit(LogEvent logEvent) => All.Enqueue(logEvent.RenderMessage());
    }

    // NavigateToPage's log line just before AbkframeNav.Navigate(srcType, args).
    private const string NavigatingTo = "跳转到";

    private static readonly Dictionary<string, Type> Expected = new()
    {
        ["home"] = typeof(IndexPage),
        ["detail"] = typeof(WallpaperDetailPage),
        ["mine-update"] = typeof(MineUpdatePage),
        ["guests"] = typeof(GuestsPage),
        ["production"] = typeof(ProductionPage),
        ["draft"] = typeof(DraftPage),
        ["wallet"] = typeof(WalletPage),
        ["creator"] = typeof(CreatorPage),
        ["settings"] = typeof(AppSettingsPage),
        ["feedback"] = typeof(FeedbackPage),
        ["activity"] = typeof(ActivityPage),
        ["webview"] = typeof(WebViewPage),
        ["game-account"] = typeof(ActivityPage),
        ["music-binding"] = typeof(ActivityPage),
    };

    [Fact]
    public void Each_route_navigates_to_its_page_type()
    {
        // "open" only brings the window up (no page); "mine" reads the frame's back stack before it
        // navigates (MinePage), which needs the real frame.
        Assert.Equal(Expected.Keys.Append("open").Append("mine").Order(), MainRouterService.Routes.Keys.Order());

        // Signed in, NavigateToPage first asks the (absent) frame's page to confirm leaving.
        global::PrideNo.Helpers.LoginHelper.Logout();
        var window = (MainWindow)RuntimeHelpers.GetUninitializedObject(typeof(MainWindow));
        var previous = Log.Logger;
        var sink = new Messages();
        Log.Logger = new LoggerConfiguration().WriteTo.Sink(sink).CreateLogger();
        try
        {
            foreach (var (route, page) in Expected)
            {
                sink.All.Clear();
                MainRouterService.Routes[route](window, new Dictionary<string, string> { ["id"] = "42", ["user_id"] = "7", ["url"] = "https://example.invalid/" });
                var shown = SpinWait.SpinUntil(() => sink.All.Any(m => m.StartsWith(NavigatingTo)), 2000)
                    ? sink.All.First(m => m.StartsWith(NavigatingTo))[NavigatingTo.Length..]
                    : "(none)";
                Assert.True(shown == page.FullName, $"{route}: {shown}, expected {page.FullName}");
            }
        }
        finally
        {
            Log.Logger = previous;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Common.App;
using Common.Helpers;
using PrideNo.Gui.Views;
using PrideNo.Net;
using PrideNo.Utils;
using Serilog;

namespace PrideNo.Services;

/// <summary>
/// Opens the page a link names, on the UI thread. A deep link "wallpaperui://route?query" goes
/// through <see cref="Routes"/>; a wallpaper's web address is first turned into its deep link; any
/// other http(s) address opens in the web view page. The pages themselves are MainWindow's Goto*.
/// </summary>
public class MainRouterService
{
    public const string Scheme = "wallpaperui";

    /// <summary>Route (the deep link's host) to the MainWindow call that opens its page.</summary>
    public static readonly IReadOnlyDictionary<string, Action<MainWindow, Dictionary<string, string>>> Routes =
        new Dictionary<string, Action<MainWindow, Dictionary<string, string>>>(StringComparer.OrdinalIgnoreCase)
        {
            ["open"] = (w, q) => { },
            ["home"] = (w, q) => w.GotoHomePage(q.GetValueOrDefault("id")),
            ["detail"] = (w, q) => w.GotoWallpaperDetail(q.GetValueOrDefault("id"), q),
            ["mine"] = (w, q) => w.GotoMinePage(q.GetValueOrDefault("subpage")),
            ["mine-update"] = (w, q) => w.GotoMineUpdatePage(),
            ["guests"] = (w, q) => w.GotoGuestsPage(q.GetValueOrDefault("user_id")),
            ["production"] = (w, q) => w.GotoProductionPage(q),
            ["draft"] = (w, q) => w.GotoDraftPage(),
            ["wallet"] = (w, q) => w.GotoWalletPage(q),
            ["creator"] = (w, q) => w.GotoCreatorPage(),
            ["settings"] = (w, q) => w.GotoAppSettingsPage(q),
            ["feedback"] = (w, q) => w.GotoFeedbackPage(q.GetValueOrDefault("url")),
            ["activity"] = (w, q) => w.GotoActivityPage(q.GetValueOrDefault("url")),
            ["webview"] = (w, q) => w.GotoWebViewPage(q.GetValueOrDefault("url")),
            // Web pages of the client itself, served from its virtual host.
            ["game-account"] = (w, q) => w.GotoActivityPage(LocalWebPage("game-account", q)),
            ["music-binding"] = (w, q) => w.GotoActivityPage(LocalWebPage("music-binding", q)),
        };

    public Task NavigateTo(string url, bool fromCarousel = false)
    {
        Log.Information("[Router] NavigateTo {0} (carousel: {1})", url, fromCarousel);
        if (UriHelper.IsWallpaperDetail(url))
            url = UriHelper.ConvertDeeplink(url);
        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
        {
            Log.Warning("[Router] not a link: {0}", url);
            return Task.CompletedTask;
        }

        if (uri.Scheme.Equals(Scheme, StringComparison.OrdinalIgnoreCase))
        {
            if (!Routes.TryGetValue(uri.Host, out var route))
            {
                Log.Warning("[Router] unknown route: {0}", uri.Host);
                return Task.CompletedTask;
            }
            var query = ParseQuery(uri.Query);
            return OnMainWindow(w => route(w, query));
        }
        if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            return OnMainWindow(w => w.GotoWebViewPage(url));

        Log.Warning("[Router] unsupported scheme: {0}", uri.Scheme);
        return Task.CompletedTask;
    }

    public void GotoWallpaperDetailPage(string id, Dictionary<string, string> query = null)
        => _ = OnMainWindow(w => w.GotoWallpaperDetail(id, query));

    public void GotoMinePage(string subpage) => _ = OnMainWindow(w => w.GotoMinePage(subpage));

    public void GotoProductionPage(Dictionary<string, string> dict) => _ = OnMainWindow(w => w.GotoProductionPage(dict));

    public void GotoAppSettingsPage(Dictionary<string, string> dict = null) => _ = OnMainWindow(w => w.GotoAppSettingsPage(dict));

    /// <summary>
    /// Opens the feedback form of this environment, signed with the app token the server issues
    /// for it (each field of its answer a query parameter; without one, the bare form).
    /// </summary>
    public async Task GotoFeedbackPage()
    {
        var url = AppEnviroments.FeedbackUrl;
        var token = await App.GetService<EngineClient>().GetFeedbackAppToken();
        if (token.IsSuccess && token.Data != null)
        {
            url = UriHelper.AddParamsToUri(url, token.Data.ToDictionary(p => p.Key, p => Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
        }
        await OnMainWindow(w => w.GotoFeedbackPage(url));
    }

    /// <summary>Opens the cloud-music binding page.</summary>
    public Task BindingMusicPlayer() => NavigateTo($"{Scheme}://music-binding");

    /// <summary>Opens the game account page of the wallpaper's game.</summary>
    public static Task OpenGameAccountPage(string gameId)
        => App.GetService<MainRouterService>().NavigateTo($"{Scheme}://game-account?game_id={Uri.EscapeDataString(gameId ?? string.Empty)}");

    public static Dictionary<string, string> ParseQuery(string query)
    {
        var result = new Dictionary<string, string>();
        var collection = HttpUtility.ParseQueryString(query ?? string.Empty);
        foreach (string key in collection.AllKeys)
        {
            if (key != null) result[key] = collection[key];
        }
        return result;
    }

    private static string LocalWebPage(string page, Dictionary<string, string> query)
    {
        var url = $"https://{Common.Constants.WebviewVirtualHost}/{page}";
        return query.Count == 0 ? url : UriHelper.AddParamsToUri(url, query);
    }

    private static Task OnMainWindow(Action<MainWindow> action)
        => ThreadPoolUtils.RunInUiThreadAsync(() =>
        {
            action(App.GetService<MainWindow>());
            return Task.CompletedTask;
        });
}

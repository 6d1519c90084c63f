/*
 * Tests LogicSettingService against the shared local ElbeLixServer. Each test first sets Handler
 * to the settings JSON it needs, then syncs and reads values back through the typed getters. The
 * tests cover a direct group sync, the controller's start sync, and a failed sync that leaves
 * stored values alone.
 */
using Client.Tests.Common;
using global::ElbeLix.Services;
using global::ElbeLix.Services.ShareRecord;
using ElbeLixApp = global::ElbeLix.App;
using Xunit;

namespace Client.Tests.ElbeLix;

/// <summary>
/// Tests in one xUnit collection never run in parallel, which matters here because they share the
/// static ElbeLixServer handler and the app.
/// </summary>
[Collection("ElbeLix")]
public class LogicSettingsTests
{
    [Fact]
    public async Task SyncGroupsStoresWhatTheServerReturns()
    {
        var server = ElbeLixServer.Instance;
        // Only paths ending in GetCustomizeSettings get the settings JSON and any other request
        // gets a 404; the values arrive as strings, so "30" must be parsed to 30 by GetInt.
        ElbeLixServer.Handler = request => request.Url!.AbsolutePath.EndsWith("GetCustomizeSettings")
            ? LocalHttpServer.Text(200, "{\"wallpaper_preview\":{\"countdown\":\"30\",\"music_cover\":\"true\"},\"wallpaper_push\":{\"url\":\"x\"}}")
            : LocalHttpServer.Text(404, "{}");

        var service = ElbeLixApp.GetService<LogicSettingService>();
        var ok = await service.SyncGroups("wallpaper_preview", "wallpaper_push");

        Assert.True(ok);
        Assert.Contains(server.Requests, r => r.Contains("GetCustomizeSettings"));
        Assert.Equal(30, service.GetInt("wallpaper_preview", "countdown", 5));
        Assert.True(service.GetBool("wallpaper_preview", "music_cover"));
        Assert.Equal("x", service.GetString("wallpaper_push", "url"));
        // A key absent from the group gives back the supplied default, here 7.
        Assert.Equal(7, service.GetInt("wallpaper_preview", "missing", 7));
    }

    /// <summary>
    /// The start's sync (BackgroundController) fetches the groups the push card timer and the share
    /// clip read.
    /// </summary>
    [Fact]
    public async Task StartSyncFetchesThePushAndShareGroups()
    {
        // Touching Instance starts the server and writes the environments file, so the app reaches
        // this server rather than a real host.
        _ = ElbeLixServer.Instance;
        ElbeLixServer.Handler = request => request.Url!.AbsolutePath.EndsWith("GetCustomizeSettings")
            ? LocalHttpServer.Text(200, "{\"wallpaper_push\":{\"time_interval\":\"45\"},\"wallpaper_share\":{\"share_timeout\":\"90\"}}")
            : LocalHttpServer.Text(404, "{}");

        // The continuation (OnSettingsSynced) applies the settings to the Windows shell and registry.
        await new global::ElbeLix.BackgroundController(0).SyncSettingsAsync().ContinueWith(_ => { });

        var service = ElbeLixApp.GetService<LogicSettingService>();
        Assert.Equal(45, service.GetInt(LogicSettings.Group.WALLPAPER_PUSH, LogicSettings.Key.TIME_INTERVAL));
        Assert.Equal(90, service.GetInt(ShareSettingsKeys.Group, ShareSettingsKeys.Key.ShareTimeout));
    }

    [Fact]
    public async Task FailedSyncKeepsStoredValuesAndReportsFalse()
    {
        _ = ElbeLixServer.Instance;
        // The first sync must store k = "1" so the later failure has a value to keep.
        ElbeLixServer.Handler = _ => LocalHttpServer.Text(200, "{\"wallpaper_alert\":{\"k\":\"1\"}}");
        var service = ElbeLixApp.GetService<LogicSettingService>();
        Assert.True(await service.SyncGroups("wallpaper_alert"));

        // A 500 answer with an error body makes the sync report false.
        ElbeLixServer.Handler = _ => LocalHttpServer.Text(500, "{\"Code\":5001,\"Message\":\"down\"}");
        var ok = await service.SyncGroups("wallpaper_alert");

        Assert.False(ok);
        // The value from the earlier successful sync is still there after the failed one.
        Assert.Equal(1, service.GetInt("wallpaper_alert", "k"));
    }
}

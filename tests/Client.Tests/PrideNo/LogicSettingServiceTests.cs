/*
 * Checks how LogicSettingService.SyncGroups brings a group in from the local server's
 * GetCustomizeSettings answer. Each sync replaces the group's keys. The synced values are stored,
 * so a new instance's InitAsync reads them back. A failed sync keeps the old values and raises
 * IsSyncFailed. Every test puts the default handler back in finally, so later tests get 200 "{}"
 * again.
 */
using Client.Tests.Common;
using PrideNo.Services;
using Xunit;
using UiApp = global::PrideNo.App;

namespace Client.Tests.PrideNo;

/// <summary>
/// App's LogicSettingService syncing groups from the server (GetCustomizeSettings) into the
/// database and its cache.
/// </summary>
public class LogicSettingServiceTests
{
    /// <summary>
    /// Only GetCustomizeSettings gets the given body, with status 200; every other path falls
    /// through to the default handler, so other calls made meanwhile still succeed.
    /// </summary>
    private static void Answer(string body)
    {
        PrideNoServer.Handler = request => request.Url!.AbsolutePath.EndsWith("/GetCustomizeSettings")
            ? LocalHttpServer.Text(200, body)
            : PrideNoServer.Default(request);
    }

    [Fact]
    public async Task SyncStoresTheServersValues_UpdatesChangedOnes_AndDropsWhatItNoLongerSends()
    {
        PrideNoServer.Use();
        // A random group name keeps this test's stored rows apart from those of any other run.
        var group = "g" + Guid.NewGuid().ToString("N");
        var service = UiApp.GetService<LogicSettingService>();
        try
        {
            Answer("{\"" + group + "\":{\"countdown\":\"30\",\"url\":\"x\"}}");
            await service.SyncGroups(group);
            Assert.Equal(30, service.GetInt(group, "countdown"));
            Assert.Equal("x", service.GetString(group, "url"));

            // This answer sends only countdown, so url from the first sync has to disappear rather
            // than linger.
            Answer("{\"" + group + "\":{\"countdown\":\"45\"}}");
            await service.SyncGroups(group);
            Assert.Equal(45, service.GetInt(group, "countdown"));
            Assert.Null(service.GetString(group, "url"));
        }
        finally
        {
            PrideNoServer.Handler = PrideNoServer.Default;
        }

        // What was synced is stored: a service started afresh loads the same values.
        var stored = await UiApp.GetService<DatabaseService>().QueryLogicSettings(new[] { group });
        // Single also shows that url's stored row was deleted, leaving countdown's "45", which
        // GetInt reads as 45.
        Assert.Equal("45", Assert.Single(stored).Value);
        var fresh = new LogicSettingService();
        await fresh.InitAsync();
        Assert.Equal(45, fresh.GetInt(group, "countdown"));
    }

    [Fact]
    public async Task FailedSyncKeepsTheStoredValues_AndIsReported()
    {
        PrideNoServer.Use();
        var group = "g" + Guid.NewGuid().ToString("N");
        // A new instance, so the failure flag read below belongs to this test alone.
        var service = new LogicSettingService();
        try
        {
            Answer("{\"" + group + "\":{\"k\":\"1\"}}");
            await service.SyncGroups(group);
            Assert.False(service.IsSyncFailed());

            // Same endpoint, now answering 503 with an error body, so this second sync fails.
            PrideNoServer.Handler = request => request.Url!.AbsolutePath.EndsWith("/GetCustomizeSettings")
                ? LocalHttpServer.Text(503, "{\"Code\":50301,\"Message\":\"busy\"}")
                : PrideNoServer.Default(request);
            await service.SyncGroups(group);
        }
        finally
        {
            PrideNoServer.Handler = PrideNoServer.Default;
        }

        // The failure is reported, yet k still reads 1 from the earlier successful sync.
        Assert.True(service.IsSyncFailed());
        Assert.Equal(1, service.GetInt(group, "k"));
    }
}

/*
 * Each test builds a SensorsReporter on a fresh temporary path with a fake token reader and awaits
 * WaitPropertiesReadyAsync before anything else. The first test then tracks one event, flushes,
 * and reads back the single JSON line from the local sensors.* file. The second test passes an
 * existing file as the data path, so FCount cannot set up its folder, and checks that
 * TrackAppLaunch raises FCountInitFailed with the common properties.
 */
using System.Text.Json;
using Common.Interface;
using Common.Models;
using Common.Services;
using Xunit;

namespace Client.Tests.Analytics;

/// <summary>
/// Joins the FCountNative collection, which disables parallel runs, so these tests never run
/// alongside FCountClientTests against the process-wide native library.
/// </summary>
[Collection("FCountNative")]
public class SensorsReporterTests
{
    [Fact]
    public async Task TrackRecordsTheEventWithItsAndTheCommonPropertiesLocally()
    {
        var dir = Path.Combine(Path.GetTempPath(), "sensors-test-" + Guid.NewGuid().ToString("N"));
        try
        {
            var reporter = new SensorsReporter(new DeviceOnlyTokenReader(), dir);
            await reporter.WaitPropertiesReadyAsync();

            reporter.Track("app_exit", "UiDuration", 42L);
            reporter.Flush();

            // Both Assert.Single and Single() require exactly one sensors.* file in the new
            // folder, holding exactly one line, so the flush wrote this event and nothing else.
            var line = Assert.Single(File.ReadAllLines(Directory.GetFiles(dir, "sensors.*").Single()));
            var evt = JsonDocument.Parse(line).RootElement;
            Assert.Equal("track", evt.GetProperty("type").GetString());
            Assert.Equal("app_exit", evt.GetProperty("event").GetString());
            // Expected to be the reader's device id, because the fake reports no login and a null
            // visitor id.
            Assert.Equal("dev-1", evt.GetProperty("distinct_id").GetString());
            var props = evt.GetProperty("properties");
            Assert.Equal(42, props.GetProperty("UiDuration").GetInt64());
            Assert.Equal("Windows", props.GetProperty("$os").GetString());
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public async Task TrackAppLaunchRaisesFCountInitFailedWithThePropertiesWhenFCountCannotInitialise()
    {
        // A file where the data directory should be: the FCount library cannot create its folder.
        var blocker = Path.GetTempFileName();
        try
        {
            var reporter = new SensorsReporter(new DeviceOnlyTokenReader(), blocker);
            await reporter.WaitPropertiesReadyAsync();
            Dictionary<string, object> got = null;
            // The handler is attached before TrackAppLaunch, and the assertions run right after
            // that call, so the test expects the event to be raised during the call itself.
            reporter.FCountInitFailed += (_, properties) => got = properties;

            reporter.TrackAppLaunch();

            Assert.NotNull(got);
            Assert.Equal("Windows", got["$os"]);
        }
        finally
        {
            // The blocker is a file, not a folder, so File.Delete cleans it up instead of
            // Directory.Delete.
            File.Delete(blocker);
        }
    }
}

/// <summary>A visitor that is not logged in, on device "dev-1".</summary>
internal class DeviceOnlyTokenReader : IUserTokenReader
{
    public void Refresh() { }
    public bool TryRefresh() => false;
    public void ClearVisitorInfo() { }
    public bool IsVisitor() => false;
    public bool IsLogin() => false;
    public string GetDeviceId() => "dev-1";
    public string GetVisitorId() => null;
    public string GetUserId() => null;
    public string GetToken() => null;
    public string GetUUOnceToken() => null;
    public string GetVisitorToken() => null;
    public TokenInfoResp GetTokenInfo() => null;
    public VisitorInfoResp GetVisitorInfo() => null;
}

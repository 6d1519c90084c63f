using FCountWrapper;
using Xunit;

namespace Client.Tests.Analytics;

[CollectionDefinition("FCountNative", DisableParallelization = true)]
public class FCountNativeCollection
{
}

/// <summary>
/// What the native library records is read where it writes it: the events file in the data folder. Each test
/// first flushes what other tests' clients left queued in the process-wide library.
/// </summary>
[Collection("FCountNative")]
public class FCountClientTests
{
    private static FCountClient Start(string dir)
    {
        var client = new FCountClient();
        Assert.True(client.Initialize(dir, null));
        client.Flush();
        return client;
    }

    private static List<string> RecordedEvents(string dir)
    {
        var path = Path.Combine(dir, "fcount_events.log");
        return File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
    }

    [Fact]
    public void CallsBeforeInitialisationAndAfterDisposalAreIgnored()
    {
        var dir = Path.Combine(Path.GetTempPath(), "fcount-test-" + Guid.NewGuid().ToString("N"));
        try
        {
            var client = Start(dir);
            var before = RecordedEvents(dir).Count;
            var early = new FCountClient();
            early.LogLaunchAppEvent();
            early.UserLogout();
            early.Flush();
            client.Dispose();
            client.LogLaunchAppEvent();
            client.Flush();
            // A later client's flush writes whatever the ignored calls had queued.
            Start(dir);

            Assert.False(early.IsInitialized);
            Assert.Equal(before, RecordedEvents(dir).Count);
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void DisposeFlushesPendingEvents()
    {
        var dir = Path.Combine(Path.GetTempPath(), "fcount-test-" + Guid.NewGuid().ToString("N"));
        try
        {
            var client = Start(dir);
            var before = RecordedEvents(dir).Count;
            client.LogLaunchAppEvent();
            client.UserLogout();
            Assert.Equal(before, RecordedEvents(dir).Count);

            client.Dispose();
            client.Dispose();

            Assert.Equal(new[] { "launch_app", "user_logout" }, RecordedEvents(dir).Skip(before));
            Assert.True(client.IsDisposed);
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}

using FCountWrapper;
using Xunit;

namespace Client.Tests.Analytics;

[CollectionDefinition("FCountNative", DisableParallelization = true)]
public class FCountNativeCollection
{
}

[Collection("FCountNative")]
public class FCountClientTests
{
    [Fact]
    public void CallsBeforeInitialisationAndAfterDisposalAreIgnored()
    {
        var client = new FCountClient();
        var flushes = NativeMethods.FlushCount;
        var events = NativeMethods.FlushedEvents.Count;

        client.LogLaunchAppEvent();
        client.UserLogout();
        client.Flush();
        Assert.Equal(flushes, NativeMethods.FlushCount);

        client.Dispose();
        client.LogLaunchAppEvent();
        client.Flush();

        Assert.Equal(flushes + 1, NativeMethods.FlushCount);
        Assert.Equal(events, NativeMethods.FlushedEvents.Count);
        Assert.False(client.IsInitialized);
    }

    [Fact]
    public void DisposeFlushesPendingEventsOnce()
    {
        var dir = Path.Combine(Path.GetTempPath(), "fcount-test-" + Guid.NewGuid().ToString("N"));
        try
        {
            var client = new FCountClient();
            Assert.True(client.Initialize(dir, null));
            client.LogLaunchAppEvent();
            var flushes = NativeMethods.FlushCount;

            client.Dispose();
            client.Dispose();

            Assert.Equal(flushes + 1, NativeMethods.FlushCount);
            Assert.Equal("launch_app", NativeMethods.FlushedEvents.Last());
            Assert.Equal(new[] { "launch_app" }, File.ReadAllLines(Path.Combine(dir, "fcount_events.log")));
            Assert.True(client.IsDisposed);
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}

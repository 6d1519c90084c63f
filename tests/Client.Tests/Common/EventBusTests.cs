/*
 * Checks that BaseEventBusService delivers a posted event to the registered listener's OnEvent
 * overload for its type. Types with no overload are ignored, delivery stops after Unregister, and
 * an event goes to ForwardPostEvent only when allProcess is true.
 */
using global::Common.UI.Services;
using Xunit;

namespace Client.Tests.Common;

public class EventBusTests
{
    private sealed class Bus : BaseEventBusService { }

    public sealed class Listener
    {
        public List<object> Got { get; } = new();
        public void OnEvent(string e) => Got.Add(e);
        public void OnEvent(int e) => Got.Add(e);
    }

    [Fact]
    public void PostReachesTheMatchingOnEventAndForwardsOnlyWhenAskedForAllProcesses()
    {
        var bus = new Bus();
        var forwarded = new List<object>();
        bus.ForwardPostEvent = forwarded.Add;
        var listener = new Listener();
        bus.Register(listener);

        bus.PostEvent("wallpaper-changed");
        bus.PostEvent(42, allProcess: true);
        // A double matches neither OnEvent overload, so nothing receives it.
        bus.PostEvent(1.5);
        bus.Unregister(listener);
        bus.PostEvent("after");

        Assert.Equal(new object[] { "wallpaper-changed", 42 }, listener.Got);
        Assert.Equal(new object[] { 42 }, forwarded);
    }
}

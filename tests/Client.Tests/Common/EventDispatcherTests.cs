/*
 * Publishing to a name calls each subscriber registered under it; a subscriber that throws does
 * not stop the next one, and subscribers of other names are not called.
 */
using Common.App;
using Xunit;

namespace Client.Tests.Common;

public class EventDispatcherTests
{
    [Fact]
    public void PublishReachesEachSubscriberOfThatNameAndSkipsAThrowingOne()
    {
        var dispatcher = new EventDispatcher();
        var got = new List<int>();
        dispatcher.Subscribe<int>("changed", _ => throw new InvalidOperationException());
        dispatcher.Subscribe<int>("changed", got.Add);
        dispatcher.Subscribe<int>("other", _ => got.Add(-1));

        dispatcher.Publish("changed", 7);

        Assert.Equal(new[] { 7 }, got);
    }
}

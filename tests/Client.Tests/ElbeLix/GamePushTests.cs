using global::ElbeLix.Net.Push;
using global::ElbeLix.Services;
using Xunit;
using ElbeLixApp = global::ElbeLix.App;

namespace Client.Tests.ElbeLix;

/// <summary>
/// The game pushes PushMessageHandleService handles itself: a bind result is cached, and a
/// data-changed push's "GameId" map (empty values dropped) replaces the cached bindings.
/// </summary>
[Collection("ElbeLix")]
public class GamePushTests
{
    [Fact]
    public void GameDataChangedPushReplacesTheBoundGamesWithItsNonEmptyValues()
    {
        if (ElbeLixApp.Current == null) _ = new ElbeLixApp(0, null, () => { });
        var handler = ElbeLixApp.GetService<PushMessageHandleService>();
        var games = ElbeLixApp.GetService<GameAccountService>();

        handler.HandleMessage(PushOperations.GAME_BIND_RESULT, "{\"game_id\":\"g-old\",\"success\":true}");
        Assert.True(games.IsGameIdBoundCached("g-old"));

        handler.HandleMessage(PushOperations.GAME_DATA_CHANGED, "{\"GameId\":{\"bound_game_ids\":[\"g1\",\"\",null,\"g2\"]}}");

        Assert.True(games.IsGameIdBoundCached("g1"));
        Assert.True(games.IsGameIdBoundCached("g2"));
        Assert.False(games.IsGameIdBoundCached("g-old"));
        Assert.False(games.IsGameIdBoundCached(""));
    }
}

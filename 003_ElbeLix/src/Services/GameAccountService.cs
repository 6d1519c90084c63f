using Common.Net;
using Common.UI.Events;
using ElbeLix.Net;
using ElbeLix.Services.GameLogin;
using Newtonsoft.Json.Linq;
using Serilog;

namespace ElbeLix.Services;

/// <summary>
/// Which games the user's game accounts are bound to, as the push server reports it (bind results
/// and data changes), cached for the wallpaper tips and reports.
/// </summary>
public class GameAccountService
{
    private readonly HashSet<string> _boundGameIds = new(StringComparer.OrdinalIgnoreCase);

    public bool IsGameIdBoundCached(string gameId)
    {
        lock (_boundGameIds)
        {
            return !string.IsNullOrEmpty(gameId) && _boundGameIds.Contains(gameId);
        }
    }

    /// <summary>
    /// A bind result push: {"game_id": "...", "success": true}. A successful bind is cached.
    /// </summary>
    public void OnBindResult(JObject result)
    {
        var gameId = result.Value<string>("game_id");
        var success = result.Value<bool?>("success") ?? false;
        Log.Information("Game bind result {GameId}: {Success}", gameId, success);
        if (!success || string.IsNullOrEmpty(gameId))
        {
            return;
        }
        lock (_boundGameIds)
        {
            _boundGameIds.Add(gameId);
        }
    }

    /// <summary>
    /// A data-changed push: its "bound_game_ids" values replace the cached bindings.
    /// </summary>
    public Task OnDataChangedAsync(IDictionary<string, IList<string>> data)
    {
        lock (_boundGameIds)
        {
            if (data.TryGetValue("bound_game_ids", out var bound))
            {
                _boundGameIds.Clear();
                _boundGameIds.UnionWith(bound);
            }
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Makes sure the user's account is bound for <paramref name="gameId"/>: a cached binding is
    /// AlreadyBound, a server probe that finds the account binds it, a failed probe is Failed.
    /// </summary>
    public async Task<EnsureBoundResult> EnsureBoundAsync(string gameId)
    {
        if (string.IsNullOrEmpty(gameId))
        {
            return EnsureBoundResult.Skipped(gameId ?? string.Empty);
        }
        if (IsGameIdBoundCached(gameId))
        {
            return EnsureBoundResult.AlreadyBound(gameId);
        }
        var response = await ProbeUserInfoForceAsync(gameId);
        if (response == null || !response.IsSuccess)
        {
            return EnsureBoundResult.Failed(gameId, GameBindError.ProbeFailed);
        }
        lock (_boundGameIds)
        {
            _boundGameIds.Add(gameId);
        }
        return EnsureBoundResult.Bound(gameId);
    }

    /// <summary>
    /// Asks the server for the user's account of the game; success means it is bound.
    /// </summary>
    public Task<ApiResponse<object>> ProbeUserInfoForceAsync(string gameId)
    {
        return App.GetService<EngineClient>().GetGameUserInfoAsync(gameId);
    }

    /// <summary>
    /// For a game wallpaper whose game is not bound, asks (through the event bus) to show the
    /// binding tips; true when the tips were asked for.
    /// </summary>
    public Task<bool> EvaluateTipsForWallpaperAndReturnAsync(string wallpaperId, string gameId, string gameName, bool isPreview, bool isNative)
    {
        if (string.IsNullOrEmpty(gameId) || IsGameIdBoundCached(gameId))
        {
            return Task.FromResult(false);
        }
        Log.Information("Game bind tips for {GameId} (wallpaper {WallpaperId}, native {Native})", gameId, wallpaperId, isNative);
        App.GetService<EventBusService>().PostEvent(new GameAccountBindTipsEvent
        {
            GameId = gameId,
            GameName = gameName,
            WallpaperId = wallpaperId,
            IsPreview = isPreview
        });
        return Task.FromResult(true);
    }

    public void CloseLoginWindowOnAppTerminate()
    {
    }
}

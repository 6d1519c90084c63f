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

    public void CloseLoginWindowOnAppTerminate()
    {
    }
}

using Common.Net;
using ElbeLix.Services.GameLogin;
using Newtonsoft.Json.Linq;
using Serilog;

namespace ElbeLix.Services;

/// <summary>
/// Game-account binding as the process sees it: the game ids known to be bound, kept from the
/// push results (game_bind_result, game_data_changed). The game sign-in window and the backend
/// probe are not part of this build: a plain stand-in that reports a game as bound only when a
/// push said so, and otherwise skips the binding.
/// </summary>
public class GameAccountService
{
    private readonly HashSet<string> _boundGameIds = new();

    public bool IsGameIdBoundCached(string gameId)
    {
        lock (_boundGameIds)
        {
            return !string.IsNullOrEmpty(gameId) && _boundGameIds.Contains(gameId);
        }
    }

    public Task<EnsureBoundResult> EnsureBoundAsync(string gameId)
    {
        var result = IsGameIdBoundCached(gameId) ? EnsureBoundResult.AlreadyBound(gameId) : EnsureBoundResult.Skipped(gameId);
        return Task.FromResult(result);
    }

    /// <summary>
    /// Whether a binding tip was shown for the wallpaper's game: never, without the sign-in window.
    /// </summary>
    public Task<bool> EvaluateTipsForWallpaperAndReturnAsync(string wallpaperId, string gameId, string gameName, bool isPreview, bool isNative)
    {
        Log.Information("Game tips for {WallpaperId} ({GameId}): bound={Bound}", wallpaperId, gameId, IsGameIdBoundCached(gameId));
        return Task.FromResult(false);
    }

    /// <summary>
    /// Success when the game is known bound; otherwise a not-bound answer.
    /// </summary>
    public Task<ApiResponse<JObject>> ProbeUserInfoForceAsync(string gameId)
    {
        var bound = IsGameIdBoundCached(gameId);
        return Task.FromResult(new ApiResponse<JObject>(bound ? 0 : (int)GameBindError.ProbeFailed, bound ? "bound" : "not bound", 200));
    }

    /// <summary>
    /// game_bind_result push: {"GameId": "...", "Success": true}.
    /// </summary>
    public void OnBindResult(JObject result)
    {
        var gameId = result.Value<string>("GameId");
        if (string.IsNullOrEmpty(gameId))
        {
            return;
        }
        lock (_boundGameIds)
        {
            if (result.Value<bool?>("Success") ?? false)
            {
                _boundGameIds.Add(gameId);
            }
            else
            {
                _boundGameIds.Remove(gameId);
            }
        }
    }

    /// <summary>
    /// game_data_changed push (换绑检测): the account data of the listed game ids changed, so
    /// their cached binding no longer holds and is dropped until a push reports it again.
    /// </summary>
    public Task OnDataChangedAsync(IDictionary<string, IList<string>> gameData)
    {
        lock (_boundGameIds)
        {
            foreach (var gameIds in gameData.Values)
            {
                foreach (var gameId in gameIds)
                {
                    _boundGameIds.Remove(gameId);
                }
            }
        }
        return Task.CompletedTask;
    }

    public void CloseLoginWindowOnAppTerminate()
    {
    }
}

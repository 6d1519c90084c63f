using Common.Net;
using Common.UI.Events;
using ElbeLix.Net;
using ElbeLix.Services.GameLogin;
using ElbeLix.Services.WebView;
using Newtonsoft.Json.Linq;
using Serilog;

namespace ElbeLix.Services;

/// <summary>
/// Which games the user's game accounts are bound to, as the push server reports it (bind results
/// and data changes), cached for the wallpaper tips and reports. A bind request the server does
/// not know yet opens the game login page and waits for the bind result push.
/// </summary>
public class GameAccountService
{
    /// <summary>
    /// How long the login page waits for the game_bind_result push.
    /// </summary>
    private static readonly TimeSpan BindPushTimeout = TimeSpan.FromMinutes(5);

    private readonly HashSet<string> _boundGameIds = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// The bind in progress: true for a successful push, false for a failed one, null when the
    /// user closed the login page.
    /// </summary>
    private TaskCompletionSource<bool?>? _pendingBind;

    private string? _pendingGameId;

    private WebViewWrapper? _loginView;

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
        lock (_boundGameIds)
        {
            if (_pendingGameId != null && string.Equals(_pendingGameId, gameId, StringComparison.OrdinalIgnoreCase))
            {
                _pendingBind?.TrySetResult(success);
            }
            if (!success || string.IsNullOrEmpty(gameId))
            {
                return;
            }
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
    /// AlreadyBound, a server probe that finds the account binds it, a probe that cannot reach the
    /// server is Failed; else the login page opens and the bind result push decides.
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
        if (response == null || response.ErrCode == ApiErrors.CODE_NETWORK_ERROR)
        {
            return EnsureBoundResult.Failed(gameId, GameBindError.ProbeFailed);
        }
        if (!response.IsSuccess)
        {
            return await LoginAndWaitForBindAsync(gameId);
        }
        lock (_boundGameIds)
        {
            _boundGameIds.Add(gameId);
        }
        return EnsureBoundResult.Bound(gameId);
    }

    /// <summary>
    /// One bind at a time: a second request while the login page is open is Preempted.
    /// </summary>
    private async Task<EnsureBoundResult> LoginAndWaitForBindAsync(string gameId)
    {
        var pending = new TaskCompletionSource<bool?>(TaskCreationOptions.RunContinuationsAsynchronously);
        lock (_boundGameIds)
        {
            if (_pendingBind != null)
            {
                return EnsureBoundResult.Preempted(gameId);
            }
            _pendingBind = pending;
            _pendingGameId = gameId;
        }
        try
        {
            var error = await App.Current.RunInUIThreadAsync(() => OpenLoginPageAsync(gameId));
            if (error != GameBindError.None)
            {
                return EnsureBoundResult.Failed(gameId, error);
            }
            if (await Task.WhenAny(pending.Task, Task.Delay(BindPushTimeout)) != pending.Task)
            {
                App.Current.RunInUIThread(CloseLoginView);
                return EnsureBoundResult.Failed(gameId, GameBindError.PushTimeout);
            }
            var success = pending.Task.Result;
            if (success == null)
            {
                return EnsureBoundResult.Failed(gameId, GameBindError.LoginCanceled);
            }
            if (success == false)
            {
                App.Current.RunInUIThread(CloseLoginView);
                return EnsureBoundResult.Failed(gameId, GameBindError.PushBindFailed);
            }
            App.Current.RunInUIThread(() => NavigateLoginPage(gameId, LoginPageMode.LoginSuccess));
            return EnsureBoundResult.Bound(gameId);
        }
        finally
        {
            lock (_boundGameIds)
            {
                _pendingBind = null;
                _pendingGameId = null;
            }
        }
    }

    /// <summary>
    /// Opens the login page in a view of its own, centred on the primary screen; closing the page
    /// (window.close) ends the bind as canceled, and the page may ask to start the UU accelerator.
    /// Runs on the UI thread.
    /// </summary>
    private async Task<GameBindError> OpenLoginPageAsync(string gameId)
    {
        CloseLoginView();
        var manager = App.GetService<WebViewManagerService>();
        var wrapper = await manager.GetWebViewWrapper(true);
        var core = wrapper?.GetWebview()?.CoreWebView2;
        if (wrapper == null || core == null)
        {
            manager.RecycleWebView(wrapper);
            return wrapper == null ? GameBindError.WindowCreateFailed : GameBindError.WebView2Unavailable;
        }
        _loginView = wrapper;
        core.WindowCloseRequested += (_, _) =>
        {
            CloseLoginView();
            lock (_boundGameIds)
            {
                _pendingBind?.TrySetResult(null);
            }
        };
        var form = wrapper.GetNoBorderForm();
        if (form != null)
        {
            var area = System.Windows.Forms.Screen.PrimaryScreen!.WorkingArea;
            form.Location = new System.Drawing.Point(area.Left + (area.Width - form.Width) / 2, area.Top + (area.Height - form.Height) / 2);
            form.Activate();
        }
        if (!NavigateLoginPage(gameId, LoginPageMode.Login))
        {
            CloseLoginView();
            return GameBindError.NavigateFailed;
        }
        return GameBindError.None;
    }

    private bool NavigateLoginPage(string gameId, LoginPageMode mode)
    {
        var webview = _loginView?.GetWebview();
        try
        {
            if (webview == null)
            {
                return false;
            }
            webview.Source = new Uri($"{Common.Constants.ProductionPageUrl}{UiConsts.GameLoginPage}?game_id={Uri.EscapeDataString(gameId)}&mode={(int)mode}");
            return true;
        }
        catch (Exception e)
        {
            Log.Error(e, "Game login page for {GameId} did not open", gameId);
            return false;
        }
    }

    private void CloseLoginView()
    {
        var view = _loginView;
        _loginView = null;
        App.GetService<WebViewManagerService>().RecycleWebView(view);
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
        App.Current.RunInUIThread(CloseLoginView);
        lock (_boundGameIds)
        {
            _pendingBind?.TrySetResult(null);
        }
    }
}

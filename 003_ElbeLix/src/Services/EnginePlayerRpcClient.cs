/*
 * Keeps one WebSocket connection to the engine player and turns typed method calls into JSON
 * requests. InitRpcClient replaces any earlier socket and stores the key. Each wrapper passes its
 * method name and arguments to CallAsync, which sends the request and reads messages until the
 * reply with the same id arrives. One semaphore serializes connecting and calling, so at most one
 * request is in flight at a time. Failures do not escape to callers: a failed connect returns
 * false, and a failed call returns the default of its result type.
 */
using System.Net.WebSockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

namespace ElbeLix.Services;

/// <summary>
/// The engine player's WebSocket RPC: the player writes its port and key to RpcInfo, the server
/// connects with <see cref="InitRpcClient"/> and sends one JSON request at a time
/// (<c>{"id", "key", "method", "params"}</c>), reading the matching <c>{"id", "result"}</c> reply.
/// </summary>
public class EnginePlayerRpcClient
{
    /// <summary>
    /// This single gate covers both connecting and calling, so a call cannot use _socket while a
    /// reconnect is replacing it.
    /// </summary>
    private readonly SemaphoreSlim _lock = new(1, 1);
    private ClientWebSocket? _socket;
    private string _key = string.Empty;
    /// <summary>
    /// Incremented only under _lock, so ids are unique per client; the first request gets id 1.
    /// </summary>
    private int _nextId;

    public async Task<bool> InitRpcClient(string uri, string key)
    {
        await _lock.WaitAsync();
        try
        {
            // Any earlier socket is disposed first, so a reconnect never leaves two connections
            // open.
            _socket?.Dispose();
            _socket = new ClientWebSocket();
            _key = key;
            // The connect is cancelled after 5 seconds; the cancellation lands in the catch and
            // returns false.
            await _socket.ConnectAsync(new Uri(uri), new CancellationTokenSource(TimeSpan.FromSeconds(5)).Token);
            return true;
        }
        catch (Exception ex)
        {
            Log.Error(ex, "EnginePlayerRpcClient connect failed");
            // With no socket, every later call returns its default at once until InitRpcClient
            // succeeds again.
            _socket = null;
            return false;
        }
        finally
        {
            _lock.Release();
        }
    }

    public Task<SceneWallpaperSetResult?> SetSceneWallpaper(string args, bool wait) =>
        CallAsync<SceneWallpaperSetResult?>("SetSceneWallpaper", args, wait);

    public Task<bool> IsUiReady(string window) => CallAsync<bool>("IsUiReady", window);

    public Task<bool> ResumeOrPauseSceneWallpaper(string window, bool resume) =>
        CallAsync<bool>("ResumeOrPauseSceneWallpaper", window, resume);

    public Task<string?> CaptureFrame(string window, string path) => CallAsync<string?>("CaptureFrame", window, path);

    public Task<bool> CloseSceneWallpaper(string window) => CallAsync<bool>("CloseSceneWallpaper", window);

    public Task<bool> SetDesktopWallpaperEnableAudioAsync(string window, bool isEnable) =>
        CallAsync<bool>("SetDesktopWallpaperEnableAudio", window, isEnable);

    public Task<bool> IsUseAlbumCover(string window) => CallAsync<bool>("IsUseAlbumCover", window);

    public Task<bool> WorkBeforePublish(string projectPath, Dictionary<string, object> ext) =>
        CallAsync<bool>("WorkBeforePublish", projectPath, ext);

    public Task ReportOpenWallpaperCost(long cost) => CallAsync<object?>("ReportOpenWallpaperCost", cost);

    /// <summary>
    /// A null or missing result becomes an empty string, so callers never see null here.
    /// </summary>
    public async Task<string> GetUserId() => await CallAsync<string?>("GetUserId") ?? string.Empty;

    public Task<bool> CheckWallpaperAuth(string id) => CallAsync<bool>("CheckWallpaperAuth", id);

    public async Task<string> GetSetWallpaperEncryptKey(string id) =>
        await CallAsync<string?>("GetSetWallpaperEncryptKey", id) ?? string.Empty;

    public Task<bool> CheckNetworkAvailable() => CallAsync<bool>("CheckNetworkAvailable");

    /// <summary>
    /// Sends one request and waits for its reply; with no connection, or on any failure, the
    /// default of <typeparamref name="T"/> is returned.
    /// </summary>
    private async Task<T> CallAsync<T>(string method, params object?[] args)
    {
        await _lock.WaitAsync();
        try
        {
            // This covers both a client that never connected (null) and a socket that is closing,
            // closed or aborted.
            if (_socket is not { State: WebSocketState.Open })
            {
                return default!;
            }

            var id = ++_nextId;
            var request = JsonConvert.SerializeObject(new { id, key = _key, method, @params = args });
            // The whole request goes out as a single text message (endOfMessage is true).
            await _socket.SendAsync(Encoding.UTF8.GetBytes(request), WebSocketMessageType.Text, true, CancellationToken.None);
            var buffer = new byte[8192];
            // Replies with another id are read and dropped; the loop ends only on the matching
            // reply, a close message, a timeout or an error.
            while (true)
            {
                // A reply may arrive in several frames and is gathered here until EndOfMessage;
                // for example, a 20000-byte reply is read as 8192 + 8192 + 3616 bytes.
                using var stream = new MemoryStream();
                WebSocketReceiveResult result;
                do
                {
                    // Each receive waits at most 30 seconds; a timeout throws into the catch, and
                    // the call returns its default.
                    result = await _socket.ReceiveAsync(buffer, new CancellationTokenSource(TimeSpan.FromSeconds(30)).Token);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        return default!;
                    }

                    stream.Write(buffer, 0, result.Count);
                } while (!result.EndOfMessage);

                var reply = JObject.Parse(Encoding.UTF8.GetString(stream.ToArray()));
                // A reply without an id reads as null, which never equals id, so it is skipped.
                if (reply.Value<int?>("id") != id)
                {
                    continue;
                }

                var value = reply["result"];
                // A missing or null result gives the default, for example false for bool or null
                // for string?.
                return value == null || value.Type == JTokenType.Null ? default! : value.ToObject<T>()!;
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "EnginePlayerRpcClient {method} failed", method);
            // Parse and conversion errors in a reply also end up here, so a malformed answer gives
            // the default rather than an exception.
            return default!;
        }
        finally
        {
            _lock.Release();
        }
    }
}

/// <summary>
/// The engine's answer to SetSceneWallpaper: the scene and mirror window handles, and the offset
/// after playback starts.
/// </summary>
public class SceneWallpaperSetResult
{
    public string SceneWindow { get; set; } = string.Empty;
    public string MirrorWindow { get; set; } = string.Empty;
    public string AfterPlay { get; set; } = string.Empty;
}

/// <summary>
/// The arguments of SetSceneWallpaper; they travel as JSON, so the property names are the contract.
/// </summary>
public class SceneWallpaperSetArgs
{
    public string ProjectPath { get; set; } = string.Empty;
    public string TargetWallpaperId { get; set; } = string.Empty;
    public string SurfaceHandle { get; set; } = string.Empty;
    public int VolumeOfPreviewVideo { get; set; }
    public bool IsEnableAudio { get; set; }
    public bool IsReLoad { get; set; }
    public bool IsD3D12 { get; set; }
    public bool IsWaitThirtySeconds { get; set; }
    public bool IsUse4KScreenSize { get; set; }
    public bool IsUserProperty { get; set; }
    public int FileNumberLimit { get; set; }
    public int FilePathLimit { get; set; }
    public bool CheckAlwaysResendToMonitor { get; set; }
    public int MirrorScreenCount { get; set; }
    public string BillingToken { get; set; } = string.Empty;
    public string BillingUserId { get; set; } = string.Empty;
    public Dictionary<string, object> ExtArgs { get; set; } = new();
    public bool IsLowPerformanceMode { get; set; }
    public bool EnableSoftwareFpsLimit { get; set; }
    public bool GuaranteeTopLevelWindow { get; set; }
    public int ImageQuality { get; set; }
    public bool RenderHighProfessionHdr { get; set; }
    public List<string> CursorDetectionExclusionList { get; set; } = new();
    public bool UseCompatibilityPlayMode { get; set; }
    public int CompatibleMode { get; set; }
}

/// <summary>
/// Raised when the engine player exits unexpectedly.
/// </summary>
public class EnginePlayerException : Exception
{
    /// <summary>
    /// Only the message is passed to the base Exception; the exit code, start mode, crash flag and
    /// retry count are kept as read-only properties.
    /// </summary>
    public EnginePlayerException(long exitCode, string message, string startMode, bool isRuntimeCrash, int retryCount)
        : base(message)
    {
        ExitCode = exitCode;
        StartMode = startMode;
        IsRuntimeCrash = isRuntimeCrash;
        RetryCount = retryCount;
    }

    public long ExitCode { get; }
    public string StartMode { get; }
    public bool IsRuntimeCrash { get; }
    public int RetryCount { get; }
}

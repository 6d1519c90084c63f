using System.Collections.Concurrent;
using System.Net;
using Client.Tests.Common;
using global::Common.Consts;
using global::Common.Models;
using global::Common.Rpc;
using global::Common.Rpc.Interfaces;
using global::Common.Rpc.Models;
using PrideNoServer = Client.Tests.PrideNo.PrideNoServer;

namespace Client.Tests.PrideNoViewModels;

/// <summary>
/// The wallpaper process as the UI process reaches it over its pipe: reports the wallpapers set as
/// in use and records what it is asked to set, close or show as screen saver. Served on the pipe
/// name the UI's code connects to (the wallpaper process's name); stops by itself after five
/// minutes.
/// </summary>
public sealed class WallpaperProcessStandIn : IWallpaperRpcService
{
    private static readonly Lazy<WallpaperProcessStandIn> Instance = new(Start);

    public static WallpaperProcessStandIn Serve() => Instance.Value;

    private static WallpaperProcessStandIn Start()
    {
        var standIn = new WallpaperProcessStandIn();
        new StreamJsonRpcServer<WallpaperProcessStandIn>().StartRpcServer(global::Common.Constants.ServerProcessName, standIn);
        _ = Task.Delay(TimeSpan.FromMinutes(5)).ContinueWith(_ => StreamJsonRpcServer<WallpaperProcessStandIn>.StopRpcServer());
        return standIn;
    }

    public List<ApplyedInformation> Used { get; set; } = new();
    public ConcurrentQueue<ApplyedInformation> Closed { get; } = new();
    public ConcurrentQueue<(string Id, string Token)> Set { get; } = new();
    public ConcurrentQueue<(WallpaperType Format, string FilePath)> ScreenSavers { get; } = new();

#pragma warning disable CS0067
    public event EventHandler<List<ApplyedInformation>> WallpaperChanged;
    public event EventHandler<ApplyWallpaperError> WallpaperError;
    public event EventHandler<EnginePlayerUpgradeInformation> EnginePlayerUpgradeProgressChanged;
#pragma warning restore CS0067

    public Task<List<ApplyedInformation>> GetUsedWallpapers() => Task.FromResult(Used);
    public Task<List<ApplyedInformation>> GetUsedWallpapersById(string id) => Task.FromResult(Used.Where(u => u.ApplyedId == id).ToList());

    public Task CloseWallpaperAsync(ApplyedInformation applyedWallpaper)
    {
        Closed.Enqueue(applyedWallpaper);
        return Task.CompletedTask;
    }

    public Task<SetWallpaperResp> SetWallpaperAsync(string id, WallpaperType format, string filePath, string token, bool native, Dictionary<string, object> extArgs)
    {
        Set.Enqueue((id, token));
        var applied = new ApplyedInformation { ApplyedId = id, Window = "DISPLAY1", Format = format, WallpaperDir = Path.GetDirectoryName(filePath) };
        return Task.FromResult(new SetWallpaperResp { Success = true, Id = id, Type = format, Uri = filePath, Token = token, ApplyedWallpaper = applied });
    }

    public Task<SetWallpaperResp> SetWallpaperPreviewAsync(string id, WallpaperType format, string filePath, string token, int countDown)
        => SetWallpaperAsync(id, format, filePath, token, false, null);

    public Task<SetWallpaperResp> SetWallpaperPreviewAsync(string id, WallpaperType format, string filePath, string token, int countDown, Dictionary<string, object> extArgs)
        => SetWallpaperAsync(id, format, filePath, token, false, extArgs);

    public Task<bool> ExistQualityWallpaperAsync() => Task.FromResult(false);
    public Task ResetQualityWallpaperAsync() => Task.CompletedTask;
    public Task<bool> CheckWallpaperImageMode(string id) => Task.FromResult(false);
    public Task SetScreenSaverAsync(WallpaperType format, string filePath)
    {
        ScreenSavers.Enqueue((format, filePath));
        return Task.CompletedTask;
    }

    public Task CloseAllWallpaperAsync() => Task.CompletedTask;
    public Task<CheckEnginePlayerVersionResp> CheckEnginePlayerVersion() => Task.FromResult(new CheckEnginePlayerVersionResp());
    public Task<bool> IsUseAlbumCover(ApplyedInformation applyedWallpaper) => Task.FromResult(false);
    public Task<string> CaptureWallpaperFrame(ApplyedInformation applyedWallpaper, string dir) => Task.FromResult<string>(null);
    public Task<WallpaperCarouselResp> WallpaperCarouselOperation(WallpaperCarouselReq req) => Task.FromResult(new WallpaperCarouselResp { Result = true });
    public Task SetWebWallpaperFps(int fps) => Task.CompletedTask;
    public Task SetWallpaperLockScreenAsync(ApplyedInformation applyedWallpaper) => Task.CompletedTask;
    public Task ExitAsync() => Task.CompletedTask;
    public Task RebootAsync() => Task.CompletedTask;
}

/// <summary>
/// Answers for the PrideNo server by request path (the end of the path, without the query): each
/// test lists the answers it needs; other requests get 404, except the client's error reports (App's
/// error handler reports each failed request), which are taken. Records each request as
/// "METHOD path?query".
/// </summary>
internal static class Answers
{
    public static readonly ConcurrentQueue<string> Seen = new();

    private static long _lastRequest;

    public static void Set(params (string PathEnd, int Status, string Json)[] answers)
        => Set(answers.Select(a => (a.PathEnd, (Func<HttpListenerRequest, (int, string)>)(_ => (a.Status, a.Json)))).ToArray());

    public static void Set(params (string PathEnd, Func<HttpListenerRequest, (int Status, string Json)> Answer)[] answers)
    {
        PrideNoServer.Use();
        // Lets the requests an earlier test set off in the background (a logout's follow-ups) end
        // before this test's answers and records start.
        for (var i = 0; i < 40 && Environment.TickCount64 - Interlocked.Read(ref _lastRequest) < 250; i++) Thread.Sleep(50);
        Seen.Clear();
        PrideNoServer.Handler = request =>
        {
            var path = request.Url!.AbsolutePath.TrimEnd('/');
            Interlocked.Exchange(ref _lastRequest, Environment.TickCount64);
            Seen.Enqueue(request.HttpMethod + " " + request.Url.PathAndQuery);
            var match = answers.Where(a => path.EndsWith(a.PathEnd)).OrderByDescending(a => a.PathEnd.Length).FirstOrDefault();
            if (match.Answer == null && path.EndsWith("/PostClientErrorAsync")) return LocalHttpServer.Text(200, "{}");
            if (match.Answer == null) return LocalHttpServer.Text(404, "{\"Code\":404,\"Message\":\"not here\"}");
            var (status, json) = match.Answer(request);
            return LocalHttpServer.Text(status, json);
        };
    }

    /// <summary>The requests seen whose path ends so.</summary>
    public static List<string> To(string pathEnd)
        => Seen.Where(s => s.Split(' ', 2)[1].Split('?')[0].TrimEnd('/').EndsWith(pathEnd)).ToList();
}

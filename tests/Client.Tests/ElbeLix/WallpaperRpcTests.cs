using global::Common.Consts;
using global::Common.Models;
using global::Common.Rpc;
using global::Common.Rpc.Interfaces;
using global::ElbeLix.Rpc;
using WallpaperRender.Interface;
using WallpaperRender.Models;
using Xunit;
using ElbeLixApp = global::ElbeLix.App;

namespace Client.Tests.ElbeLix;

/// <summary>
/// The wallpaper RPC server, served as BackgroundController serves it, answering a client from
/// Common's RpcClientPool over its named pipe; 010's WallpaperService is the real one, the displays
/// and the desktop-attached window are stand-ins (WallpaperHostStandIn.cs).
/// </summary>
[Collection("ElbeLix")]
public class WallpaperRpcTests
{
    private static void EnsureApp()
    {
        lock (typeof(PushTests))
        {
            if (ElbeLixApp.Current == null) _ = new ElbeLixApp(0, null, () => { });
        }
    }

    [Fact]
    public async Task WallpaperServerAnswersOverItsPipe()
    {
        EnsureApp();
        var pipe = "elbelix-tests-wallpaper-" + Guid.NewGuid().ToString("N");
        new StreamJsonRpcServer<WallpaperRpcService>().StartRpcServer(pipe, new WallpaperRpcService());
        var folder = Path.Combine(Path.GetTempPath(), "elbelix-wallpaper-" + Guid.NewGuid().ToString("N"));
        var window = new WallpaperWindowStandIn(new WallpaperModel(new WallpaperInfoModel { Id = "w1", Title = "w1-window", Type = WallpaperType.video })
        {
            FilePath = Path.Combine(folder, "w1.mp4")
        });
        var host = ElbeLixApp.GetService<IWallpaperService>();
        host.Wallpapers.Add(window);
        try
        {
            var pool = ElbeLixApp.GetService<RpcClientPool>();
            IWallpaperRpcService client = null;
            for (var i = 0; i < 50 && client == null; i++)
            {
                client = await pool.ConnectToAsync<IWallpaperRpcService>(pipe);
                if (client == null) await Task.Delay(100);
            }
            Assert.NotNull(client);

            var used = Assert.Single(await client.GetUsedWallpapers());
            Assert.Equal("w1", used.ApplyedId);
            Assert.Equal("w1-window", used.Window);
            Assert.Equal(folder, used.WallpaperDir);

            // Asked of the engine player through WallpaperPlayerService; no player runs here.
            Assert.False(await client.IsUseAlbumCover(used));

            // Closing by id and window reaches the desktop host, which ends the window.
            await client.CloseWallpaperAsync(used);
            Assert.True(window.Terminated);
            Assert.Empty(await client.GetUsedWallpapers());
        }
        finally
        {
            host.Wallpapers.Remove(window);
            StreamJsonRpcServer<WallpaperRpcService>.StopRpcServer();
        }
    }

    /// <summary>
    /// A set through the server's RPC service (the member the pipe calls; the pipe itself is the
    /// test above) with no token the server made: the check refuses it before anything reaches the
    /// desktop host. The check's library is Windows-only, so here the refusal is a failed call.
    /// </summary>
    [Fact]
    public async Task SetWithoutATokenIsRefused()
    {
        EnsureApp();
        var host = ElbeLixApp.GetService<IWallpaperService>();
        var errors = new List<Exception>();
        EventHandler<Exception> onError = (_, e) => errors.Add(e);
        host.WallpaperError += onError;
        var file = Path.GetTempFileName();
        try
        {
            var server = new WallpaperRpcService();
            var refused = await Record.ExceptionAsync(async () =>
                Assert.False((await server.SetWallpaperAsync("w-set", WallpaperType.picture, file, "no-token", true, null)).Success));

            Assert.True(refused is null || refused is DllNotFoundException && refused.Message.Contains("WallpaperHelper"), refused?.ToString());
            Assert.Empty(errors);
        }
        finally
        {
            host.WallpaperError -= onError;
            File.Delete(file);
        }
    }

    /// <summary>
    /// A change that throws before its window is made (a model without its wallpaper's
    /// information, so the stored-key lookup fails) is reported as failed, not as done.
    /// </summary>
    [Fact]
    public async Task AChangeThatThrowsIsReportedAsFailed()
    {
        EnsureApp();
        var file = Path.GetTempFileName();
        try
        {
            var result = await ElbeLixApp.GetService<IWallpaperService>().SetWallpaperAsync(new WallpaperModel { FilePath = file }, null);

            Assert.Equal((int)ErrorCode.WallpaperException, result);
        }
        finally
        {
            File.Delete(file);
        }
    }

    /// <summary>
    /// A display change at run time (a monitor removed) closes the open wallpapers so they can be
    /// put back on the displays that are left.
    /// </summary>
    [Fact]
    public async Task ADisplayChangeClosesTheOpenWallpapers()
    {
        // The error the change raises is handled by the server, which reads its environment settings: they must
        // point at the local server first.
        _ = ElbeLixServer.Instance;
        EnsureApp();
        var host = ElbeLixApp.GetService<IWallpaperService>();
        var window = new WallpaperWindowStandIn(new WallpaperModel(new WallpaperInfoModel { Id = "w-display", Type = WallpaperType.video }))
        {
            Screen = new global::Common.Display.DisplayMonitor("DISPLAY2") { Bounds = new System.Drawing.Rectangle(1920, 0, 1920, 1080) }
        };
        host.Wallpapers.Add(window);
        try
        {
            ((DisplayStandIn)ElbeLixApp.GetService<global::Common.Interface.IDisplayService>()).Change(DisplayChangedReason.AddOrRemove);

            for (var i = 0; i < 50 && !window.Terminated; i++) await Task.Delay(100);
            Assert.True(window.Terminated);
        }
        finally
        {
            host.Wallpapers.Remove(window);
        }
    }
}

using System.Reflection;
using global::Common.Consts;
using global::Common.Display;
using global::Common.Models;
using global::Common.Rpc;
using global::Common.Rpc.Interfaces;
using global::ElbeLix.Rpc;
using WallpaperRender.Factories;
using WallpaperRender.Helpers.AudioCapture;
using WallpaperRender.Helpers.MediaCapture;
using WallpaperRender.Interface;
using WallpaperRender.Models;
using WallpaperRender.Services;
using WallpaperRender.Wallpapers;
using Xunit;
using static global::Common.Constants;
using ElbeLixApp = global::ElbeLix.App;

namespace Client.Tests.ElbeLix;

/// <summary>
/// The wallpaper RPC server, served as ax serves it, answering a client from Common's
/// RpcClientPool over its named pipe; 010's WallpaperService is the real one, the displays and the
/// desktop-attached window are stand-ins (WallpaperHostStandIn.cs).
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
    /// A set of the user's own file through the server's RPC service (the member the pipe calls; the
    /// pipe itself is the test above), with the settings the server started with. No token is made
    /// here, so the check refuses it; the set is then taken up where the server goes on after a
    /// passed check (SetWallpaperPassed). This machine has no Windows desktop: 010's set stops at
    /// its first desktop call, after the key and file checks.
    /// </summary>
    [Fact]
    public async Task SetIsRefusedWithoutATokenAndPastTheCheckIsASetOfTheUsersFile()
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
            // Refused: false, or here a failed call (the check's library is Windows-only).
            await Record.ExceptionAsync(() => server.SetWallpaperAsync("w-set", WallpaperType.picture, file, "no-token", true, null));
            Assert.Empty(errors);

            // The user's own file is asked no key: the set reaches the desktop (absent here).
            var resp = await server.SetWallpaperPassed("w-set", WallpaperType.picture, file, 0, null, native: true);
            Assert.Equal((int)ErrorCode.WallpaperException, resp.ErrCode);
            Assert.IsType<DllNotFoundException>(Assert.Single(errors));
        }
        finally
        {
            host.WallpaperError -= onError;
            File.Delete(file);
        }
    }

    /// <summary>
    /// The next start with a fresh settings file and the layout a set left: a new host selects the
    /// primary display (FromInit) and applies the saved wallpaper again there; with no desktop here
    /// the apply fails at the desktop and the layout is queued for a retry.
    /// </summary>
    [Fact]
    public async Task NewHostSelectsADisplayAndRestoresTheSavedLayout()
    {
        var files = new[] { CommonPaths.UserSettingsPath, CommonPaths.WallpaperLayoutPath };
        foreach (var f in files.Where(File.Exists)) File.Delete(f);
        var file = Path.GetTempFileName();
        var saved = new UserSettingsService();
        saved.WallpaperLayout.Add(new WallpaperLayoutModel(new DisplayMonitor("DISPLAY1"),
            new WallpaperModel(new WallpaperInfoModel { Id = "w-saved", Type = WallpaperType.picture }) { FilePath = file, IsNativeWallpaper = true }));
        saved.Save<List<IWallpaperLayoutModel>>();
        var settings = new UserSettingsService();
        var host = new WallpaperService(settings, new DisplayStandIn(), new WallpaperFactory());
        try
        {
            Assert.Equal("DISPLAY1", settings.Settings.SelectedDisplay?.DeviceName);
            var context = new WallpaperRestoreDiagnosticContext("t", "test", 0);
            Assert.True(host.NeedRestoreWallpaper(out _, context));
            var resp = await host.RestoreWallpaperOnceAsync(false, context);
            Assert.Equal("w-saved", Assert.Single(resp.Wallpapers).Wallpaper.WallpaperInfo.Id);
        }
        finally
        {
            host.Dispose();
            foreach (var f in files.Append(file)) File.Delete(f);
        }
    }

    /// <summary>
    /// With a web wallpaper showing the server listens to the audio capture; each frame the capture
    /// raises (its loopback source is Windows-only, so the test raises it) reaches the wallpaper.
    /// </summary>
    [Fact]
    public void SpectrumFramesReachTheWebWallpaperShowing()
    {
        EnsureApp();
        var host = ElbeLixApp.GetService<IWallpaperService>();
        var web = new Webview2Wallpaper("/w/page.html", new WallpaperModel(new WallpaperInfoModel { Id = "w-web", Type = WallpaperType.web }), null, 0, 30);
        host.Wallpapers.Add(web);
        // The media-session feed is Windows' own (WinRT), which cannot start here: it counts as started.
        var mediaStarted = typeof(MediaInjectionPump).GetField("_started", BindingFlags.NonPublic | BindingFlags.Instance)!;
        mediaStarted.SetValue(MediaInjectionPump.Instance, true);
        try
        {
            _ = new WallpaperRpcService();
            var frame = new float[128];
            var raise = (Action<float[]>)typeof(AudioCapture).GetField("FrameAvailable", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(AudioCapture.Instance)!;
            raise(frame);
            Assert.Same(frame, web.SpectrumFrame);
        }
        finally
        {
            host.Wallpapers.Remove(web);
            mediaStarted.SetValue(MediaInjectionPump.Instance, false);
        }
    }
}

using global::Common.Models;
using global::PrideNo.Gui.ViewModels;
using global::PrideNo.Models;
using Newtonsoft.Json;
using global::PrideNo.Net.Push;
using WallpaperRender.Interface;
using Xunit;
using PrideNoServer = Client.Tests.PrideNo.PrideNoServer;
using UiApp = global::PrideNo.App;

namespace Client.Tests.PrideNoViewModels;

/// <summary>
/// The wallpaper detail's apply (the screen-saver apply, the one apply path that reports no page
/// analytics, which read the WinUI main window): it first asks the local server for the
/// wallpaper's key, and the server's refusals (usage limit, login needed, expired) stop it before
/// any download or any call to the wallpaper process (a local RPC stand-in). The user is signed in,
/// so the refusals that ask for a login open no (WinUI) login dialog. The preview asks for its key
/// through the apply helper's preview path.
/// </summary>
public class WallpaperDetailTests
{
    [Theory]
    [InlineData(429, 42901, ErrorCode.LOGIN_UNLOCK_NO_USE_COUNT)]
    [InlineData(401, 401, ErrorCode.TOKEN_INVALID)]
    [InlineData(403, 40300, ErrorCode.REQUEST_ENCRYPT_KEY_FAILED)]
    public async Task A_refused_key_stops_the_apply(int status, int code, ErrorCode expected)
    {
        var id = "detail-" + code;
        var process = WallpaperProcessStandIn.Serve();
        process.Set.Clear();
        Answers.Set(("/EncryptionKey/" + id, status, JsonConvert.SerializeObject(new { Code = code, Message = "refused " + code })),
            ("/files/" + id + ".pkg", 200, "package"));
        await PrideNoServer.SignInAsync("u-detail", "t-detail");
        ApplyResult result;
        try
        {
            result = await new WallpaperDetailViewModel(id).SetScreenSaverAsync(Wallpaper(id));
        }
        finally
        {
            UiApp.GetService<UserViewModel>().Logout();
            UiApp.GetService<PushService>().ConnectCommand.Cancel();
        }

        Assert.False(result.Success);
        Assert.Equal(expected, result.ErrorType);
        Assert.Single(Answers.To("/EncryptionKey/" + id));
        Assert.Empty(Answers.To("/files/" + id + ".pkg"));
        Assert.Empty(process.Set);
    }

    [Fact]
    public async Task An_answer_without_a_key_counts_as_refused()
    {
        var id = "detail-nokey";
        Answers.Set(("/EncryptionKey/" + id, 200, """{"encrypt_key":""}"""));

        var result = await new WallpaperDetailViewModel(id).SetScreenSaverAsync(Wallpaper(id));

        Assert.Equal(ErrorCode.REQUEST_ENCRYPT_KEY_FAILED, result.ErrorType);
        Assert.Equal(ToastViewModel.ToastLevel.Error, UiApp.MainToastViewModel.Level);
    }

    [Fact]
    public async Task A_download_is_fetched_from_the_server_and_filed_where_the_detail_looks_for_the_package()
    {
        var id = "detail-dl-" + Guid.NewGuid().ToString("N");
        var md5 = "0123456789abcdef0123456789abcdef";
        var body = string.Concat(Enumerable.Repeat("package-bytes;", 5000));
        Answers.Set(("/files/" + id + ".pkg", 200, body));
        // The user's wallpaper folder (the settings' save folder).
        UiApp.GetService<IUserSettingsService>().Settings.SaveDir = Directory.CreateTempSubdirectory("prideno-wallpapers-").FullName;
        var downloads = UiApp.GetService<DownloadManagerViewModel>();
        var item = downloads.PrepareDownloadViewModel(id, Wallpaper(id).FileUrl);
        // A reopened detail page attaches to the running download instead of starting another.
        Assert.Same(item, new WallpaperDetailViewModel(id).DownloadViewModel);
        DownloadItemViewModel finished = null;
        item.FinishedHandler += (_, i) => finished = i;

        await item.DownloadCommand.ExecuteAsync(null);

        Assert.Same(item, finished);
        Assert.Equal(100, item.Status);
        Assert.False(downloads.CheckWallpaperDownload(id, md5, out _));
        var path = downloads.MoveToPackageFolder(item, md5);
        Assert.True(downloads.CheckWallpaperDownload(id, md5, out var found));
        Assert.Equal(path, found);
        Assert.Equal(body, File.ReadAllText(found));
        downloads.CleanDownloadViewModel(item);
    }

    [Fact]
    public async Task A_preview_asks_the_server_for_the_preview_key()
    {
        var id = "detail-preview";
        WallpaperProcessStandIn.Serve();
        Answers.Set(("/EncryptionKey/" + id, 403, """{"Code":40300,"Message":"refused"}"""));

        var result = await new WallpaperDetailViewModel(id).StartWallpaperPreview(Wallpaper(id));

        Assert.Equal(ErrorCode.EncriptKeyGetFailed, result.ErrorType);
        Assert.Contains("preview=true", Assert.Single(Answers.To("/EncryptionKey/" + id)));
    }

    private static WallpaperInfo Wallpaper(string id) => JsonConvert.DeserializeObject<WallpaperInfo>(JsonConvert.SerializeObject(new
    {
        _id = id,
        name = id,
        format = "VIDEO",
        obtainable = true,
        file_url = PrideNoServer.Use().BaseUrl + "files/" + id + ".pkg",
        file_md5 = "0123456789abcdef0123456789abcdef",
    }));
}

using Client.Tests.Common;
using global::Common.Consts;
using global::Common.Models;
using Newtonsoft.Json;
using PrideNo.Helpers;
using PrideNo.Models;
using Xunit;
using static PrideNo.Helpers.WallpaperSetHelper;

namespace Client.Tests.PrideNo;

/// <summary>
/// Applying a package wallpaper up to the server's per-wallpaper key: the server's refusal is
/// mapped to its ErrorCode, the helper's one-apply-at-a-time guard, and a key answer without data.
/// (No key is ever granted here; the extract and apply steps need the wallpaper process and Windows.)
/// </summary>
public class WallpaperSetHelperTests
{
    /// <summary>A scene wallpaper as the server describes it ("scene") is a package whose key is asked.</summary>
    [Fact]
    public async Task KeyRefusedForTheFreeLimit_GivesWallpaperLimitReached_AndFreesTheHelper()
    {
        await PrideNoServer.SignInAsync("user-apply", "token-apply");
        var wallpaper = JsonConvert.DeserializeObject<WallpaperInfo>("{\"_id\":\"w-limit\",\"format\":\"scene\"}")!;
        string keyQuery = null;
        PrideNoServer.Handler = request =>
        {
            if (!request.Url!.AbsolutePath.EndsWith("/EncryptionKey/w-limit")) return PrideNoServer.Default(request);
            keyQuery = request.Url.Query;
            return LocalHttpServer.Text(429, "{\"Code\":42901,\"Message\":\"limit reached\"}");
        };
        try
        {
            var result = await DoSetPackageWallpaperWithExceptionRetry(wallpaper.Id, wallpaper.Format, "/nonexistent/w-limit.pkg",
                preview: false, propertyConfiguable: false, extArgs: null);

            Assert.Equal(ErrorCode.WallpaperLimitReached, result.ErrorType);
            Assert.Contains("player_version=", keyQuery);
            Assert.Equal(WallpaperSetStatus.Idle, _currentStatus);
        }
        finally
        {
            PrideNoServer.Handler = PrideNoServer.Default;
            PrideNoServer.SignOut();
        }
    }

    [Fact]
    public async Task ALocalWallpaper_IsHandedToTheWallpaperProcessAsScreenSaver()
    {
        var process = Client.Tests.PrideNoViewModels.WallpaperProcessStandIn.Serve();
        var path = "/wallpapers/w-saver-" + Guid.NewGuid().ToString("N") + ".mp4";

        var result = await DoSetNormalScreenSaver("w-saver", WallpaperType.video, path);

        Assert.True(result.Success);
        Assert.Contains((WallpaperType.video, path), process.ScreenSavers);
    }

    [Fact]
    public async Task ApplyWhileAnotherRuns_IsRejected_WithoutAskingForAKeyOrFreeingTheRunningOne()
    {
        PrideNoServer.Use();
        _currentStatus = WallpaperSetStatus.SetPreviewInProgress;
        try
        {
            var result = await DoSetPackageWallpaperWithExceptionRetry("w-busy", WallpaperType.Pkg, "/nonexistent/w-busy.pkg",
                preview: false, propertyConfiguable: false, extArgs: null);

            Assert.Equal(ErrorCode.CanNotStartSetWallpapler, result.ErrorType);
            Assert.Equal(WallpaperSetStatus.SetPreviewInProgress, _currentStatus);
            Assert.Equal(0, PrideNoServer.Count("/EncryptionKey/w-busy"));
        }
        finally
        {
            _currentStatus = WallpaperSetStatus.Idle;
        }
    }

    [Fact]
    public async Task KeyAnsweredWithAnEmptyBody_EndsTheApplyWithoutAnException()
    {
        await PrideNoServer.SignInAsync("user-apply", "token-apply");
        PrideNoServer.Handler = request => request.Url!.AbsolutePath.EndsWith("/EncryptionKey/w-empty")
            ? LocalHttpServer.Text(200, "")
            : PrideNoServer.Default(request);
        try
        {
            var result = await DoSetPackageWallpaperWithExceptionRetry("w-empty", WallpaperType.Pkg, "/nonexistent/w-empty.pkg",
                preview: false, propertyConfiguable: false, extArgs: null);

            // The failed step is logged and the apply ends with no result (its callers take null), the helper free again.
            Assert.Null(result);
            Assert.Equal(WallpaperSetStatus.Idle, _currentStatus);
        }
        finally
        {
            PrideNoServer.Handler = PrideNoServer.Default;
            PrideNoServer.SignOut();
        }
    }
}

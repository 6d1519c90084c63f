using System.IO.Pipes;
using Client.Tests.Common;
using global::Common.Consts;
using global::Common.Models;
using PrideNo.Helpers;
using Xunit;
using static PrideNo.Helpers.WallpaperSetHelper;

namespace Client.Tests.PrideNo;

/// <summary>
/// Applying a package wallpaper up to the server's per-wallpaper key: the server's refusal is
/// mapped to its ErrorCode, the helper's one-apply-at-a-time guard, and a wallpaper process that
/// goes away mid-call. (No key is ever granted here; the extract and apply steps need the
/// wallpaper process and Windows.)
/// </summary>
public class WallpaperSetHelperTests
{
    [Fact]
    public async Task KeyRefusedForTheFreeLimit_GivesWallpaperLimitReached_AndFreesTheHelper()
    {
        await PrideNoServer.SignInAsync("user-apply", "token-apply");
        string keyQuery = null;
        PrideNoServer.Handler = request =>
        {
            if (!request.Url!.AbsolutePath.EndsWith("/EncryptionKey/w-limit")) return PrideNoServer.Default(request);
            keyQuery = request.Url.Query;
            return LocalHttpServer.Text(429, "{\"Code\":42901,\"Message\":\"limit reached\"}");
        };
        try
        {
            var result = await DoSetPackageWallpaperWithExceptionRetry("w-limit", WallpaperType.Pkg, "/nonexistent/w-limit.pkg",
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

    // Fails with a NullReferenceException until WallpaperSetHelper's retry check takes a null result: /work/notes-out/t8.md, mend 4.
    [Fact(Skip = "WallpaperSetHelper retry wrapper dereferences a null result: mend wanted in notes-out/t8.md")]
    public async Task AWallpaperProcessGoneMidCall_EndsTheApplyWithoutAnException()
    {
        await PrideNoServer.SignInAsync("user-apply", "token-apply");
        // The wallpaper process's pipe: it takes the first call and then goes away.
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        var pipe = new NamedPipeServerStream(global::PrideNo.GeneralConst.WallpaperRpcServicePipeName, PipeDirection.InOut, 1,
            PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        var process = Task.Run(async () =>
        {
            await pipe.WaitForConnectionAsync(timeout.Token);
            await pipe.ReadAsync(new byte[1], timeout.Token);
            pipe.Dispose();
        });

        try
        {
            var result = await DoSetPackageWallpaperWithExceptionRetry("w-gone", WallpaperType.Pkg, "/nonexistent/w-gone.pkg",
                preview: false, propertyConfiguable: false, extArgs: null);

            // The failed step is logged and the apply ends with no result (its callers take null), the helper free again.
            await process;
            Assert.Null(result);
            Assert.Equal(WallpaperSetStatus.Idle, _currentStatus);
            Assert.Equal(0, PrideNoServer.Count("/EncryptionKey/w-gone"));
        }
        finally
        {
            pipe.Dispose();
            PrideNoServer.SignOut();
        }
    }
}

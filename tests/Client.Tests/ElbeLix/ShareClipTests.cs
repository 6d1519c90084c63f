using global::ElbeLix.Services.ShareRecord;
using SkiaSharp;
using Xunit;
using ElbeLixApp = global::ElbeLix.App;

namespace Client.Tests.ElbeLix;

/// <summary>
/// The share clip step through the real ClipBuilder CLI (built beside the tests as EvsaRiaShare).
/// </summary>
[Collection("ElbeLix")]
public class ShareClipTests
{
    private static ShareRecordVideoService Service()
    {
        var service = ElbeLixApp.GetService<ShareRecordVideoService>();
        service.CliPath = Path.Combine(AppContext.BaseDirectory, OperatingSystem.IsWindows() ? "EvsaRiaShare.exe" : "EvsaRiaShare");
        return service;
    }

    private static string Png(string dir, string name)
    {
        var path = Path.Combine(dir, name);
        using var bitmap = new SKBitmap(64, 36);
        bitmap.Erase(SKColors.Orange);
        using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
        File.WriteAllBytes(path, data.ToArray());
        return path;
    }

    [Fact]
    public async Task DryRunOfAClipRequestSucceedsWithTheCliPlan()
    {
        var dir = Directory.CreateTempSubdirectory("share-").FullName;
        try
        {
            var output = Path.Combine(dir, "clip.mp4");
            var plan = await Service().BuildClipAsync(new[]
            {
                "--image", Png(dir, "frame.png"), "--duration", "3", "--endcard", Png(dir, "end.png"),
                "--out", output, "--dry-run"
            }, CancellationToken.None);

            Assert.Contains("clip.mp4", plan);
            Assert.False(File.Exists(output));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public async Task ACliArgumentErrorIsMappedToItsShareError()
    {
        var dir = Directory.CreateTempSubdirectory("share-").FullName;
        try
        {
            var e = await Assert.ThrowsAsync<ShareCliException>(() => Service().BuildClipAsync(new[]
            {
                "--image", Png(dir, "frame.png"), "--duration", "3", "--endcard", Png(dir, "end.png"), "--dry-run"
            }, CancellationToken.None));

            Assert.Equal(ShareRecordVideoService.CliExitArgumentError, e.ExitCode);
            Assert.Contains("--out", e.Message);
            Assert.Equal(ShareRecordErrorCode.CliExitNonZero, ShareRecordVideoService.MapCliError(e.ExitCode));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}

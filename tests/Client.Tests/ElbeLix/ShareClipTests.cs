/*
 * Runs the share clip step through the ClipBuilder CLI binary that is copied next to the tests.
 * One test plans a clip with --dry-run, one points CliPath at a missing file, and one leaves out a
 * required argument. Between them they check the CLI's plan, the failure state posted on the event
 * bus, and how a CLI exit code maps to a share error code.
 */
using global::Common.UI.Events;
using global::ElbeLix.Services;
using global::ElbeLix.Services.ShareRecord;
using SkiaSharp;
using Xunit;
using ElbeLixApp = global::ElbeLix.App;

namespace Client.Tests.ElbeLix;

/// <summary>
/// Completes once with the first ShareRecordStateChangedEvent it receives, so later events on the
/// bus are ignored.
/// </summary>
public class ShareStateListener
{
    public readonly TaskCompletionSource<ShareRecordStateChangedEvent> Received = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public void OnEvent(ShareRecordStateChangedEvent e)
    {
        Received.TrySetResult(e);
    }
}

/// <summary>
/// The share clip step through the real ClipBuilder CLI (built beside the tests as EvsaRiaShare).
/// </summary>
[Collection("ElbeLix")]
public class ShareClipTests
{
    /// <summary>
    /// CliPath is set to the binary next to the tests, with the .exe suffix only on Windows.
    /// </summary>
    private static ShareRecordVideoService Service()
    {
        var service = ElbeLixApp.GetService<ShareRecordVideoService>();
        service.CliPath = Path.Combine(AppContext.BaseDirectory, OperatingSystem.IsWindows() ? "EvsaRiaShare.exe" : "EvsaRiaShare");
        return service;
    }

    /// <summary>
    /// Writes a 64×36 solid orange PNG, which is enough as an input frame or an endcard.
    /// </summary>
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
            // With --dry-run the CLI returns its plan, which names the output, but writes no video
            // file.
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
            // The folder is deleted recursively because it holds the generated PNGs.
            Directory.Delete(dir, true);
        }
    }

    /// <summary>
    /// A share request that cannot start reports its failure on the bus, where BackgroundController
    /// hides the recording pop-up and shows the failure.
    /// </summary>
    [Fact]
    public async Task AFailedShareRecordPostsItsFailureState()
    {
        // The app is created only if no earlier test has created it.
        lock (typeof(PushTests))
        {
            if (ElbeLixApp.Current == null) _ = new ElbeLixApp(0, null, () => { });
        }
        var service = Service();
        var bus = ElbeLixApp.GetService<EventBusService>();
        var listener = new ShareStateListener();
        bus.Register(listener);
        try
        {
            // A CLI path that does not exist makes the start fail before any recording with
            // PrepareCliMissing.
            service.CliPath = Path.Combine(AppContext.BaseDirectory, "missing-" + Guid.NewGuid().ToString("N"));
            // The same error code is returned to the caller and carried in the state event that is
            // posted on the bus.
            var code = await service.StartShareRecord("test");

            var e = await listener.Received.Task.WaitAsync(TimeSpan.FromSeconds(10));
            // A failure to start is posted with the FailedByGameExit state.
            Assert.Equal(ShareRecordState.FailedByGameExit, e.State);
            Assert.Equal(ShareRecordErrorCode.PrepareCliMissing, code);
            Assert.Equal((int)ShareRecordErrorCode.PrepareCliMissing, e.ErrorCode);
        }
        finally
        {
            bus.Unregister(listener);
        }
    }

    [Fact]
    public async Task ACliArgumentErrorIsMappedToItsShareError()
    {
        var dir = Directory.CreateTempSubdirectory("share-").FullName;
        try
        {
            // Leaving out --out makes the CLI exit with its argument error, and the message names
            // the missing option.
            var e = await Assert.ThrowsAsync<ShareCliException>(() => Service().BuildClipAsync(new[]
            {
                "--image", Png(dir, "frame.png"), "--duration", "3", "--endcard", Png(dir, "end.png"), "--dry-run"
            }, CancellationToken.None));

            Assert.Equal(ShareRecordVideoService.CliExitArgumentError, e.ExitCode);
            Assert.Contains("--out", e.Message);
            // MapCliError turns the argument-error exit code into the general CliExitNonZero share
            // error.
            Assert.Equal(ShareRecordErrorCode.CliExitNonZero, ShareRecordVideoService.MapCliError(e.ExitCode));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}

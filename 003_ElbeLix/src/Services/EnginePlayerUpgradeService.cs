/*
 * Decides from the player file on disk whether the scene engine player must be repaired, and
 * rebuilds it on request. The repair asks EngineClient for the package, streams it into a temp
 * zip, compares its MD5 with the server's value and then extracts it over the player folder. One
 * information object holds status, progress and error, and it is reset at the start of each
 * repair. The _upgrading flag blocks a second repair and turns version checks into Upgrading. Stop
 * cancels through the token source of the latest repair.
 */
using System.IO.Compression;
using Common.Helpers;
using Common.Models;
using Common.Rpc.Models;
using Common.Utils;
using ElbeLix.Net;
using Serilog;
using static Common.Models.EnginePlayerUpgradeInformation;

namespace ElbeLix.Services;

/// <summary>
/// The scene engine player's installation: whether it is there, its state for the UI, and its
/// repair (download of the package the server names, MD5 check, unpack into the player folder),
/// reported step by step through EnginePlayerUpgradeInfomationChanged.
/// </summary>
public class EnginePlayerUpgradeService
{
    /// <summary>
    /// Reused across repairs. ResetStatus at the start of each run clears what the previous run
    /// left in it.
    /// </summary>
    private readonly EnginePlayerUpgradeInformation _information = new();

    /// <summary>
    /// Created anew by each repair. Before the first repair it is null, so Stop does nothing then.
    /// </summary>
    private CancellationTokenSource? _cts;

    private volatile bool _upgrading;

    public event EventHandler<EnginePlayerUpgradeInformation>? EnginePlayerUpgradeInfomationChanged;

    public event EventHandler<EnginePlayerUpgradeInformation>? EnginePlayerUpgradeFailed;

    public bool CheckEnginePlayerExist()
    {
        return File.Exists(LauncherHelper.CurrentEnginePlayerPath());
    }

    public bool IsUpgrading()
    {
        return _upgrading;
    }

    /// <summary>
    /// Upgrading while a repair runs, NeedUpgrade when the player is missing, OK otherwise.
    /// </summary>
    public Task<CheckEnginePlayerVersionResp> CheckEnginePlayerVersion()
    {
        // Upgrading wins even when the player file already exists, because a running extraction
        // may be replacing it.
        var status = _upgrading
            ? CheckEnginePlayerVersionResp.EnginePlayerStatus.Upgrading
            : CheckEnginePlayerExist()
                ? CheckEnginePlayerVersionResp.EnginePlayerStatus.OK
                : CheckEnginePlayerVersionResp.EnginePlayerStatus.NeedUpgrade;
        return Task.FromResult(new CheckEnginePlayerVersionResp { Status = status, AvailableVersion = UpgradeSummary.None });
    }

    /// <summary>
    /// Downloads and unpacks the player again; a repair already running is left alone.
    /// </summary>
    public async void RepairEnginePlayer()
    {
        if (_upgrading)
        {
            return;
        }
        _upgrading = true;
        _cts = new CancellationTokenSource();
        _information.ResetStatus();
        // The "N" format gives 32 hex digits without dashes, so each run writes its own temp file,
        // which the finally block deletes.
        var zipPath = Path.Combine(Path.GetTempPath(), "engine_player_" + Guid.NewGuid().ToString("N") + ".zip");
        try
        {
            _information.UpgradeStatus = EnginePlayerUpgradeStatus.InProgress;
            Raise();
            var resp = await App.GetService<EngineClient>().GetEnginePlayerAsync();
            // A failed call, a missing body and an empty URL are all reported as NetworkError with
            // the server's message. Nothing has been downloaded at that point.
            if (!resp.IsSuccess || resp.Data == null || string.IsNullOrEmpty(resp.Data.DownloadUrl))
            {
                Fail(EnginePlayerUpgradeError.NetworkError, resp.ErrMsg);
                return;
            }
            _information.VersionDescription = resp.Data.VersionName;
            await DownloadAsync(resp.Data.DownloadUrl, zipPath, _cts.Token);
            var md5 = await MD5Utils.MD5File(zipPath, _cts.Token);
            // The comparison ignores case because hex digests may come in either case. On a
            // mismatch the computed hash is passed as the error message.
            if (!string.Equals(md5, resp.Data.FileMd5, StringComparison.OrdinalIgnoreCase))
            {
                Fail(EnginePlayerUpgradeError.InvalidMd5, md5);
                return;
            }
            // Extraction runs only after the hash matches. The true flag overwrites files already
            // in the player folder.
            ZipFile.ExtractToDirectory(zipPath, LauncherHelper.CurrentEnginePlayerDirPath(), true);
            // Set explicitly because a download without Content-Length never updates the
            // percentage.
            _information.ProgressPercentage = 100;
            _information.UpgradeStatus = EnginePlayerUpgradeStatus.Success;
            Raise();
        }
        catch (OperationCanceledException)
        {
            // Cancellation from Stop can arrive during the download or the MD5 pass. It is
            // reported as Canceled, not as a failure.
            _information.UpgradeStatus = EnginePlayerUpgradeStatus.Canceled;
            Raise();
        }
        catch (UnauthorizedAccessException e)
        {
            Fail(EnginePlayerUpgradeError.UnauthorizedAccessPath, e.Message);
        }
        catch (Exception e)
        {
            Log.Error(e, "Engine player repair failed");
            Fail(EnginePlayerUpgradeError.UnknownError, e.Message);
        }
        finally
        {
            // Cleared on every exit path, so a failed or canceled repair does not block the next
            // one. A failed delete of the temp zip is ignored.
            _upgrading = false;
            try { File.Delete(zipPath); } catch { }
        }
    }

    public void Stop()
    {
        _cts?.Cancel();
    }

    private async Task DownloadAsync(string url, string path, CancellationToken token)
    {
        using var client = new HttpClient();
        // ResponseHeadersRead lets the body stream to disk in chunks instead of being buffered
        // whole in memory.
        using var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token);
        response.EnsureSuccessStatusCode();
        // A missing Content-Length gives 0, which turns off the percentage updates in the loop
        // below.
        _information.TotalFileSize = response.Content.Headers.ContentLength ?? 0;
        await using var source = await response.Content.ReadAsStreamAsync(token);
        await using var target = File.Create(path);
        var buffer = new byte[81920];
        int read;
        while ((read = await source.ReadAsync(buffer, token)) > 0)
        {
            await target.WriteAsync(buffer.AsMemory(0, read), token);
            _information.TotalBytesDownloaded += read;
            if (_information.TotalFileSize > 0)
            {
                // Example: 40,960,000 of 163,840,000 bytes gives 25.0. An event is raised after
                // every chunk written.
                _information.ProgressPercentage = _information.TotalBytesDownloaded * 100.0 / _information.TotalFileSize;
                Raise();
            }
        }
    }

    private void Fail(EnginePlayerUpgradeError error, string message)
    {
        _information.UpgradeStatus = EnginePlayerUpgradeStatus.Failed;
        _information.ErrorType = error;
        // A null message becomes empty. The change event is raised before the failure event, so
        // both handlers see the Failed state.
        _information.ErrorMsg = message ?? string.Empty;
        Raise();
        EnginePlayerUpgradeFailed?.Invoke(this, _information);
    }

    private void Raise()
    {
        EnginePlayerUpgradeInfomationChanged?.Invoke(this, _information);
    }
}

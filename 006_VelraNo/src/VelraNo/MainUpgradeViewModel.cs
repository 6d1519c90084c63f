using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Common.Net;
using Serilog;

namespace VelraNo;

/// <summary>
/// The update request read from the command line (App.StartUpgrade) and the state of its download:
/// the installer is fetched with DefaultDownloadService, trying the backup domains that
/// CdnFailoverRegistry holds for the URL's host, checked against FileMd5 and then started.
/// </summary>
public class MainUpgradeViewModel : INotifyPropertyChanged
{
    public string VersionName { get; set; }
    public string VersionDescription { get; set; }
    public string DownloadUrl { get; set; }
    public string FileMd5 { get; set; }
    public bool ForceUpgrade { get; set; }

    private double _progress;
    /// <summary>Download progress, 0 to 100.</summary>
    public double Progress
    {
        get => _progress;
        private set => SetField(ref _progress, value);
    }

    private bool _hasFailed;
    /// <summary>True once the download failed or the file did not match FileMd5.</summary>
    public bool HasFailed
    {
        get => _hasFailed;
        private set => SetField(ref _hasFailed, value);
    }

    /// <summary>The installer was started; the window closes and the process ends.</summary>
    public event EventHandler InstallStarted;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// A request can be carried out only with a version, a download URL and a checksum. The first
    /// missing one is logged.
    /// </summary>
    public bool IsValid()
    {
        var missing = string.IsNullOrWhiteSpace(VersionName) ? nameof(VersionName)
            : string.IsNullOrWhiteSpace(DownloadUrl) ? nameof(DownloadUrl)
            : string.IsNullOrWhiteSpace(FileMd5) ? nameof(FileMd5)
            : null;
        if (missing == null) return true;
        Log.Error("upgrade request without {Missing}", missing);
        return false;
    }

    /// <summary>
    /// Downloads and checks the installer, then starts it. Any failure is logged and shown.
    /// </summary>
    public async void StartDownload(CancellationToken token)
    {
        try
        {
            var installer = await DownloadAsync(token);
            if (installer == null) return;
            Process.Start(new ProcessStartInfo(installer) { UseShellExecute = true });
            UpgradeThreadPoolUtils.RunInUiThread(() => InstallStarted?.Invoke(this, EventArgs.Empty));
        }
        catch (Exception ex)
        {
            Log.Error(ex, "upgrade to {Version} failed", VersionName);
            UpgradeThreadPoolUtils.RunInUiThread(() => HasFailed = true);
        }
    }

    /// <summary>
    /// Returns the path of the downloaded file when it matches FileMd5; null on failure,
    /// cancellation or mismatch (then HasFailed is set).
    /// </summary>
    internal async Task<string> DownloadAsync(CancellationToken token)
    {
        var registry = App.GetService<CdnFailoverRegistry>();
        var target = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(DownloadUrl).LocalPath));
        var maxRetries = registry.GetMaxRetries(DownloadUrl);
        var downloaded = false;
        for (var attempt = 0; attempt < maxRetries && !downloaded; attempt++)
        {
            var advice = registry.GetAdvice(DownloadUrl, true, attempt);
            Log.Information("upgrade download attempt {Attempt} from {Domain}", attempt, advice.Domain);
            Exception error = null;
            var cancelled = false;
            using (var downloader = DefaultDownloadService.CreateDownloader())
            {
                downloader.DownloadProgressChanged += (_, e) => UpgradeThreadPoolUtils.RunInUiThread(() => Progress = e.ProgressPercentage);
                downloader.DownloadFileCompleted += (_, e) =>
                {
                    error = e.Error;
                    cancelled = e.Cancelled;
                };
                await downloader.DownloadFileTaskAsync(advice.Url, target, token);
            }

            if (cancelled || token.IsCancellationRequested) return null;
            if (error == null)
            {
                registry.ReportSuccess(advice);
                downloaded = true;
            }
            else
            {
                registry.ReportFailure(advice);
                Log.Warning(error, "upgrade download from {Domain} failed", advice.Domain);
            }
        }

        if (!downloaded)
        {
            UpgradeThreadPoolUtils.RunInUiThread(() => HasFailed = true);
            return null;
        }

        string md5;
        using (var stream = File.OpenRead(target))
        {
            md5 = Convert.ToHexString(await MD5.HashDataAsync(stream, token));
        }
        if (!md5.Equals(FileMd5.Trim(), StringComparison.OrdinalIgnoreCase))
        {
            Log.Error("upgrade file {File} has MD5 {Actual}, expected {Expected}", target, md5, FileMd5);
            UpgradeThreadPoolUtils.RunInUiThread(() => HasFailed = true);
            return null;
        }

        UpgradeThreadPoolUtils.RunInUiThread(() => Progress = 100);
        return target;
    }

    private void SetField<T>(ref T field, T value, [CallerMemberName] string name = null)
    {
        if (Equals(field, value)) return;
        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}

/*
 * Periodically asks the engine server for a newer version and, when one is allowed and needed,
 * downloads the package, checks its MD5, and runs an external process to install it into a new
 * version folder. It then records the version for the launcher. A timer drives OnTick, which runs
 * PreCheckAllowSilentUpgrade, then NeedSilentUpgrade, then DownloadAndApplyNewVersion. Retry
 * counters shared across ticks end the cycle: they either stop the service or push the next check
 * back one day. The _isProcessing flag keeps runs from overlapping, and the session token lets
 * Cancel abort a download or install in progress.
 */
using Common.Extensions;
using Common.Helpers;
using Common.Interface;
using Common.Models;
using Common.Net;
using Common.UI.Services;
using Common.Utils;
using ElbeLix.Net;
using ElbeLix.Utils;
using Serilog;
using System.Diagnostics;
using Common.Services;
using Common.Job;

namespace ElbeLix.Services;

public class SilentUpgradeService
{
    /// <summary>
    /// Check period in milliseconds, read by the timer thread and replaced by ReloadCheckInterval;
    /// it defaults to 60 minutes, which is 3,600,000 ms.
    /// </summary>
    private volatile int _checkIntervalMs = CheckIntervalDefaultMinutes * 60 * 1000;

    public event EventHandler<CheckUpgradeResp>? NewSilentVersionReady;

    public event EventHandler<string>? SilentUpgradeFailed;

    /// <summary>
    /// Both paths are kept only so that ReportDownloadFailed can report the folders involved and
    /// their free disk space.
    /// </summary>
    private string _currentDownloadPath = string.Empty;
    private string _currentProgressPath = string.Empty;
    /// <summary>
    /// The 1000 passed here is replaced as soon as Initial starts the timer with _checkIntervalMs.
    /// </summary>
    private CustomThreadingTimer _timer = new(1000);
    private const int CheckIntervalDefaultMinutes = 60;

    /// <summary>
    /// Delay of 24 hours used when a retry limit on installing is reached.
    /// </summary>
    private static int IntervalDayMs = 86400000;
    /// <summary>
    /// Retry limits per counter: reaching the download limit stops the service for good, while
    /// reaching either install limit only postpones the next check by a day.
    /// </summary>
    private static int RetryDownloadMax = 6;
    private static int RetryProgressMax = 3;
    private static int RetryApplyMax = 3;

    private const int CheckIntervalMinMinutes = 10;
    /// <summary>
    /// Set while DownloadAndApplyNewVersion runs, and cleared in its finally block, so that a tick
    /// arriving during a long download is skipped.
    /// </summary>
    private bool _isProcessing;
    private bool NewVersionReady = false;
    private int _retryDownloadCount = 0;
    private int _retryProgressWriteCount = 0;
    private int _retryApplyNewVersionCount = 0;
    private CancellationTokenSource _sessionCts = new();
    /// <summary>
    /// Download diagnostics from the last CDN download, merged into the download-completed
    /// telemetry event.
    /// </summary>
    private Dictionary<string, object>? _downloadReportFields;
    private ProcessJob? _applyJob;
    /// <summary>
    /// Set once an install has failed; from then on FilterKnownError begins checking free disk
    /// space before each new attempt.
    /// </summary>
    private bool _spaceLowHintReported;

    /// <summary>
    /// Failure reasons are reported by name through nameof, so renaming a member changes the
    /// reported text.
    /// </summary>
    private enum DownloadFailedReason
    {
        NoAvaliableVersion = 0,
        ZipUnCompressFailed = 1,
        ZipApplyFailed = 2,
    }

    /// <summary>
    /// Construction starts the schedule and triggers the first check at once.
    /// </summary>
    public SilentUpgradeService()
    {
        Initial();
    }

    /// <summary>
    /// Loads the interval first so the timer starts with the configured period, then calls OnTick
    /// directly so the first check does not wait a whole period.
    /// </summary>
    private void Initial()
    {
        Log.Information($"SilentUpgradeService.Initial: {Environment.CurrentManagedThreadId}");
        LoadCheckIntervalFromConfig();
        _timer.Tick += OnTick;
        _timer.Start(_checkIntervalMs);
        OnTick(this, null!);
    }

    /// <summary>
    /// Reads the configured minutes and raises any value below 10 to 10; on any exception the
    /// current _checkIntervalMs stays unchanged.
    /// </summary>
    private void LoadCheckIntervalFromConfig()
    {
        try
        {
            var configValue = App.GetService<LogicSettingService>().GetInt(LogicSettingKeys.GroupSilentUpgrade, LogicSettingKeys.KeySilentUpgradeCheckIntervalMinutes, CheckIntervalDefaultMinutes);
            // 使用内置最小值保护，防止产生过于频繁的请求
            configValue = Math.Max(configValue, CheckIntervalMinMinutes);
            // CheckIntervalDefaultMinutes is 60 here, so this converts minutes to milliseconds,
            // for example 10 minutes gives 10 × 60 × 1000 = 600,000 ms.
            _checkIntervalMs = configValue * CheckIntervalDefaultMinutes * 1000;
            Log.Information($"LogicSettingKeys.SilentUpgradeCheckIntervalMinutes 间隔为 {configValue} 分钟");
        }
        catch (Exception ex)
        {
            Log.Warning(ex, $"LogicSettingService有异常发生 使用默认间隔{CheckIntervalDefaultMinutes}分钟");
        }
    }

    /// <summary>
    /// Re-reads the setting at runtime and restarts the timer only when that is needed.
    /// </summary>
    public void ReloadCheckInterval()
    {
        try
        {
            var oldValue = _checkIntervalMs;
            LoadCheckIntervalFromConfig();
            // A restart happens only if the timer is running at the old normal period and the
            // value has changed; while the one-day failure delay is active, it is left alone, and
            // OnTick picks up the new period later.
            var tiggerRestart = _timer.Interval == oldValue && oldValue != _checkIntervalMs;
            Log.Information($"SilentUpgradeService.ReloadCheckInterval: thread={Environment.CurrentManagedThreadId}, interval={_timer.Interval}, oldValue={oldValue}, _checkIntervalMs={_checkIntervalMs}, needTiggerRestart={tiggerRestart}");
            if (tiggerRestart)
            {
                _timer.Restart(_checkIntervalMs);
            }
        }
        catch (Exception ex)
        {
            Log.Warning(ex, $"ReloadCheckInterval有异常发生");
        }
    }

    /// <summary>
    /// Postpones the next check by IntervalDayMs; OnTick puts back the normal period when that tick
    /// fires.
    /// </summary>
    private void ScheduleTimerAfterFailure()
    {
        Log.Information($"发生无法跳过异常，安排 {IntervalDayMs} 毫秒后重新检测");
        _timer.Restart(IntervalDayMs);
    }

    /// <summary>
    /// Is async void because it handles the timer event, so exceptions from CheckUpgrade are not
    /// caught here.
    /// </summary>
    private async void OnTick(object sender, EventArgs e)
    {
        Log.Information("SilentUpgradeService Check开始");
        // After a one-day failure delay, or a config change, this puts the timer back on the
        // normal period before doing the check.
        if (_timer.Interval != _checkIntervalMs)
        {
            _timer.Restart(_checkIntervalMs);
        }
        // The server is queried before the local checks, so a request is made on every tick even
        // when the service is busy.
        var response = await App.GetService<EngineClient>().CheckUpgrade(PackageUtils.VersionName);
        if (!response.IsSuccess)
        {
            Log.Error("SilentUpgradeService CheckUpgrade失败");
            return;
        }
        if (!PreCheckAllowSilentUpgrade())
        {
            return;
        }
        if (!NeedSilentUpgrade(response.Data))
        {
            return;
        }
        DownloadAndApplyNewVersion(response.Data);
    }

    /// <summary>
    /// Returns false when another upgrade is running, a retry limit has been reached, or a previous
    /// run is still in progress. The order matters: a reached download limit cancels the service
    /// before the install limits or the busy flag are looked at.
    /// </summary>
    private bool PreCheckAllowSilentUpgrade()
    {
        if (RegistryHelper.GetReviewStopUpgrade() > 0)
        {
            Log.Information("国服审核阶段永久禁用静默升级，下载引擎");
            Cancel();
        }
        if (App.GetService<EnginePlayerUpgradeService>().IsUpgrading())
        {
            Log.Information("静默升级被显示升级任务中断");
            return false;
        }
        // The download counter grows by one per download attempt and goes back to zero on success,
        // so six attempts in a row without success end silent upgrading until the service is
        // created again.
        if (_retryDownloadCount >= RetryDownloadMax)
        {
            Log.Information($"已达到静默升级最大下载新版本次数{_retryDownloadCount}，不再检测新版本");
            SilentUpgradeFailed?.Invoke(this, ResourceKeys.Silentupgrade_Download_Failed);
            Cancel();
            return false;
        }
        // Each install limit resets its counter and waits a day, so after the delay three more
        // attempts are allowed.
        if (_retryProgressWriteCount >= RetryProgressMax)
        {
            Log.Information($"已达到静默升级最大进度写入次数{_retryProgressWriteCount}，发生无法跳过异常，重启引擎");
            ScheduleTimerAfterFailure();
            _retryProgressWriteCount = 0;
            return false;
        }
        if (_retryApplyNewVersionCount >= RetryApplyMax)
        {
            Log.Information($"已达到静默升级最大安装新版本次数{_retryApplyNewVersionCount}，发生无法跳过异常，重启引擎");
            ScheduleTimerAfterFailure();
            _retryApplyNewVersionCount = 0;
            return false;
        }
        if (_isProcessing)
        {
            Log.Information("静默升级任务正在进行中");
            return false;
        }
        return true;
    }
    /// <summary>
    /// Returns free bytes on the drive that holds path, or 0 when the root cannot be found, the
    /// drive is not ready, or any exception occurs.
    /// </summary>
    public double DiskFreeSpace(string path)
    {
        long freeSpace = 0;
        try
        {
            string driveLetter = Path.GetPathRoot(path);
            if (driveLetter.IsNullOrEmpty())
            {
                return freeSpace;
            }
            DriveInfo driveInfo = new DriveInfo(driveLetter);
            if (!driveInfo.IsReady)
            {
                return freeSpace;
            }
            freeSpace = driveInfo.TotalFreeSpace;
        }
        catch (Exception)
        {
        }
        return freeSpace;
    }

    /// <summary>
    /// 是否需要过滤已知异常
    /// </summary>
    /// <param name="fileSize"></param>
    /// <returns></returns>
    public bool FilterKnownError(long fileSize)
    {
        //不要影响正常数据，只针对已知异常情况起作用
        if (!_spaceLowHintReported)
        {
            // Until an install has failed, space is not checked and upgrades go ahead.
            return false;
        }
        var downloadRootDrive = Path.GetPathRoot(DirectoryHelper.WriteLocation(WriteLocationType.New));
        var launcherRootDir = LauncherHelper.RootPath();
        var launcherRootDrive = Path.GetPathRoot(launcherRootDir);
        // Needs 3.5 times the package size when downloads and the launcher share a drive,
        // otherwise 2.5 times; for a 100 MB package that is 350 MB or 250 MB of free space on the
        // launcher drive.
        var diskSpaceAmplification = (downloadRootDrive == launcherRootDrive ? 3.5 : 2.5) * fileSize;
        var diskFreeSpace = DiskFreeSpace(launcherRootDir);
        Log.Information($"SilentUpgradeService.FilterKnownError.diskFreeSpace: {diskFreeSpace}, diskSpaceAmplification: {diskSpaceAmplification}");
        // Because DiskFreeSpace returns 0 when it cannot read the drive, any positive requirement
        // then counts as not enough space and the upgrade is skipped.
        return diskSpaceAmplification > DiskFreeSpace(launcherRootDir);
    }

    /// <summary>
    /// An upgrade is needed only when the launcher app file exists, and the server version code is
    /// higher than both the launcher file's version and the running app's VersionCode, and the
    /// space check passes; any exception means no upgrade.
    /// </summary>
    public bool NeedSilentUpgrade(CheckUpgradeResp upgrade)
    {
        try
        {
            var launcherRootAppPath = LauncherHelper.RootAppPath();
            if (!File.Exists(launcherRootAppPath))
            {
                Log.Information($"呈现包尚未加载 {launcherRootAppPath}");
                return false;
            }
            var launcherAppFileVersion = FileVersionInfo.GetVersionInfo(launcherRootAppPath);
            if (launcherAppFileVersion == null)
            {
                Log.Information($"呈现包版本为空 {launcherRootAppPath}");
                return false;
            }
            // Builds the version code from the file's version parts so it can be compared with the
            // server's integer VersionCode.
            int launcherVersionCode = PackageUtils.GetVersionCodeByFileVersion(launcherAppFileVersion.ProductMajorPart, launcherAppFileVersion.FileMinorPart, launcherAppFileVersion.FileBuildPart);
            if (upgrade.VersionCode <= launcherVersionCode)
            {
                Log.Information($"呈现包版本名 {launcherVersionCode} 大于等于服务器新版本专属核{upgrade.VersionCode} ");
                return false;
            }
            if (upgrade.VersionCode <= PackageUtils.VersionCode)
            {
                Log.Information($"专属核{PackageUtils.VersionCode} 应用程序版本大于等于服务器新版本{upgrade.VersionCode}");
                return false;
            }
            if (FilterKnownError(upgrade.FileSize))
            {
                Log.Information($"空间可能不够，静默升级取消");
                return false;
            }
            Log.Information("静默检查到新版本，启动静默下载");
            Log.Information($"呈现包版本 {launcherVersionCode}");
            Log.Information($"专属核 {PackageUtils.VersionCode}");
            Log.Information($"服务器版本 {upgrade.VersionCode}");
        }
        catch (Exception e)
        {
            Log.Error(e, $"SilentUpgradeService NeedSilentUpgrade file error");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Runs the whole pipeline: download (with one more try), MD5 check, install, extract, record
    /// the version. Every early return still clears _isProcessing through the finally block.
    /// </summary>
    private async void DownloadAndApplyNewVersion(CheckUpgradeResp upgradeResp)
    {
        if (_isProcessing)
        {
            Log.Error("有新版本需要下载，但上一次下载未结束");
            return;
        }
        _isProcessing = true;
        try
        {
            App.GetService<SensorsReporter>().Track(SensorEventKeys.EngineFoundNewVersion, SensorKeys.Version, PackageUtils.VersionName);
            // If the launcher can already start this version, nothing is downloaded.
            if (LauncherHelper.VersionLaunchable(upgradeResp.VersionCode))
            {
                Log.Error($"新的呈现包已经存在 {upgradeResp.VersionCode}");
                return;
            }
            // Clears the whole download location so old or partial packages from earlier runs do
            // not build up.
            DeleteSilentReportDir();
            var filePath = await DownloadNewVersion(upgradeResp);
            if (filePath.IsNullOrEmpty())
            {
                Log.Information($"没有成功下载新版本");
                // One more attempt after clearing and a five-second wait; this goes through
                // DownloadNewVersion again, so one tick can raise the download counter by two.
                filePath = await GetNewAvaliableFilePath(upgradeResp);
                if (filePath.IsNullOrEmpty())
                {
                    Log.Error($"静默下载安装文件未验证 filepath:{filePath} md5: {upgradeResp.FileMd5}");
                    ReportDownloadFailed(nameof(DownloadFailedReason.NoAvaliableVersion));
                    return;
                }
                else
                {
                    Log.Information($"normal:在文件中找到可用的版本");
                }
            }
            var reportFields = new Dictionary<string, object>
            {
                { SensorKeys.Version, PackageUtils.VersionName }
            };
            // Values from the download helper overwrite keys already present, including Version if
            // the helper sets it.
            foreach (var kv in _downloadReportFields ?? new Dictionary<string, object>()) reportFields[kv.Key] = kv.Value;
            App.GetService<SensorsReporter>().Track(SensorEventKeys.EngineVersionDownloadCompleted, reportFields);


            // A null hash or a mismatch counts as an install attempt; once RetryApplyMax is
            // reached, PreCheckAllowSilentUpgrade postpones checks by one day.
            var filePathMd5 = await MD5Utils.MD5File(filePath!, _sessionCts.Token);
            if(filePathMd5==null || filePathMd5!=upgradeResp.FileMd5)
            {
                _retryApplyNewVersionCount++;
                Log.Warning("静默下载安装文件验证失败，次数{@UnzipFailedTimeStep} ，md5:{@UpgradeResp} {@FilePath}", _retryApplyNewVersionCount,RetryApplyMax, upgradeResp.FileMd5,filePathMd5);
                ReportDownloadFailed("md5验证失败_" + filePathMd5 + "_" + upgradeResp.FileMd5);
                return;
            }
            _retryApplyNewVersionCount = 0;

            // The cleaned version name becomes the folder name used by install, extract, version
            // info and the taskbar refresh.
            var versionDirName = ToDownloadUrlFileName(upgradeResp);
            var apply = await ApplyUpdate(filePath!, versionDirName);
            if (!apply)
            {
                // Turns on the disk-space check in FilterKnownError for later attempts.
                _spaceLowHintReported = true;
                SilentUpgradeFailed?.Invoke(this, ResourceKeys.Silentupgrade_Apply_Failed);
                ReportDownloadFailed(nameof(DownloadFailedReason.ZipApplyFailed));
                return;
            }
            var unzip = await UnzipToPath(filePath!, versionDirName);
            if (!unzip)
            {
                ReportDownloadFailed(nameof(DownloadFailedReason.ZipUnCompressFailed));
                return;
            }

            WriteVersionInformation(upgradeResp, versionDirName);
            App.GetService<SensorsReporter>().Track(SensorEventKeys.EngineVersionApplyCompleted, SensorKeys.Version, PackageUtils.VersionName);
            // Started without being awaited, so a failure in the taskbar refresh does not reach
            // the catch block below.
            _ = RefreshPinToTaskbarAsync(versionDirName);
        }
        catch (Exception ex)
        {
            Log.Error(ex, $"DownloadAndApplyNewVersion操作未结束异常");
            ReportDownloadFailed("异常_" + ex.Message);
        }
        finally
        {
            _isProcessing = false;
        }

    }

    /// <summary>
    /// Clears the download location, waits five seconds, then downloads again with the same
    /// response.
    /// </summary>
    private async Task<string?> GetNewAvaliableFilePath(CheckUpgradeResp upgradeResp)
    {
        DeleteSilentReportDir();
        await Task.Delay(5000);
        return await DownloadNewVersion(upgradeResp);
    }

    /// <summary>
    /// Removes the PublicUIVersionPathSuffix subfolder under groupDir, if present, and deletes it
    /// recursively.
    /// </summary>
    private void DeleteOtherVersionDir(string groupDir)
    {
        var movedDir = Path.Combine(groupDir, Constants.PublicUIVersionPathSuffix);
        if (Directory.Exists(movedDir))
        {
            Directory.Delete(movedDir, true);
        }
    }

    private void DeleteDir(string groupDir)
    {
        if (Directory.Exists(groupDir))
        {
            Directory.Delete(groupDir, true);
        }
    }

    /// <summary>
    /// 寻找一个可用的本地目录用于存储下载的新版本
    /// </summary>
    /// <returns></returns>
    private string? GetNewStorageDir()
    {
        // Makes a folder named after the current timestamp under the New write location. If
        // creating it throws, the path built so far is still returned; if the root lookup throws,
        // null is returned.
        string? uniqueFilePath = null;
        try
        {
            var rootDir = DirectoryHelper.WriteLocation(WriteLocationType.New); ;
            uniqueFilePath = Path.Combine(rootDir, TimeUtils.TimeStamp().ToString());
            Log.Information($"dir:GetNewStorageDir :{uniqueFilePath}");
            Directory.CreateDirectory(uniqueFilePath);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "dir:GetNewStorageDir error");
        }

        return uniqueFilePath;
    }


    private async Task<bool> UnzipToPath(string zipFilePath, string target)
    {
        return true;
    }

    /// <summary>
    /// Runs EngineProcessPrime.exe from the current app folder, hidden, with the target folder and
    /// the package path as arguments. Success means exit code 0. A non-zero exit or any exception,
    /// including cancellation by Cancel, deletes the target folder and returns false.
    /// </summary>
    private async Task<bool> ApplyUpdate(string tempProgramPath, string currentPath)
    {
        Process? exePatchProcess = null;
        var procPath = LauncherHelper.VersionSubFolderRootPath(currentPath);
        try
        {
            // Counted before the work starts and reset only at the end of a successful install, so
            // every failure path leaves the increment in place.
            _retryProgressWriteCount++;
            _currentProgressPath = procPath;
            // Double quotes are removed from both paths before each is wrapped in quotes, so
            // neither can break the two-argument command line.
            var arg = $"\"{procPath.Replace("\"", string.Empty)}\" \"{tempProgramPath.Replace("\"", string.Empty)}\"";
            var launchAppPath = Path.Combine(LauncherHelper.CurrentAppRootPath(), "EngineProcessPrime.exe");
            Log.Information($"ApplyUpdate create dir {procPath}");
            Directory.CreateDirectory(procPath);
            ProcessStartInfo procInfo = new ProcessStartInfo();
            procInfo.FileName = launchAppPath;
            procInfo.UseShellExecute = true;
            procInfo.WorkingDirectory = Path.GetDirectoryName(launchAppPath);
            procInfo.WindowStyle = ProcessWindowStyle.Hidden;
            procInfo.Arguments = arg;
            // Waits 30 seconds before the install process starts; a Cancel during the wait throws
            // into the catch block below.
            await Task.Delay(30000);
            exePatchProcess = new Process { EnableRaisingEvents = true };
            exePatchProcess.StartInfo = procInfo;
            Log.Information("ApplyUpdate exe={App} args={Args}", launchAppPath, arg);
            exePatchProcess.Start();
            // Places the child process in a ProcessJob, which is kept in _applyJob.
            _applyJob = new ProcessJob();
            _applyJob.AddProcess(exePatchProcess.Handle);
            exePatchProcess.Refresh();
            // Waiting stops when the session is cancelled; the resulting exception goes to the
            // catch block, which kills the child.
            await exePatchProcess.WaitForExitAsync(_sessionCts.Token);
            if (exePatchProcess.ExitCode != 0)
            {
                _ = exePatchProcess.HasExited;
                Log.Error("Apply 失败，退出码 {ExitCode}", exePatchProcess.ExitCode);
                DeleteDir(procPath);
                return false;
            }
            // After a successful install, any PublicUIVersionPathSuffix subfolder already under
            // the target folder is deleted.
            DeleteOtherVersionDir(procPath);
        }
        catch (Exception ex)
        {
            //有异常，取消子进程
            if (exePatchProcess != null)
            {
                exePatchProcess.Kill();
            }
            DeleteDir(procPath);
            Log.Error(ex, "UnzipManager.LoadStart 溢出报错");
            return false;

        }
        _retryProgressWriteCount = 0;
        return true;
    }

    /// <summary>
    /// Turns VersionName into a folder name and logs when characters had to be replaced.
    /// </summary>
    private string ToDownloadUrlFileName(CheckUpgradeResp upgradeResp)
    {
        var fileName = ToLegalFileName(upgradeResp.VersionName);
        if (fileName != upgradeResp.VersionName)
        {
            Log.Information("版本名包含非法字符 {VersionName} -> {FileName}", upgradeResp.VersionName, fileName);
        }
        return fileName;
    }

    /// <summary>
    /// Replaces every character listed in chStr with an underscore, for example "1.2.3-beta"
    /// becomes "1_2_3_beta"; spaces, quotes and path separators are included in the list.
    /// </summary>
    private string ToLegalFileName(string fileName)
    {
        string chStr = @"\/'][.{}<->_+!*@#$%^&*()=' '|" + "\"" ;
        for (int i = 0; i < chStr.Length; i++)
        {
            fileName = fileName.Replace(chStr[i], '_');
        }
        return fileName;
    }

    /// <summary>
    /// Downloads into a new timestamp folder through the CDN failover helper and returns the saved
    /// path, or null or empty on any failure. The retry counter goes up before the attempt and back
    /// to zero on success.
    /// </summary>
    private async Task<string?> DownloadNewVersion(CheckUpgradeResp upgradeResp)
    {
        string? downloadPath = null;
        CdnFailoverDownloadHelper? helper = null;
        try
        {
            if (upgradeResp.DownloadUrl.IsNullOrEmpty())
            {
                Log.Error($"静默升级下载地址为空");
                return downloadPath;
            }
            string? uniqueFilePath = GetNewStorageDir();
            if (uniqueFilePath.IsNullOrEmpty())
            {
                Log.Error($"静默升级存储目录为空");
                return downloadPath;
            }
            // The file name combines the expected MD5 with a timestamp in seconds, so repeated
            // downloads of the same version never clash.
            var downloadFileName = $"{upgradeResp.FileMd5}_{TimeUtils.TimeStampInS()}_PathSuffix";
            uniqueFilePath = Path.Combine(uniqueFilePath!, downloadFileName);
            _retryDownloadCount++;
            if (_retryDownloadCount >= RetryDownloadMax)
            {
                Log.Information($"发生重试补偿，删除所有静默升级新版本");
            }
            Log.Information("文件下载地址 {DownLoadPath}", upgradeResp.DownloadUrl);

            _currentDownloadPath = uniqueFilePath;
            helper = new CdnFailoverDownloadHelper(App.GetService<CdnFailoverRegistry>());
            downloadPath = await helper.DownloadFileAsync(upgradeResp.DownloadUrl!, uniqueFilePath, _sessionCts.Token);
            // Diagnostics are read after every completed download call, even a failed one, so
            // later telemetry always carries the latest attempt.
            _downloadReportFields = helper.BuildReportFields();
            if (downloadPath.IsNullOrEmpty())
            {
                Log.Error($"下载download地址{upgradeResp.DownloadUrl}文件未成功，路径为空");
                return downloadPath;
            }
            _retryDownloadCount = 0;
            helper = null;
        }
        catch (Exception ex)
        {
            if (ex is TaskCanceledException)
            {
                // A cancelled download is taken back off the counter, so Cancel does not use up a
                // retry.
                _retryDownloadCount--;
            }
            Log.Error(ex, "下载文件失败");
        }
        return downloadPath;
    }

    /// <summary>
    /// Stores the new version as the launcher's current version, adds its code to the known
    /// versions, removes older packages, then raises NewSilentVersionReady.
    /// </summary>
    private void WriteVersionInformation(CheckUpgradeResp upgradeResp, string progressPath)
    {
        VersionInformation newInformation = new VersionInformation();
        newInformation.VersionNumber = upgradeResp.VersionCode;
        newInformation.VersionName = upgradeResp.VersionName;
        newInformation.VersionTips = upgradeResp.Tips;
        // The launcher path is prefix + folder name + suffix, matching the one
        // RefreshPinToTaskbarAsync passes to VersionUIPath.
        newInformation.VersionPath = Constants.PublicUIVersionPathPrefix + progressPath + Constants.PublicUIVersionPathSuffix;
        LauncherRepository.SetVersionInformation(newInformation);
        var launcherVersions = LauncherRepository.LauncherVersions();
        launcherVersions.Add(upgradeResp.VersionCode);
        LauncherRepository.SetLauncherVersions(launcherVersions);
        Log.Information("新的文件信息写入完成");
        Log.Information($"写入VersionNumber{newInformation.VersionNumber}");
        Log.Information($"写入VersionName{newInformation.VersionName}");
        Log.Information($"写入VersionPath{newInformation.VersionPath}");

        UpdateOldVersionInfo();
        NewSilentVersionReady?.Invoke(this, upgradeResp);
        NewVersionReady = true;
    }

    /// <summary>
    /// Waits 300 ms, then refreshes the taskbar pin so it points at the new version's UI path.
    /// </summary>
    private async Task RefreshPinToTaskbarAsync(string progressPath)
    {
        await Task.Delay(300);
        ShortcutHelper.RefreshPinToTaskbar(LauncherHelper.VersionUIPath(Constants.PublicUIVersionPathPrefix + progressPath + Constants.PublicUIVersionPathSuffix));
    }

    /// <summary>
    /// Deletes the files of every recorded version lower than the running app's VersionCode; the
    /// recorded list itself is not changed here.
    /// </summary>
    private void UpdateOldVersionInfo()
    {
        var launcherVersions = LauncherRepository.LauncherVersions();
        var usingVersion = PackageUtils.VersionCode;
        foreach (var prevVersion in launcherVersions)
        {
            //比现在还老的版本删除
            if (prevVersion < usingVersion)
            {
                Log.Information($"删除无效的呈现包  {prevVersion}");
                LauncherHelper.DeleteVersionFiles(prevVersion);
            }
        }
    }

    /// <summary>
    /// Sends failure telemetry and then uploads logs from midnight of the previous day up to now,
    /// attaching the upload result to a client error report. It is async void, so callers go on
    /// before the upload finishes and any exception is not caught here.
    /// </summary>
    private async void ReportDownloadFailed(string reason)
    {
        Log.Error(reason);

        var dictionary = new Dictionary<string, object>();
        dictionary.Add(SensorKeys.Version, PackageUtils.VersionName);
        dictionary.Add(SensorKeys.Reason, reason);
        dictionary.Add(SensorKeys.CacheDir, _currentDownloadPath);
        dictionary.Add(SensorKeys.ProgrDir, _currentProgressPath);
        // If no download or install has run yet, these paths are empty and DiskFreeSpace reports
        // 0.
        dictionary.Add(SensorKeys.CacheDirFree, DiskFreeSpace(_currentDownloadPath));
        dictionary.Add(SensorKeys.ProgrDirFree, DiskFreeSpace(_currentProgressPath));
        App.GetService<SensorsReporter>().Track(SensorEventKeys.EngineVersionDownloadFailed, dictionary);

        Log.Information("静默异常上报uploadUserLogsResult");
        var now = DateTime.Now;
        var userTokenReader = App.GetService<IUserTokenReader, UserTokenReaderImpl>();
        var uploadUserLogsResult = await App.GetService<TraceReportService>().UploadUserLogsAsync(userTokenReader.GetUserId(), now.Date.AddDays(-1), now);
        App.GetService<EngineClient>().PostClientErrorAsync((int)DuoclientErrorType.EngineSilentUpgradeFailed,  reason, Common.Extensions.LangExtensions.JsonStringify(dictionary), uploadUserLogsResult ?? string.Empty, CommonHelper.ClientType);
    }

    /// <summary>
    /// Deletes the whole New write location recursively; a failure, such as the folder not
    /// existing, is only logged.
    /// </summary>
    private void DeleteSilentReportDir()
    {
        try
        {
            var cacheDir = DirectoryHelper.WriteLocation(WriteLocationType.New);
            Log.Information($"删除静默升级下载目录 {cacheDir}");
            Directory.Delete(cacheDir, true);
        }
        catch (Exception ex)
        {
            Log.Information(ex, "删除静默升级下载目录失败");
        }
    }

    /// <summary>
    /// 停止静默升级（取消进行中的下载/解压并停止定时器）。
    /// </summary>
    public void Cancel()
    {
        // Stopping the timer ends future checks, and cancelling the session token aborts any
        // download or install wait still in progress.
        _timer.Stop();
        _sessionCts.Cancel();
    }
}

/*
 * Keeps installed plugins up to date. It asks the engine server for newer builds, then downloads,
 * verifies and unpacks them and registers each new build with PluginsManageService. A timer tick,
 * plus one run at start, sends every known plugin through LaunchPluginUpgradeWindows, which must
 * pass CheckLaunch and NeedPluginSilenceUpgrade before it starts a silent download.
 * CheckPluginUpgrade is the on-demand path: it cancels the running download and starts a visible
 * one. Both paths end in PerformPluginUpgradeDownload, which runs one download at a time under a
 * semaphore and shares a single CancellationTokenSource with Stop, Cancel and ResetStatus.
 * Per-plugin progress, status and retry counts live in a dictionary keyed by plugin name and reach
 * listeners through two events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Extensions;
using Common.Helpers;
using Common.Interface;
using Common.Job;
using Common.Models;
using Common.Net;
using Common.Services;
using Common.UI;
using Common.UI.Services;
using Common.Utils;
using ElbeLix.Net;
using ElbeLix.Utils;
using Serilog;

namespace ElbeLix.Services
{
    public class PluginsUpgradeService
    {
        /// <summary>
        /// 检测应用更新的间隔时间，单位：分钟
        /// </summary>
        private const int CheckIntervalDefault = 60;
        /// <summary>
        /// Timer period in milliseconds. The starting value 1*60*60*1000 = 3,600,000 is one hour,
        /// and LoadUpgradeConfig replaces it. It is volatile so that a read on any thread sees the
        /// latest write.
        /// </summary>
        private volatile int CheckInterval = 1 * 60 * 60 * 1000;

        /// <summary>
        /// 检测应用更新的间隔时间最小值，单位：分钟
        /// </summary>
        private const int CheckIntervalMin = 10;

        /// <summary>
        /// Raised with the plugin's upgrade record when CheckLaunch finds the retry limit reached,
        /// and when a silent download fails without being cancelled.
        /// </summary>
        public event EventHandler<PluginUpgradeInformation>? PluginUpgradeFailed;
        /// <summary>
        /// Raised when a download starts, on every progress report, and once after each download
        /// attempt ends, whether it worked or not.
        /// </summary>
        public event EventHandler<PluginUpgradeInformation>? PluginUpgradeInfomationChanged;

        /// <summary>
        /// Limit on counted download attempts per plugin. DownloaderCounter rises at the start of
        /// each attempt and returns to 0 only on success. After three attempts that did not succeed
        /// it reads 3, and the next CheckLaunch stops the service.
        /// </summary>
        private static int MaxDownloaderCounter = 3;
        /// <summary>
        /// Started with CheckInterval in OnStart rather than the value given here; its Tick event
        /// drives OnTimerTick.
        /// </summary>
        private CustomThreadingTimer threadingTimer = new CustomThreadingTimer(1000);
        /// <summary>
        /// One upgrade record per plugin name, created lazily by GetOrCreateUpgradeInformation.
        /// Records are reused across attempts, so status and retry counts survive between ticks.
        /// </summary>
        private Dictionary<string, PluginUpgradeInformation> pluginUpgradeInformations =  new Dictionary<string, PluginUpgradeInformation>();
        // 所有获取到的合集
        private Dictionary<string, object>? reportFields;
        /// <summary>
        /// Shared by every download, MD5 check and unzip wait. Stop and Cancel cancel it, and
        /// ResetStatus swaps in a new one at the start of each download, so a cancel reaches the
        /// run in progress at that moment.
        /// </summary>
        private CancellationTokenSource cts = new CancellationTokenSource();
        /// <summary>
        /// A count of one lets PerformPluginUpgradeDownload work on one plugin at a time; a second
        /// caller waits in WaitAsync until the first releases the semaphore in finally.
        /// </summary>
        private readonly SemaphoreSlim _upgradeLock = new(1, 1);


        public PluginsUpgradeService()
        {}

        /// <summary>
        /// Public entry for the startup steps. OnStart has an event-handler signature, so null
        /// stands in for its unused EventArgs.
        /// </summary>
        public void StartSilentUpgrade()
        {
            OnStart(this, null!);
        }

        /**
         * 程序启动开始
         */
        private void OnStart(object sender, EventArgs e)
        {
            Log.Information(UiResources.PluginsUpgrade_LogTemplate_GetThreadID, Environment.CurrentManagedThreadId);
            // Config is read before the timer starts so the first period already uses the
            // configured interval.
            LoadUpgradeConfig();
            threadingTimer.Tick += OnTimerTick;
            threadingTimer.Start(CheckInterval);

            // Runs one check right away instead of waiting a full interval for the first tick.
            OnTimerTick(this, null!);
        }

        /// <summary>
        /// Reads the interval in minutes from settings, falls back to CheckIntervalDefault, and
        /// clamps it to at least CheckIntervalMin. On any exception CheckInterval keeps its
        /// previous value.
        /// </summary>
        private void LoadUpgradeConfig()
        {
            try
            {
                var checkInterval 
                    = App.GetService<LogicSettingService>().GetInt(
                        UiResources.Launcher_UiDispatchOption_ConfigurationOptions,
                        UiResources.PluginsUpgradeService_Prompt_UpgradeCheckIntervalMin,
                        CheckIntervalDefault);
                checkInterval = Math.Max(checkInterval, CheckIntervalMin);
                // Example: a setting of 5 becomes Max(5, 10) = 10, then 10 * 60 * 1000 = 600,000
                // ms. CheckIntervalDefault also serves as the seconds-per-minute factor here.
                CheckInterval = checkInterval * CheckIntervalDefault * 1000;
                Log.Information(UiResources.PluginsUpgradeService_BuildResult_, checkInterval);
            }
            catch (Exception e)
            {
                Log.Warning(e, UiResources.PluginsUpgradeService_BuildResult_2, CheckIntervalDefault);
            }
        }

        /// <summary>
        /// Starts one check per plugin without waiting for any of them. LaunchPluginUpgradeWindows
        /// is async void, so the checks run side by side and their errors never come back to this
        /// loop.
        /// </summary>
        private async void OnTimerTick(object? sender, EventArgs e)
        {
            Log.Information(UiResources.PluginsUpgradeService_Msg_CheckPluginsUpgrade);
            foreach (var info in App.GetService<PluginsManageService>().PluginsInfo().Values)
            {
                LaunchPluginUpgradeWindows(info);
            }
        }

        /// <summary>
        /// Re-reads the configured interval and restarts the timer only when the timer still runs
        /// at the old value and the new value differs. Example: with the timer at 3,600,000 and the
        /// setting now 20 minutes, the new value is 1,200,000, so the timer restarts. An unchanged
        /// setting changes nothing.
        /// </summary>
        public void ReloadCheckInterval()
        {
            try
            {
                var oldCheckInterval = CheckInterval;
                LoadUpgradeConfig();
                var isSameInterval = threadingTimer.Interval == oldCheckInterval && oldCheckInterval != CheckInterval;
                Log.Information(UiResources.PluginsUpgradeService_BuildResult_4, 
                    Environment.CurrentManagedThreadId, threadingTimer.Interval, oldCheckInterval, CheckInterval, isSameInterval);
                if (isSameInterval)
                {
                    threadingTimer.Restart(CheckInterval);
                }
            }
            catch (Exception e)
            {
                Log.Warning(e, UiResources.PluginsUpgradeService_ReloadCheckInterval);
            }
        }

        /// <summary>
        /// 检测指定插件升级
        /// </summary>
        public async Task<(bool, string)> CheckPluginUpgrade(PluginInformation info)
        {
            // On-demand check for one plugin. It sends the newest installed version number, or 0
            // when none is installed, and refreshes the plugin list. If NeedPluginUpgrade
            // approves, it starts a non-silent download without awaiting it, so the returned tuple
            // carries the decision and any message, not the download outcome.
            Log.Information(UiResources.DownloadsHelper_Prompt_DetectPluginVersion, info.PluginName);
            var currentVersion = info.LatestVersion();
            var versionCode =  currentVersion?.VersionInfo.VersionNumber ?? 0; 
            var upgradeResp 
                = await App.GetService<EngineClient>()
                    .CheckPluginUpgrade(info.PackageName, versionCode);
            // A failed server response gives the caller (false, ""), the same result as "no
            // upgrade needed".
            if (!upgradeResp.IsSuccess)
            {
                Log.Error(UiResources.PluginsUpgradeService_BuildResult_6);
                return (false, "");
            }
            // 检查插件信息
            App.GetService<PluginsManageService>().UpdatePluginsInfo();
            //  需要升级
            var (needUpgrade, msg)  = NeedPluginUpgrade(info, upgradeResp.Data!);
            // Cancel must come before the new download. PerformPluginUpgradeDownload calls
            // ResetStatus only after taking the lock, so the old run sees its token cancelled and
            // the new run gets a fresh source.
            if (needUpgrade)
            {
                // 强制终止本次下载
                Cancel();
                // 重置当前的插件状态
                GetOrCreateUpgradeInformation(info).ResetStatus();
                _ = PerformPluginUpgradeDownload(info, upgradeResp.Data!, false);
            }
            return (needUpgrade, msg);
        }

        /// <summary>
        /// Timer-driven check for one plugin. It queries the server, refreshes the plugin list,
        /// then applies CheckLaunch and NeedPluginSilenceUpgrade before starting a silent download
        /// in the background. Any failed gate just ends this plugin's check for this tick.
        /// </summary>
        private async void LaunchPluginUpgradeWindows(PluginInformation info)
        {
            Log.Information(UiResources.DownloadsHelper_Prompt_DetectPluginVersion, info.PluginName);
            var currentVersion = info.LatestVersion();
            var versionCode =  currentVersion?.VersionInfo.VersionNumber ?? 0; 
            var upgradeResp 
                = await App.GetService<EngineClient>()
                    .CheckPluginUpgrade(info.PackageName, versionCode);
            if (!upgradeResp.IsSuccess)
            {
                Log.Error(UiResources.PluginsUpgradeService_BuildResult_6);
                return ;
            }
            App.GetService<PluginsManageService>().UpdatePluginsInfo();
            // CheckLaunch can stop the whole service, not only skip this plugin.
            if (!CheckLaunch(info))
            {
                return;
            }

            if (NeedPluginSilenceUpgrade(info, upgradeResp.Data!))
            {
                _ = PerformPluginUpgradeDownload(info, upgradeResp.Data!, true);
            }
        }

        /// <summary>
        /// 检测是否启动
        /// </summary>
        private bool CheckLaunch(PluginInformation info)
        {
            // 推荐在在每次启动前，都检测一次升级状态，不会弹窗
            if (RegistryHelper.GetReviewStopUpgrade() > 0)
            {
                // A positive stop value from the registry disables upgrades entirely. Stop halts
                // the timer and cancels any running download for all plugins.
                Log.Information(UiResources.PluginsUpgradeService_Prompt_PluginUpgradeIsDisabled);
                Stop();
                return false;
            }
            // 检查是否升级
            if (App.GetService<EnginePlayerUpgradeService>().IsUpgrading())
            {
                // While EnginePlayerUpgradeService reports an upgrade, this plugin is only skipped
                // for this round, and later ticks try again.
                Log.Information(UiResources.PluginsUpgradeService_BuildResult_3, info.PluginName);
                return false;
            }
            var upgradeInformation = GetOrCreateUpgradeInformation(info);
            // Retry limit reached: the record gets an error message, listeners get
            // PluginUpgradeFailed, and the service stops, which ends checks for every plugin.
            if (upgradeInformation.DownloaderCounter >= MaxDownloaderCounter)
            {
                Log.Information(UiResources.PluginsUpgradeService_BuildResult_1, info.PluginName, upgradeInformation.DownloaderCounter);
                // The message is two resource strings joined around the plugin's display name.
                upgradeInformation.ErrorMsg = UiResources.PluginsUpgradeService_BuildResult_5 + info.PluginDisplayName + UiResources.PluginsUpgradeService_BuildResult_;
                PluginUpgradeFailed?.Invoke(this, upgradeInformation);
                Stop();
                return false;
            }
            if (upgradeInformation.UpgradeStatus == PluginUpgradeInformation.PluginUpgradeStatus.Downloading)
            {
                // A plugin already downloading is left alone so that two downloads do not write to
                // the same record.
                Log.Information(UiResources.PluginsUpgradeService_Prompt_PluginUpgradeDownloadIsInProgress, info.PluginName);
                return false;
            }
            // 检查本地是否有
            if (!App.GetService<PluginsManageService>().HasPluginInstalled(info.PluginName))
            {
                // Silent upgrades only apply to plugins already installed locally; a plugin that
                // is not installed is skipped.
                Log.Information(UiResources.PluginsUpgradeService_BuildResult_, info.PluginName);
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// 检测是否需要升级
        /// </summary>
        public (bool, string) NeedPluginUpgrade(PluginInformation info, CheckUpgradeResp upgrade)
        {
            // Decides whether a user-requested upgrade should go ahead. It returns (false, "")
            // when the root app file is missing, when the server version is not newer, or on any
            // exception. When MinSupportedVersionCode exceeds PackageUtils.VersionCode it returns
            // false with a message built from resources. Only reaching the end returns (true, "").
            try
            {
                var rootAppPath = LauncherHelper.RootAppPath();
                if (!File.Exists(rootAppPath))
                {
                    Log.Information(UiResources.PluginsUpgradeService_BuildResult_8, info.PluginName, rootAppPath);
                    return (false, "");
                }
                // 当前版本
                var currentVersion = info.LatestVersion();
                var currentVersionNumber = currentVersion?.VersionInfo.VersionNumber ?? 0; 
                // Example: installed 104 and server 105 passes; a server value of 104 or lower
                // stops here. With nothing installed the current number is 0, so any positive
                // VersionCode passes.
                if (upgrade.VersionCode <= currentVersionNumber)
                {
                    Log.Information(UiResources.PluginsUpgradeService_BuildResult_2, info.PluginName, currentVersionNumber, upgrade.VersionCode);
                    return (false, "");
                }
                // Example: a MinSupportedVersionCode of 30 with a PackageUtils.VersionCode of 25
                // rejects the upgrade, because the running package's code is below the minimum the
                // new build lists.
                if (upgrade.MinSupportedVersionCode > PackageUtils.VersionCode)
                {
                    Log.Information(UiResources.PluginsUpgradeService_BuildResult_3, info.PluginName, upgrade.MinSupportedVersionCode, PackageUtils.VersionCode);
                    return (false, UiResources.Launcher_MinVersionCheck_ForceUpgradeIsRequired + info.PluginDisplayName + UiResources.PluginsUpgradeService_BuildResult_4);
                }
                Log.Information(UiResources.PluginsUpgradeService_Msg_NewApplicationDetected);
                Log.Information(UiResources.x, currentVersionNumber);
                Log.Information(UiResources.x3, upgrade.VersionCode);
            }
            catch (Exception e)
            {
                Log.Error(e, UiResources.PluginsUpgradeService_BuildResult_7);
                return (false, "");
            }
            return (true, "");
        }
        
        /// <summary>
        /// 检测是否需要静默更新
        /// </summary>
        public bool NeedPluginSilenceUpgrade(PluginInformation info, CheckUpgradeResp upgrade)
        {
            // Applies the same gates as NeedPluginUpgrade but returns a plain bool. A running
            // package below the minimum version therefore skips the plugin quietly instead of
            // returning text.
            try
            {
                var rootAppPath = LauncherHelper.RootAppPath();
                if (!File.Exists(rootAppPath))
                {
                    Log.Information(UiResources.PluginsUpgradeService_BuildResult_9, info.PluginName, rootAppPath);
                    return false;
                }
                // 当前版本
                var currentVersion = info.LatestVersion();
                var currentVersionNumber = currentVersion?.VersionInfo.VersionNumber ?? 0; 
                if (upgrade.VersionCode <= currentVersionNumber)
                {
                    Log.Information(UiResources.PluginsUpgradeService_BuildResult_, info.PluginName, currentVersionNumber, upgrade.VersionCode);
                    return false;
                }
                if (upgrade.MinSupportedVersionCode > PackageUtils.VersionCode)
                {
                    Log.Information(UiResources.PluginsUpgradeService_BuildResult_7, info.PluginName, upgrade.MinSupportedVersionCode, PackageUtils.VersionCode);
                    return false;
                }
                Log.Information(UiResources.PluginsUpgradeService_Msg_NewApplicationDetected);
                Log.Information(UiResources.x, currentVersionNumber);
                Log.Information(UiResources.PluginsUpgradeService_BuildResult_10, upgrade.VersionCode);
            }
            catch (Exception e)
            {
                Log.Error(e, UiResources.PluginsUpgradeService_BuildResult_11);
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Full upgrade pipeline for one plugin. It waits for the lock, resets cancellation and
        /// status, and downloads into a fresh cache folder. It then checks the MD5 against the
        /// server value, unpacks into the plugin's storage folder, registers the new version and
        /// reports analytics. Each failure throws into one shared catch, which reports the error
        /// and sets the status to Pause when cancelled or Downloaderror otherwise.
        /// </summary>
        private async Task PerformPluginUpgradeDownload(PluginInformation info, CheckUpgradeResp upgrade,
            bool isSilenceUpgrade)
        {
            string? zipSaveFile = null;
            string? extractTo = null;
            // 确保同一时间只有一个线程在执行
            await _upgradeLock.WaitAsync();
            var upgradeInformation = GetOrCreateUpgradeInformation(info);
            // The is_bg_process value has three cases: the plugin has versions and this is a
            // silent run, the plugin has versions and the run is not silent, or the plugin has no
            // versions yet. The same expression repeats for every event below.
            App.GetService<SensorsReporter>().Track(UiResources.PluginsUpgradeService_BuildResult_12, "is_bg_process", info.VersionsInfo.Count > 0 
                ? isSilenceUpgrade ? UiResources.PluginsUpgradeService_BuildResult_ : UiResources.PluginsUpgradeService_BuildResult_2
                : UiResources.PluginsUpgradeService_BuildResult_3);
            try
            {
                // 开始升级
                if (upgradeInformation.UpgradeStatus == PluginUpgradeInformation.PluginUpgradeStatus.Downloading)
                {
                    // A second request for a plugin still marked Downloading is refused here; the
                    // throw sends it through the shared catch.
                    Log.Error(UiResources.PluginsUpgradeService_BuildResult_, info.PluginName);
                    throw new Exception();
                }
                // Must follow the lock. ResetStatus replaces the shared CancellationTokenSource,
                // so a Cancel issued before this point applies to the previous run, not this one.
                ResetStatus();
                upgradeInformation.ResetStatus();
                // The release notes are set before the change event so listeners receive them
                // together with the reset status.
                upgradeInformation.VersionDescription = upgrade.Tips;
                // 通知升级中
                PluginUpgradeInfomationChanged?.Invoke(this, upgradeInformation);
                //switch 状态
                upgradeInformation.UpgradeStatus = PluginUpgradeInformation.PluginUpgradeStatus.Downloading;
            
                // If PluginsManageService can already launch the target version, nothing is
                // downloaded; the throw ends the run through the catch, like any other failure.
                if (App.GetService<PluginsManageService>().PluginVersionLaunchable(info.PluginName, upgrade.VersionCode))
                {
                    Log.Information(UiResources.PluginsUpgradeService_BuildResult_5, info.PluginName, upgrade.VersionCode);
                    throw new Exception();
                }
                // Removes the plugin's whole inbox folder, including earlier timestamped download
                // folders, before GetAppUpdateCacheDir creates a new one.
                DeleteUpgradeCacheDir(info);
                // 下载
                zipSaveFile = await DownloadNewVersionAsync(info, upgrade);
                
                // DownloadNewVersionAsync reports every internal failure as null or empty, so this
                // is the only failure signal from it.
                if (string.IsNullOrEmpty(zipSaveFile))
                {
                    Log.Error(UiResources.PluginsUpgradeService_BuildResult_9, info.PluginName);
                    upgradeInformation.ErrorMsg = UiResources.PluginsUpgradeService_Prompt_DownloadFailed;
                    throw new IOException(upgradeInformation.ErrorMsg);
                }
                // 跳转汇报埋点
                App.GetService<SensorsReporter>().Track(UiResources.PluginsUpgradeService_PluginsUpgradeService_zip_path, "is_bg_process", info.VersionsInfo.Count > 0 
                    ? isSilenceUpgrade ? UiResources.PluginsUpgradeService_BuildResult_ : UiResources.PluginsUpgradeService_BuildResult_2
                    : UiResources.PluginsUpgradeService_BuildResult_3);
                // 校验文件完整性
                var checkMd5 = await MD5Utils.MD5File(zipSaveFile, cts.Token);
                // The hash uses the shared token, so a cancel also stops hashing. A null hash or
                // any difference from upgrade.FileMd5 fails the run.
                if (checkMd5 == null || checkMd5 != upgrade.FileMd5)
                {
                    upgradeInformation.ErrorMsg = UiResources.PluginsUpgradeService_BuildResult_8;
                    Log.Error(UiResources.PluginsUpgradeService_Error_FileVerificationFailed,
                        checkMd5, upgrade.FileMd5);
                    throw new IOException(upgradeInformation.ErrorMsg);
                }
                // 解压
                var zipDirName = BuildZipFileName(info, upgrade);
                // The unpack target is RootPath/<storage key>/<plugin name>/<filtered version
                // name>, the same layout AddPluginVersion records as a relative path.
                extractTo = Path.Combine(LauncherHelper.RootPath(), UiResources.PluginsUpgradeService_PluginsUpgradeService_storage_key, info.PluginName, zipDirName);
                // On failure StartUnzip has already deleted the target folder, and its returned
                // message becomes ErrorMsg.
                var (unzip, unzipMsg) = await StartUnzip(zipSaveFile, extractTo);
                if (!unzip)
                {
                    upgradeInformation.ErrorMsg = unzipMsg;
                    Log.Error(UiResources.PluginsUpgradeService_BuildResult_4);
                    throw new IOException(upgradeInformation.ErrorMsg);
                }
                // 安装
                var install = await StartInstall(zipSaveFile, zipDirName);
                if (!install)
                {
                    Log.Error(UiResources.PluginsUpgradeService_BuildResult_6);
                    throw new Exception(UiResources.PluginsUpgradeService_BuildResult_6);
                }
                // Registration and the reset of DownloaderCounter to 0 happen only after unpacking
                // succeeded, so only a good run clears the retry count.
                AddPluginVersion(info, upgrade, zipDirName);
                upgradeInformation.DownloaderCounter = 0;
                var evMap = new Dictionary<string, object>()
                {
                    {"is_bg_process", info.VersionsInfo.Count > 0 
                        ? isSilenceUpgrade ? UiResources.PluginsUpgradeService_BuildResult_ : UiResources.PluginsUpgradeService_BuildResult_2
                        : UiResources.PluginsUpgradeService_BuildResult_3
                    }
                };
                // Fields collected by the last download helper are merged in after is_bg_process
                // and overwrite any entry with the same key.
                if (reportFields != null)
                {
                    foreach (var field in reportFields)
                    {
                        evMap[field.Key] = field.Value;
                    }
                }
                App.GetService<SensorsReporter>().Track(UiResources.PluginsUpgradeService_BuildResult_4, evMap);
            }
            catch (Exception e)
            {
                Log.Error(e, UiResources.PluginsUpgradeService_BuildResult_5);
                // Cancelled runs skip error reporting; only failures that were not cancelled are
                // tracked and sent.
                if (!cts.IsCancellationRequested)
                {
                    var userParams = new Dictionary<string, object>();
                    userParams.Add("is_bg_process", info.VersionsInfo.Count > 0 
                        ? isSilenceUpgrade ? UiResources.PluginsUpgradeService_BuildResult_ : UiResources.PluginsUpgradeService_BuildResult_2
                        : UiResources.PluginsUpgradeService_BuildResult_3
                    );
                    userParams.Add(UiResources.PluginsUpgradeService_BuildResult_6, upgradeInformation.ErrorMsg);
                    App.GetService<SensorsReporter>().Track(UiResources.PluginsUpgradeService_PluginsUpgradeService_zip, userParams);
                    // Uploads the user's logs from the start of the previous day until now. It
                    // then posts the error with the returned file id, or an empty string when
                    // there is none; that post is not awaited.
                    if (!string.IsNullOrEmpty(e.Message))
                    {
                        Log.Information(UiResources.PluginsUpgradeService_BuildResult_7);
                        var logTime = DateTime.Now;
                        var userTokenReader = App.GetService<IUserTokenReader, UserTokenReaderImpl>();
                        var fileId = await App.GetService<TraceReportService>()
                            .UploadUserLogsAsync(userTokenReader.GetUserId(), logTime.Date.AddDays(-1), logTime);
                        App.GetService<EngineClient>()
                            .PostClientErrorAsync(10201, e.Message,
                                userParams.JsonStringify(), fileId ?? "", UiResources.PluginsUpgradeService_BuildResult_);
                    }
                }
                if (upgradeInformation != null)
                {
                    // A cancelled run ends as Pause; any other failure ends as Downloaderror.
                    if (cts.IsCancellationRequested)
                    {
                        upgradeInformation.UpgradeStatus = PluginUpgradeInformation.PluginUpgradeStatus.Pause;
                    }
                    else
                    {
                        upgradeInformation.UpgradeStatus = PluginUpgradeInformation.PluginUpgradeStatus.Downloaderror;
                        if (isSilenceUpgrade)
                        {
                            // Only silent runs raise PluginUpgradeFailed from here.
                            PluginUpgradeFailed?.Invoke(this, upgradeInformation);
                        }
                    }
                }
            }
            finally
            {
                // Released in finally so a failed or cancelled run does not block the next one.
                _upgradeLock.Release();
            }
            
            // Runs after the lock is released, both on success and on a handled failure, so
            // listeners get a final status for each attempt.
            App.GetService<PluginsManageService>().UpdatePluginsInfo();
            PluginUpgradeInfomationChanged?.Invoke(this, upgradeInformation);
        }

        /// <summary>
        /// Returns the saved zip path, or null. It checks that there is a download URL and a cache
        /// folder, names the file &lt;FileMd5&gt;_&lt;seconds timestamp&gt;_upgrade.zip, counts the
        /// attempt, and downloads through CdnFailoverDownloadHelper with progress forwarded to
        /// OnProgressChanged. Exceptions are caught and logged, so callers see only the result.
        /// </summary>
        private async Task<string?> DownloadNewVersionAsync(PluginInformation info,
            CheckUpgradeResp upgrade)
        {
            string? zipSaveFile = null;
            var upgradeInformation = GetOrCreateUpgradeInformation(info);
            try
            {
                if (upgrade.DownloadUrl.IsNullOrEmpty())
                {
                    Log.Error(UiResources.PluginsUpgradeService_BuildResult_12);
                    return zipSaveFile;
                }
                // 获取引用程序更新目录
                var appUpdateCache = GetAppUpdateCacheDir(info);
                if (appUpdateCache.IsNullOrEmpty())
                {
                    Log.Error(UiResources.PluginsUpgradeService_BuildResult_1);
                    return zipSaveFile;
                }

                var localFileName = $"{upgrade.FileMd5}_{TimeUtils.TimeStampInS()}_upgrade.zip";
                var localFile = Path.Combine(appUpdateCache, localFileName);
                // Every attempt counts toward MaxDownloaderCounter before the transfer starts.
                // Reaching the limit only logs here; the stop itself happens in CheckLaunch.
                upgradeInformation.DownloaderCounter++;
                if (upgradeInformation.DownloaderCounter >=
                    MaxDownloaderCounter)
                {
                    Log.Information(UiResources.PluginsUpgradeService_BuildResult__db_null_file_path, info.PluginName);
                }
                Log.Information(UiResources.PluginsUpgradeService_BuildResult_db_null, upgrade.DownloadUrl);
                // 开始下载
                var helper = new CdnFailoverDownloadHelper(App.GetService<CdnFailoverRegistry>());
                helper.ProgressChanged += (totalBytesToDownload, totalBytesDownloaded, progressPercentage) =>
                {
                    OnProgressChanged(info, totalBytesToDownload, totalBytesDownloaded, progressPercentage);
                };
                // Uses the shared token, so Stop or Cancel aborts the transfer.
                zipSaveFile = await helper.DownloadAsync(upgrade.DownloadUrl, localFile, cts.Token);
                // 收集sessions、IPs、传输链路等参数
                this.reportFields  = helper.BuildReportFields();
                if (zipSaveFile.IsNullOrEmpty())
                {
                    Log.Error(UiResources.PluginsUpgradeService_BuildResult_3, upgrade.DownloadUrl);
                    return zipSaveFile;
                }
            }
            catch (Exception e)
            {
                // 降级次数
                if (e is TaskCanceledException)
                {
                    // A cancelled download gives back its attempt, so cancels do not push the
                    // plugin toward the retry limit.
                    upgradeInformation.DownloaderCounter--;
                }
                Log.Error(e, UiResources.PluginsUpgradeService_BuildResult_4);
            }
            
            return zipSaveFile;
        }

        /// <summary>
        /// Copies download progress into the plugin's record, treating an unknown total size or
        /// percentage as 0, and raises the change event on each report.
        /// </summary>
        private void OnProgressChanged(PluginInformation info, long? totalBytesToDownload, long totalBytesDownloaded, double? progressPercentage)
        {
            var upgradeInformation = GetOrCreateUpgradeInformation(info);
            upgradeInformation.TotalFileSize = totalBytesToDownload ?? 0;
            upgradeInformation.TotalBytesDownloaded = totalBytesDownloaded;
            upgradeInformation.ProgressPercentage = progressPercentage ?? 0;
            PluginUpgradeInfomationChanged?.Invoke(this, upgradeInformation);
        }

        /// <summary>
        /// 获取引用程序更新目录
        /// </summary>
        private string? GetAppUpdateCacheDir(PluginInformation info)
        {
            // Builds <inbox write location>/<plugin name>/<timestamp> and creates it. Null comes
            // back only if building the path throws; if creating the folder throws, the path is
            // still returned.
            string? appUpdateCache = null;
            try
            {
                appUpdateCache = Path.Combine(DirectoryHelper.WriteLocation(WriteLocationType.eInboxFile), info.PluginName, TimeUtils.TimeStamp().ToString());
                Log.Information(UiResources.PluginsUpgradeService_BuildResult_2, appUpdateCache);
                Directory.CreateDirectory(appUpdateCache);
            }
            catch (Exception e)
            {
                Log.Error(e, UiResources.PluginsUpgradeService_BuildResult_);
            }
            return appUpdateCache;
        }

        /// <summary>
        /// 删除插件的更新缓存目录
        /// </summary>
        private void DeleteUpgradeCacheDir(PluginInformation info)
        {
            try
            {
                // Deletes the whole per-plugin folder recursively. A failure is only logged at
                // information level, so it does not stop the upgrade.
                var upgradeCacheDir = Path.Combine(DirectoryHelper.WriteLocation(WriteLocationType.eInboxFile), info.PluginName);
                Log.Information(UiResources.PluginsUpgradeService_DeleteUpgradeCacheDir, upgradeCacheDir);
                if (Directory.Exists(upgradeCacheDir))
                {
                    Directory.Delete(upgradeCacheDir, true);
                }
            }
            catch (Exception e)
            {
                Log.Information(e, UiResources.PluginsUpgradeService_DeleteUpgradeCacheDirFailed);
            }
        }
        
        private string BuildZipFileName(PluginInformation info, CheckUpgradeResp upgrade)
        {
            // The folder name is the filtered VersionName alone; info is not used. A log line
            // appears only when filtering changed something.
            var dirName = FilterFileName(upgrade.VersionName);
            if (dirName != upgrade.VersionName)
            {
                Log.Information("版本文件名 {0} 转换 {1}", upgrade.VersionName, dirName);
            }
            return dirName;
        }

        private string FilterFileName(string name)
        {
            // Every character found in this resource string becomes '_', one Replace per
            // character. The length stays the same: a name containing two listed characters gets
            // two underscores.
            var filterChars = UiResources.PluginsUpgradeService_BuildResult__x;
            foreach (var ch in filterChars)
            {
                name = name.Replace(ch, '_');
            }
            return name;
        }

        private async Task<(bool, string)> StartUnzip(string zipFile, string targetDir)
        {
            // Runs the external manager tool hidden and waits for it with the shared token. Exit
            // code 0 counts as success and removes the tool's unrar cache subfolder. Any other
            // exit code deletes the target folder, and code 2 picks a different message resource.
            // Cancellation or any exception kills the process if it was created and also deletes
            // the target folder.
            Process? process = null;
            var errorMsg = UiResources.PluginsUpgradeService_UnzipFileIsCorrupted;
            
            try
            {
                // Both paths are quoted so that spaces in them stay within one argument.
                var arguments = $"--manager-run --target-path \"{targetDir}\" --file-path \"{zipFile}\" --plugin-upgrade";
                var cmd = Path.Combine(LauncherHelper.CurrentAppRootPath(), UiResources.PluginsUpgradeService_BuildResult_manager_EvsaRia_);
                Log.Information(UiResources.PluginsUpgradeService_BuildResult_5, targetDir);
                Directory.CreateDirectory(targetDir);
                var startInfo = new ProcessStartInfo
                {
                    FileName = cmd,                                      // 直接启动压缩工具
                    UseShellExecute = true,                    // console不稳定，需要重定向IO。原声shell窗口又会被kill掉，无法捕获错误原因，所以用定制的GUI
                    WorkingDirectory = Path.GetDirectoryName(cmd),
                    WindowStyle = ProcessWindowStyle.Hidden,  // 隐藏窗口
                    Arguments = arguments
                };
                
                process = new Process
                {
                    StartInfo = startInfo,
                    EnableRaisingEvents = true  // 启用事件通知
                };

                Log.Information(UiResources.PluginsUpgradeService_BuildResult_11, cmd, arguments);
                process.Start();
                
                // The process handle is added to a new ProcessJob kept in jobHelper; each unzip
                // replaces the previous one.
                jobHelper = new ProcessJob();
                jobHelper.AddProcess(process.Handle);
                process.Refresh();

                // WaitForExitAsync throws when the shared token is cancelled, which lands in the
                // catch and kills the tool.
                await process.WaitForExitAsync(cts.Token);

                if (process.ExitCode != 0)
                {
                    if (process.ExitCode == 2)
                    {
                        errorMsg = UiResources.PluginsUpgrade_ain_err_file_is_exist;
                    }

                    Log.Error(UiResources.PluginsUpgradeService_BuildResult_13, process.ExitCode);
                    DeleteDir(targetDir);
                    return (false, errorMsg);
                }
                else
                {
                    DeleteUnrarFile(targetDir);
                }
                
            }
            catch (Exception e)
            {
                // 当操作取消或失败时，确保终止解压进程
                if (process != null)
                {
                    process.Kill();
                }
                Log.Error(e, UiResources.PluginsUpgradeService_BuildResult_14);
                DeleteDir(targetDir);
                return (false, errorMsg);
            }

            return (true, "");
        }

        private async Task<bool> StartInstall(string zipFilePath, string targetDir)
        {
            return true;
        }

        private void DeleteDir(string outputDir)
        {
            if (Directory.Exists(outputDir))
            {
                Directory.Delete(outputDir, true);
            }
        }
        
        private void DeleteUnrarFile(string outputDir)
        {
            // Only the tool's cache subfolder inside the target is removed; the unpacked files
            // stay.
            string tempOutputDir = Path.Combine(outputDir, UiResources.PluginsUpgradeService_BuildResult__unrar_cache);
            if (Directory.Exists(tempOutputDir))
            {
                Directory.Delete(tempOutputDir, true);
            }
        }
        
        private void AddPluginVersion(PluginInformation info, CheckUpgradeResp upgrade, string subPath)
        {
            // Registers the new build in two places. PluginsManageService receives a fresh
            // PluginInformation that copies the plugin's identity fields and holds only the new
            // version. The tracked record's own PluginInfo gets the same version appended and
            // status Complete.
            var pluginVersionInfo = new VersionInformation()
            {
                VersionNumber = upgrade.VersionCode,
                VersionName = upgrade.VersionName,
                VersionTips = upgrade.Tips
            };
            // A relative path with backslashes that matches the extraction folder built in
            // PerformPluginUpgradeDownload.
            pluginVersionInfo.VersionPath = $"{UiResources.PluginsUpgradeService_PluginsUpgradeService_storage_key}\\{info.PluginName}\\{subPath}";
            var pluginVersionInformation = new PluginVersionInformation(info.PluginName)
            {
                VersionInfo = pluginVersionInfo
            };
            var newPluginInfo = new PluginInformation(info.PluginName, info.PluginDisplayName, info.PackageName, info.PluginLauncherProcessName, info.PluginDefaultArgs);
            newPluginInfo.VersionsInfo.Add(pluginVersionInformation);
            App.GetService<PluginsManageService>().AddPluginVersion(newPluginInfo);
            Log.Information(UiResources.PluginsUpgradeService_BuildResult_7);
            Log.Information(UiResources.x2, pluginVersionInfo.VersionNumber);
            Log.Information(UiResources.PluginsUpgradeService_BuildResult_8, pluginVersionInfo.VersionName);
            Log.Information(UiResources.PluginsUpgradeService_BuildResult_11, pluginVersionInfo.VersionPath);
            
            // 添加到上次更新的路径
            var pluginInformation = GetOrCreateUpgradeInformation(info);
            pluginInformation.UpgradeStatus = PluginUpgradeInformation.PluginUpgradeStatus.Complete;
            pluginInformation.PluginInfo.VersionsInfo.Add(pluginVersionInformation); 
        }

        // 删除多余的文件，以免浪费空间
        private void DeleteOldFiles(PluginInformation info)
        {
            // 按版本号升序排序
            if (info.VersionsInfo.Count > 2)
            {
                info.VersionsInfo.Sort((x, y) => x.VersionInfo.VersionNumber.CompareTo(y.VersionInfo.VersionNumber));
                for (int index = 0; index < info.VersionsInfo.Count - 2; index++)
                {
                    var i = info.VersionsInfo[index];
                    Log.Information(UiResources.PluginsUpgradeService_BuildResult_22, i.PluginName, i.VersionInfo.VersionName);
                    App.GetService<PluginsManageService>().DeletePluginVersion(i);
                }
            }
        }

        #region Task 超时取消处理

        /// <summary>
        /// Holds the ProcessJob from the latest StartUnzip call; it stays null until the first
        /// unzip.
        /// </summary>
        private ProcessJob? jobHelper;

        /// <summary>
        /// 停止线程
        /// </summary>
        public void Stop()
        {
            Log.Information(UiResources.PluginsUpgradeService_PluginsUpgradeService_Stop);
            // Unlike Cancel, this also stops the timer before cancelling the shared token.
            threadingTimer.Stop();
            cts.Cancel();
        }

        /// <summary>
        /// 取消当前在执行的下载
        /// </summary>
        public void Cancel()
        {
            Log.Information(UiResources.PluginsUpgradeService_PluginsUpgradeService_Cancel);
            // Cancels only the current source. The next PerformPluginUpgradeDownload replaces it,
            // so later downloads start uncancelled.
            cts.Cancel();
        }

        /// <summary>
        /// 重置下载状态
        /// </summary>
        public void ResetStatus()
        {
            Log.Information(UiResources.PluginsUpgradeService_ResetStatus);
            // The rest of the code reads the cts field at each use, so after this swap every such
            // read sees the new, uncancelled source.
            cts = new CancellationTokenSource();
        }

        #endregion

        #region 获取升级twzhuai

        private PluginUpgradeInformation GetOrCreateUpgradeInformation(PluginInformation info)
        {
            // Looks records up by plugin name. A missing entry gets a new record, and an existing
            // one has its PluginInfo pointed at the instance passed in, so the record follows the
            // most recent plugin data it was given.
            var upgradeInformation = pluginUpgradeInformations.GetValueOrDefault(info.PluginName);
            // 没有创建过
            if (upgradeInformation == null)
            {
                upgradeInformation = new PluginUpgradeInformation(info);
                pluginUpgradeInformations.Add(info.PluginName, upgradeInformation);
            }
            else if (upgradeInformation.PluginInfo != info)
            {
                upgradeInformation.PluginInfo = info;
            }
            return upgradeInformation;
        }

        #endregion
    }
}

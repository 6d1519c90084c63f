namespace Common;

using System;
using System.IO;
using System.Linq;
using Common.Extensions;
using Common.Helpers;
using Common.Utils;
using Serilog;

/// <summary>
/// Process, pipe, registry and path names shared by every process of the application; changing a
/// value here breaks the link to processes or files built with the old one.
/// </summary>
public static class Constants
{
    /// <summary>
    /// Starts at the built-in host, and SetWebviewVirtualHost can replace it outside production.
    /// </summary>
    public static string WebviewVirtualHost { get; private set; } = la.pa.aC();
    public const string WebviewVirtualHostDefault = "appassets.example";
    public const string WebviewVirtualHostTemp = "appassets.temp.example";
    /// <summary>
    /// Host the UI maps to a local folder in its web views; the real name is not in the repository.
    /// </summary>
    public const string LocalhostUdwHost = "udw.localhost.example";

    /// <summary>
    /// A blank or whitespace host resets to the built-in value, and any other host is trimmed
    /// first.
    /// </summary>
    public static void SetWebviewVirtualHost(string host)
    {
        // 线上环境不允许修改 WebviewVirtualHost
        if (RuntimeUtils.IsProduction())
        {
            // Production keeps the host fixed, so the call is ignored there.
            return;
        }

        WebviewVirtualHost = string.IsNullOrWhiteSpace(host) ? la.pa.aC() : host.Trim();
    }

    /// <summary>
    /// These are rebuilt on every read, so they follow a later change of WebviewVirtualHost.
    /// </summary>
    public static string EmptyPageUrl => la.pa.ac() + WebviewVirtualHost + la.pa.aD();
    public static string ProductionPageUrl => la.pa.ac() + WebviewVirtualHost + la.pa.ad();

    public static class CommonPaths
    {
        /// <summary>
        /// The per-user root; every path below hangs off it, so moving it moves config, logs,
        /// database and caches together.
        /// </summary>
        private static readonly string _appDataDir =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), la.pa.gB(), la.pa.DR());
        private static readonly string _configDir = Path.Combine(AppDataDir, la.pa.gb());
        private static readonly string _savedTempDir = Path.Combine(AppDataDir, la.pa.gC());
        private static readonly string _tempDir = Path.Combine(AppDataDir, la.pa.gc());
        /// <summary>
        /// The caches below nest inside TempDir, so clearing TempDir also clears them.
        /// </summary>
        private static readonly string _imageCacheDir = Path.Combine(AppDataDir, la.pa.gc(), la.pa.gD());
        private static readonly string _imageCaptureDir = Path.Combine(AppDataDir, la.pa.gc(), la.pa.gd());
        private static readonly string _upgradeDownloadDir = Path.Combine(AppDataDir, la.pa.gc(), la.pa.gE());
        private static readonly string _silentUpgradeDownloadDir = Path.Combine(AppDataDir, la.pa.gc(), la.pa.ge());
        private static readonly string _pluginsUpgradeDownloadDir = Path.Combine(AppDataDir, la.pa.gc(), la.pa.gF());
        private static readonly string _wallpaperCacheDir = Path.Combine(AppDataDir, la.pa.gc(), la.pa.gf());
        private static readonly string _tempWebView2Dir = Path.Combine(AppDataDir, la.pa.gG());
        private static readonly string _databaseDir = Path.Combine(AppDataDir, la.pa.gg());
        private static readonly string _logDir = Path.Combine(AppDataDir, la.pa.gH());
        private static readonly string _logDirUI = Path.Combine(AppDataDir, la.pa.gh());
        private static readonly string _tempCefDir = Path.Combine(AppDataDir, la.pa.gI());
        private static readonly string _tempVideoDir = Path.Combine(AppDataDir, la.pa.gi());
        private static readonly string _themeDir = Path.Combine(AppDataDir, la.pa.gJ());
        private static readonly string _tokensPath = Path.Combine(AppDataDir, la.pa.gj());
        private static readonly string _reviewDir = Path.Combine(AppDataDir, la.pa.gK());

        /// <summary>
        /// Lives under the system temp folder, not under AppDataDir.
        /// </summary>
        private static readonly string _tempDataDir = Path.Combine(Path.GetTempPath(), la.pa.gB(), la.pa.DR());
        private static readonly string _themeCacheDir = Path.Combine(TempDataDir, la.pa.gk());
        private static readonly string _cefRootCacheDir = Path.Combine(TempDataDir, la.pa.gL());

        /// <summary>
        /// These files sit in ConfigDir.
        /// </summary>
        private static readonly string _appRulesPath = Path.Combine(ConfigDir, la.pa.gl());
        private static readonly string _wallpaperLayoutPath = Path.Combine(ConfigDir, la.pa.gM());
        private static readonly string _carouselWallpapersPath = Path.Combine(ConfigDir, la.pa.gm());
        private static readonly string _screenSaverLayoutPath = Path.Combine(ConfigDir, la.pa.gN());
        private static readonly string _userSettingsPath = Path.Combine(ConfigDir, la.pa.gn());
        private static readonly string _enviromentsPath = Path.Combine(ConfigDir, la.pa.gO());
        private static readonly string _systemConfigPath = Path.Combine(ConfigDir, la.pa.go());
        private static readonly string _musicAppExclusionRulesPath = Path.Combine(ConfigDir, la.pa.gP());
        private static readonly string _weatherSettingsPath = Path.Combine(ConfigDir, la.pa.gp());
        public static string AppDataDir { get => _appDataDir; }
        public static string ConfigDir { get => _configDir; }
        public static string SavedTempDir { get => _savedTempDir; }
        public static string TempDir { get => _tempDir; }
        public static string ImageCacheDir { get => _imageCacheDir; }
        public static string ImageCaptureDir { get => _imageCaptureDir; }
        public static string UpgradeDownloadDir { get => _upgradeDownloadDir; }
        public static string SilentUpgradeDownloadDir { get => _silentUpgradeDownloadDir; }
        public static string PluginsUpgradeDownloadDir { get => _pluginsUpgradeDownloadDir; }
        public static string WallpaperCacheDir { get => _wallpaperCacheDir; }
        public static string TempWebView2Dir { get => _tempWebView2Dir; }
        public static string DatabaseDir { get => _databaseDir; }
        public static string LogDir { get => _logDir; }
        public static string LogDirUI { get => _logDirUI; }
        public static string TempCefDir { get => _tempCefDir; }
        public static string TempVideoDir { get => _tempVideoDir; }
        public static string ThemeDir { get => _themeDir; }
        public static string TokensPath { get => _tokensPath; }
        public static string ReviewDir { get => _reviewDir; }
        public static string TempDataDir { get => _tempDataDir; }
        public static string ThemeCacheDir { get => _themeCacheDir; }
        public static string CefRootCacheDir { get => _cefRootCacheDir; }
        public static string AppRulesPath { get => _appRulesPath; }
        public static string WallpaperLayoutPath { get => _wallpaperLayoutPath; }
        public static string CarouselWallpapersPath { get => _carouselWallpapersPath; }
        public static string ScreenSaverLayoutPath { get => _screenSaverLayoutPath; }
        public static string UserSettingsPath { get => _userSettingsPath; }
        public static string EnviromentsPath { get => _enviromentsPath; }
        public static string SystemConfigPath { get => _systemConfigPath; }
        public static string MusicAppExclusionRulesPath { get => _musicAppExclusionRulesPath; }
        public static string WeatherSettingsPath { get => _weatherSettingsPath; }
    }

    /// <summary>
    /// Relative fragments with no root, meant to be combined with a base folder.
    /// </summary>
    public static class CommonPartialPaths
    {
        private static readonly string _wallpaperInstallDir = la.pa.gQ();
        private static readonly string _wallpaperInstallTempDir = Path.Combine(la.pa.gq(), la.pa.gR());
        private static readonly string _wallpaperSettingsDir = Path.Combine(la.pa.gq(), la.pa.gr());
        public static string WallpaperInstallDir { get => _wallpaperInstallDir; }
        public static string WallpaperInstallTempDir { get => _wallpaperInstallTempDir; }
        public static string WallpaperSettingsDir { get => _wallpaperSettingsDir; }
    }

    public static class ApplicationType
    {
        /// <summary>
        /// Fixed at false in this build.
        /// </summary>
        public static bool IsMSIX { get; } = false;
        public static bool IsTestBuild { get; } = false;
    }

    // 所有进程
    public const string RpcUIServerName = "evsaria.rpc.server.ui";

    // 引擎播放器
    public const string RpcDDEnginePlayerName = "evsaria.rpc.server.newengine.player";

    // 引擎编辑器
    public const string RpcDDEngineEditorName = "evsaria.rpc.server.newengine.editor";

    // 壁纸服务公共
    public const string RpcDDWallpaperCommonName = "evsaria.rpc.server.common";

    // 壁纸服务进程
    public const string RpcDDWallpaperServerName = "evsaria.rpc.server.wallpaper";

    public const string WallpaperWndMessageService = "ElbeLixWndMessageService";
    public const string NotificationWndMessageService = "JalvoRoWndMessageService";

    public const string ConfigFileName = "ddbz.cfg";
    public const string ServerProcessName = "ElbeLix";
    public const string AppProcess = "ElbeLix.exe";
    public const string UiProcessName = "PrideNo";
    public const string UiProcess = "PrideNo.exe";
    public const string LauncherProcessName = "FenvoVo";
    public const string LauncherProcess = "FenvoVo.exe";
    public const string UpgradeProcessName = "VelraNo";
    public const string UpgradeProcess = "VelraNo.exe";
    public const string VulkanTesterProcess = "VulkanTester.exe";

    public const string ShareRecorderProcess = "ShareRecorderCli.exe"; //录屏CLI进程名称
    public const string ClipBuilderProcess = "EvsaRiaShare.exe"; //渲染CLI进程名称

    public const string UiLogFileName = "evsaria_.log";

    public const string WallpaperLogFileName = "wallpaper_.log";

    public const string LauncherLogFileName = "launcher_.log";
    public const string UpgradeLogFileName = "upgrade_.log";
    public const string ScreenSaverLogFileName = "sceensaver_.log";
    public const string ScreenSaverProcessName = "ElbeLixScreensaver";
    public const string ScreenSaverFileName = "ElbeLixScreensaver.scr";
    public const string NotificationProcess = "JalvoRo.exe";
    public const string NotificationProcessName = "JalvoRo";
    public const string MusicPlayerProcess = "EvsaRiaMusicPlayer.exe";
    public const string MusicPlayerMutex = "EvsaRiaMusicPlayerMutex";

    public const string InnoExtractProcess = "innoextract.exe";

    public const string SceneWallpaperRenderProcess = "ElbeLixEnginePlayer.exe";
    public const string SceneWallpaperRenderProcessName = "ElbeLixEnginePlayer";

    public const string MediaPlayerProcess = "EvsaRiaMediaPlayer.exe";

    public const string VersionSubfolderRootName = "versions";
    public const string PluginsSubfolderRootName = "plugins";

    public const string AppProcessSingletonKey = "ElbeLixSingleton";
    public const string UIProcessSingletonKey = "PrideNoSingleton";

    public const string AppProcessMutex = "ElbeLixMutex";
    public const string UIProcessMutex = "PrideNoMutex";
    /// <summary>
    /// Settings key, file names, response key and report event/argument names the UI uses; their real
    /// values are not in the repository, so each stands under its own name.
    /// </summary>
    public const string HtmlWallpaperApplyCacheKey = "HtmlWallpaperApplyCacheKey";
    public const string WallpaperAttach = "WallpaperAttach";
    public const string WallpaperPackageConfig = "WallpaperPackageConfig";
    public const string RespIsBan = "RespIsBan";
    public const string ARG_ApplyApi = "ARG_ApplyApi";
    public const string ARG_ApplyManual = "ARG_ApplyManual";
    public const string ARG_ClientErrorContentAppendPrefix = "ARG_ClientErrorContentAppendPrefix";
    public const string ARG_ClientErrorContentDetail = "ARG_ClientErrorContentDetail";
    public const string ARG_Detail = "ARG_Detail";
    public const string ARG_FromDetail = "ARG_FromDetail";
    public const string ARG_NetworkPingResult = "ARG_NetworkPingResult";
    public const string ARG_Unknown = "ARG_Unknown";
    public const string EvtWallpaperApply = "EvtWallpaperApply";
    public const string EvtWallpaperApplyClick = "EvtWallpaperApplyClick";
    public const string EvtWallpaperApplyError = "EvtWallpaperApplyError";
    public const string EvtWallpaperApplyExpired = "EvtWallpaperApplyExpired";
    public const string EvtWallpaperApplyFailed = "EvtWallpaperApplyFailed";
    public const string EvtWallpaperApplyStart = "EvtWallpaperApplyStart";
    public const string EvtWallpaperApplySuccess = "EvtWallpaperApplySuccess";
    public const string EvtWallpaperClose = "EvtWallpaperClose";

    public const string TencentDesktopCheckMutex = "Global\\{BDC67C7C-11DD-461C-806A-463A6ED5CEED}";

    public const string InnoInstallPathRegistryKeyName = "InstallLocation";
    public const string InstallRegistrySubPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{BDC67C7C-11DD-461C-806A-463A6ED5CEED}_is1";

    public const string DeviceIdKeyName = "DeviceId";
    public const string DeviceIdSubPath = "SOFTWARE\\Zenvalor\\ElbeLix";
    public const string UserBehaviorPath = "SOFTWARE\\Zenvalor\\ElbeLix\\Behavior";
    public const string LogicConfigPath = "SOFTWARE\\Zenvalor\\ElbeLix\\Config";
    public const string WallpaperCarouselPath = "SOFTWARE\\Zenvalor\\ElbeLix\\Carousel";
    public const string OfficialUrl = "https://wallpaper.example";

    /// <summary>
    /// 壁纸打包工具函数与渲染库定义错误码
    /// </summary>
    public const uint ExitCodeNormal = 0;                                                                   // 正常；无报错
    /// <summary>
    /// Counted as a normal exit.
    /// </summary>
    public const uint DBG_TERMINATE_PROCESS = 0x40010004;                                                   // 正常；无报错
    public const uint STATUS_CONTROL_C_EXIT = 0xC000013A;                                                   // 正常；Ctrl+C 中断
    public const uint STATUS_SYSTEM_PROCESS_TERMINATED = 0xC000021A;                                        // 异常；System process terminated
    public const uint STATUS_ENTRYPOINT_NOT_FOUND = 0xC000026B;                                             // 异常；Entrypoint not found
    public const uint ExitCodeEngineError = 1;
    public const uint ExitCodeEngineVulkanUnavailable = 90002;
    

    public static class Plugins
    {
        public const string EvsaRiaEditorName = "EvsaRiaEditor";
        public const string EvsaRiaEditorPackageName = "com.zenvalor.pc.duoduoeditor";
        public const string EvsaRiaEditorDisplayName = "网易千千壁纸编辑器";
        public const string OldEvsaRiaEditorDisplayName = "网易多多壁纸编辑器";
        public const string EvsaRiaEditorLauncherProcessName = "EvsaRiaEditor.exe";
        public const string EvsaRiaEditorDefaultArgs = "startfrom=elbelix";
        public const string EvsaRiaEditorSingletonKey = "EvsaRiaEditorSingleton";
    }

    /// <summary>
    /// The fallback order is an SSD other than the system drive, then any writable fixed drive,
    /// then the per-user data folder, so a folder is always returned.
    /// </summary>
    public static string CandidateSavedLocation()
    {
        var assignedDrive = AssignToSSD();
        if (assignedDrive.IsNullOrEmpty())
        {
            assignedDrive = FindDownloadFolder();
        }
        if (assignedDrive.IsNullOrEmpty())
        {
            assignedDrive = CommonPaths.AppDataDir;
        }
        return Path.Combine(assignedDrive, la.pa.aE());
    }

    /// <summary>
    /// Picks the non-system fixed SSD with the most free space, at least 5 GB, that accepts a test
    /// file.
    /// </summary>
    private static string AssignToSSD()
    {
        Log.Information(la.pa.ae());
        var assignedDrive = la.pa.aF();
        var max = 0.0;
        var systemDrive = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.Windows));

        // Drives come largest-free-space first, so the first one that qualifies normally keeps the
        // choice.
        var drives = DriveInfo.GetDrives()
                              .Where(d => d.DriveType == DriveType.Fixed && d.IsReady)
                              .Where(d => d.Name != systemDrive)
                              .OrderByDescending(d => d.TotalFreeSpace);
        foreach (var drive in drives)
        {
            // Only plain drive roots such as "C:\" pass; mounted folders and network paths are
            // skipped.
            if (drive.Name.Length != 3 || !drive.Name.EndsWith(@":\"))
            {
                Log.Warning(la.pa.aG(), drive.Name);
                continue;
            }
            // The query above already drops the system drive, so this check only repeats it.
            if (drive.Name == systemDrive)
            {
                Log.Warning(la.pa.ag(), drive.Name);
                continue;
            }
            if (WallpaperHelper.IsSSD(drive.Name))
            {
                // Reading the drive type is not enough; a real write proves the folder can be
                // used.
                if (CheckWriteControl(drive.Name))
                {
                    try
                    {
                        // Bytes to GB rounded to two places, e.g. 53687091200 / 1073741824 = 50.0.
                        var size = Math.Round(drive.TotalFreeSpace / (1024.0 * 1024 * 1024), 2);
                        // Under 5 GB is never used; a drive that ties the current best replaces
                        // it, because only a strictly smaller size is skipped.
                        if (size < 5 || size < max)
                        {
                            Log.Warning("[Ssd]Disk: {disk}, {size}G <= {max}G", drive.Name, size, max);
                            continue;
                        }
                        max = size;
                        assignedDrive = Path.Combine(drive.Name, @"Movie", @"ElbeLix");
                        Log.Warning("[Ssd]Disk: {disk}, {size}G", drive.Name, size);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("[Ssd]Disk: {disk}, {msg}", drive.Name, ex.ToString());
                    }
                }
                else
                {
                    Log.Error("[Ssd]Disk No Write Control: {disk}", drive.Name);
                }
            }
            else
            {
                Log.Information("[Unknonw]Disk: {disk}", drive.Name);
            }
        }
        
        Log.Information(la.pa.ak());

        return assignedDrive;
    }

    /// <summary>
    /// Like AssignToSSD, but it takes any fixed drive, including the system drive, with no size
    /// minimum.
    /// </summary>
    private static string FindDownloadFolder()
    {
        Log.Information(la.pa.aL());
        var assignedDrive = la.pa.aF();
        var max = 0.0;

        var drives = DriveInfo.GetDrives()
                              .Where(d => d.DriveType == DriveType.Fixed && d.IsReady)
                              .OrderByDescending(d => d.TotalFreeSpace);
        foreach (var drive in drives)
        {
            if (drive.Name.Length != 3 || !drive.Name.EndsWith(@":\"))
            {
                Log.Warning(la.pa.al(), drive.Name);
                continue;
            }
            // A drive passes if either a test file or a test folder can be created.
            if (CheckWriteControl(drive.Name) || CheckFolderControl(drive.Name))
            {
                try
                {
                    var size = Math.Round(drive.TotalFreeSpace / (1024.0 * 1024 * 1024), 2);
                    if (size < max)
                    {
                        Log.Warning("[!Ssd]Disk: {disk}, {size}G <= {max}G", drive.Name, size, max);
                        continue;
                    }
                    max = size;
                    assignedDrive = Path.Combine(drive.Name, @"Movie", @"ElbeLix");
                    Log.Warning("[!Ssd]Disk: {disk}, {size}G", drive.Name, size);
                }
                catch (Exception ex)
                {
                    Log.Error("[!Ssd]Disk: {disk}, {msg}", drive.Name, ex.ToString());
                }
            }
            else
            {
                Log.Error("[!Ssd]Disk No Write Control: {disk}", drive.Name);
            }
        }

        Log.Information(la.pa.aO());

        return assignedDrive;
    }

    /// <summary>
    /// Writes and deletes a file with a unique name; any exception, including one from the delete,
    /// returns false.
    /// </summary>
    public static bool CheckWriteControl(string path)
    {
        try
        {
            // A fresh GUID name keeps the probe from overwriting an existing file.
            var name = Path.Combine(path, $"{Guid.NewGuid()}{la.pa.ao()}");
            File.WriteAllText(name, la.pa.aP());
            File.Delete(name);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Same probe with an empty folder, for drives where a file write fails.
    /// </summary>
    public static bool CheckFolderControl(string path)
    {
        try
        {
            var name = Path.Combine(path, $"{Guid.NewGuid()}");
            Directory.CreateDirectory(name);
            Directory.Delete(name);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// True only when the fixed drive holding folder has strictly more free bytes than size.
    /// </summary>
    public static bool CheckDriveSpace(string folder, long size)
    {
        // Stays 0 when no fixed drive matches the root, so any non-negative size then gives false.
        var freeSize = 0L;
        var root = Path.GetPathRoot(folder);
        var drives = DriveInfo.GetDrives();
        foreach (var drive in drives.Where(d => d.DriveType == DriveType.Fixed && d.IsReady)
                                    .OrderByDescending(d => d.TotalFreeSpace))
        {
            if (drive.Name.Length != 3 || !drive.Name.EndsWith(@":\"))
            {
                Log.Warning(la.pa.ap(), drive.Name);
                continue;
            }
            // The root must match the drive name exactly, e.g. "D:\" for "D:\a\b".
            if (root != drive.Name)
            {
                Log.Warning(la.pa.aQ(), drive.Name);
                continue;
            }
            var err = false;
            try
            {
                freeSize = drive.TotalFreeSpace;
            }
            catch (Exception ex)
            {
                err = true;
                Log.Error(la.pa.aq(), drive.Name, ex.ToString());
            }
            // Stops at the first drive whose free space was read.
            if (!err)
                break;
        }
        return freeSize > size;
    }
}

/// <summary>
/// The private constructor means no instance can be made.
/// </summary>
public class Null
{
    private Null()
    {
    }
}

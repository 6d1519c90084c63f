/*
 * Finds the application's folders and executables, and checks, gates and deletes installed
 * versions. The process role comes from SetCurrentProcessType or, while that is unset, from
 * matching the running process name. That role decides whether the current-process root is the
 * working folder or one folder below it. RootPath reads the install root from a local-machine
 * registry value and, when that is empty, derives it from the working folder; most path methods
 * join that root or the current-process root with names returned by LG.Log. Version checks combine
 * LauncherRepository records with executables and file version data on disk.
 */
using System.Diagnostics;
using Common.Utils;
using Microsoft.Win32;
using Serilog;
using Common.Extensions;

namespace Common.Helpers
{
    /// <summary>
    /// One version's record as LauncherRepository reads and writes it. VersionPath is relative to
    /// RootPath, and VersionExists, VersionLauncherPath and DeleteVersionFiles join the two.
    /// </summary>
    public class VersionInformation
    {
        public int VersionNumber;
        public string VersionName;
        public string VersionPath;
        public string VersionTips;
        /// <summary>
        /// Compared with MaxFailCount in VersionLaunchable.
        /// </summary>
        public int LaunchFailCount;
        public int HasLaunched;
    }
    
    public static class LauncherHelper
    {
        public enum CurrentProcessType
        {
            Launcher,
            Server,
            Ui,
            ScreenSaver,
            Upgrade,
            Default
        }

        /// <summary>
        /// A version whose LaunchFailCount has reached this value is refused by VersionLaunchable.
        /// With 3, a count of 2 still launches and a count of 3 does not.
        /// </summary>
        public static int MaxFailCount = 3;

        // Default not a thread safe implementation
        private static CurrentProcessType _process = CurrentProcessType.Default;

        /// <summary>
        /// Setting any role other than Default makes GetProcessName and the IsMe checks answer from
        /// this value, whatever the process name is.
        /// </summary>
        public static void SetCurrentProcessType(CurrentProcessType type)
        {
            _process = type;
        }

        /// <summary>
        /// A role set by SetCurrentProcessType wins. Only Default falls through to the process-name
        /// checks, tried in order: server, UI, launcher, screen saver. Upgrade has no name check,
        /// so an unset upgrade process gets the unknown name.
        /// </summary>
        public static string GetProcessName()
        {
            switch (_process)
            {
                case CurrentProcessType.Launcher:
                    return LG.Log("common_launcherprocname");
                case CurrentProcessType.Server:
                    return LG.Log("common_serverprocname");
                case CurrentProcessType.Ui:
                    return LG.Log("common_uiprocname");
                case CurrentProcessType.ScreenSaver:
                    return LG.Log("common_screensaverprocname");
                case CurrentProcessType.Upgrade:
                    return LG.Log("common_upgradeprocname");
            }

            // _process is Default here, so each IsMe call below can match only on the process
            // name.
            if (IsMeServerProcess())
            {
                return LG.Log("common_serverprocname");
            }
            else if (IsMeUIProcess())
            {
                return LG.Log("common_uiprocname");
            }
            else if (IsMeLauncherProcess())
            {
                return LG.Log("common_launcherprocname");
            }
            else if (IsMeScreenSaverProcess())
            {
                return LG.Log("common_screensaverprocname");
            }
            
            return LG.Log("common_unknownproc");
        }

        /// <summary>
        /// True only when the registry or derived root is the current working folder and this is a
        /// launcher process.
        /// </summary>
        public static bool IsMeRootLauncher()
        {
            return RootPath().EqualPath(DirectoryHelper.CurrentPath()) && IsMeLauncherProcess();
        }

        /// <summary>
        /// Uses the current-process root, so a server or UI process compares its working folder
        /// plus one subfolder against RootPath.
        /// </summary>
        public static bool IsMeRootApp()
        {
            return RootPath().EqualPath(CurrentAppRootPath());
        }
        /// <summary>
        /// The same LG.Log key also names the server's subfolder in RootAppPath and the other path
        /// builders.
        /// </summary>
        public static bool IsMeServerProcess()
        {
            return Process.GetCurrentProcess().ProcessName == LG.Log("common_serverprocessname") ||
                _process == CurrentProcessType.Server;
        }

        public static bool IsMeLauncherProcess()
        {
            return Process.GetCurrentProcess().ProcessName == LG.Log("common_launcherprocessname") || 
                _process == CurrentProcessType.Launcher;
        }
        
        public static bool IsMeUIProcess()
        {
            return Process.GetCurrentProcess().ProcessName == LG.Log("common_wallpaperuiprocname") || 
                _process == CurrentProcessType.Ui;
        }
        
        /// <summary>
        /// Screen saver processes match either of two names, or the explicitly set role.
        /// </summary>
        public static bool IsMeScreenSaverProcess()
        {
            return Process.GetCurrentProcess().ProcessName == LG.Log("common_screensaverprocessname") || 
                Process.GetCurrentProcess().ProcessName == LG.Log("common_screensaverexeprocname") || 
                _process == CurrentProcessType.ScreenSaver;
        }

        /// <summary>
        /// Reads the registry on every call and logs the result, so each path builder that calls it
        /// also reads and logs.
        /// </summary>
        public static string RootPath()
        {
            string raw = ReadRootPathFromRegistry();
            if (raw.IsNullOrEmpty())
            {
                Log.Warning(LG.Log("common_nopathregistry"));
                raw = RootPathFromPath();
            }

            Log.Information(LG.Log("common_currentroot"), raw);
            return raw;
        }
        
        public static string RootAppPath()
        {
            return Path.Combine(RootPath(), LG.Log("common_serverprocessname"), LG.Log("common_serverexe"));
        }
        
        public static string RootLauncherPath()
        {
            return Path.Combine(RootPath(), LG.Log("common_launcherexe"));
        }
        
        public static string RootUIPath()
        {
            return Path.Combine(RootPath(), LG.Log("common_wallpaperuiprocname"), LG.Log("common_wallpaperuiexe"));
        }
        
        /// <summary>
        /// Server, UI and screen saver processes run one folder below the launcher, so their root
        /// is the working folder plus the debug subfolder. Any other process uses the working
        /// folder as it is. RootPathFromPath starts with the same rule.
        /// </summary>
        public static string CurrentAppRootPath()
        {
            Log.Information(LG.Log("common_currentprocroot"), Process.GetCurrentProcess().ProcessName);
            return (IsMeServerProcess() || IsMeUIProcess() || IsMeScreenSaverProcess())
                ? Path.Combine(DirectoryHelper.CurrentPath(), LG.Log("common_debugsubfolder"))
                : DirectoryHelper.CurrentPath();
        }
        
        public static string CurrentAppPath()
        {
            return Path.Combine(CurrentAppRootPath(), LG.Log("common_serverprocessname"), LG.Log("common_serverexe"));
        }
        
        public static string CurrentUIPath()
        {
            return Path.Combine(CurrentAppRootPath(), LG.Log("common_wallpaperuiprocname"), LG.Log("common_wallpaperuiexe"));
        }
        
        public static string CurrentUpgradePath()
        {
            return Path.Combine(CurrentAppRootPath(), 
                LG.Log("common_upgradefolder"), LG.Log("common_upgradeexe"));
        }
        
        public static string CurrentNotificationPath()
        {
            return Path.Combine(CurrentAppRootPath(), LG.Log("common_serverprocessname"), LG.Log("common_notificationexe"));
        }
        
        public static string CurrentMusicPlayerPath()
        {
            return Path.Combine(CurrentAppRootPath(), LG.Log("common_serverprocessname"), LG.Log("common_musicplayerexe"));
        }
        
        /// <summary>
        /// Built from RootPath, while CurrentEnginePlayerPath is built from CurrentAppRootPath. The
        /// executable therefore lies inside this folder only when both roots agree.
        /// </summary>
        public static string CurrentEnginePlayerDirPath()
        {
            return Path.Combine(RootPath(), LG.Log("common_serverprocessname"), 
                LG.Log("common_plugins"), LG.Log("common_outsidepluginbase"));
        }
        
        public static string CurrentEnginePlayerPath()
        {
            return Path.Combine(CurrentAppRootPath(), LG.Log("common_serverprocessname"), 
                LG.Log("common_plugins"), LG.Log("common_outsidepluginbase"), LG.Log("common_outsideplugindxexe"));
        }

        public static string CurrentVulkanTesterPath()
        {
            return Path.Combine(CurrentAppRootPath(),
                LG.Log("common_serverprocessname"),
                LG.Log("common_plugins"),
                LG.Log("common_dxcore"),
                LG.Log("common_outsideplugindxvulkantesterexe"));
        }

        [Obsolete("Use CurrentClipBuilderPath() instead. ShareRecorderCli is being phased out.")]
        public static string CurrentShareRecoderPath()
        {
            return Path.Combine(CurrentAppRootPath(),
                LG.Log("common_serverprocessname"),
                LG.Log("common_plugins"),
                LG.Log("common_shareplugin"),
                LG.Log("common_outsidepluginshareexe"));
        }

        /// <summary>
        /// Same plugin folder as CurrentShareRecoderPath. Only the executable key differs.
        /// </summary>
        public static string CurrentClipBuilderPath()
        {
            return Path.Combine(CurrentAppRootPath(),
                LG.Log("common_serverprocessname"),
                LG.Log("common_plugins"),
                LG.Log("common_shareplugin"),
                LG.Log("common_outsidepluginclipbuilderexe"));
        }

        public static string VersionSubFolderRootPath(string versionFolderName)
        {
            return Path.Combine(RootPath(), LG.Log("common_versionfilepath"), versionFolderName);
        }
        
        /// <summary>
        /// RuntimeUtils.IsProduction picks the web folder key. Both choices sit under the UI
        /// subfolder of the current-process root.
        /// </summary>
        public static string WebFolderPath()
        {
            return RuntimeUtils.IsProduction() ? 
                Path.Combine(CurrentAppRootPath(), LG.Log("common_wallpaperuiprocname"), LG.Log("common_webDir")) 
                : Path.Combine(CurrentAppRootPath(), LG.Log("common_wallpaperuiprocname"), LG.Log("common_webDirAs1"));
        }
        
        /// <summary>
        /// Three checks must all pass. First, a registry record must exist. Second, both the server
        /// and the launcher executables must exist under RootPath plus the record's VersionPath.
        /// Third, the launcher's file version must convert to the requested code. Any exception
        /// yields false.
        /// </summary>
        public static bool VersionExists(int version)
        {
            try
            {
                // check registry
                var info = LauncherRepository.VersionInformation(version);
                if (info == null)
                {
                    Log.Information(LG.Log("common_notexistversioninfo"), version);
                    return false;
                }
                
                Log.Information(LG.Log("common_existsversioninfo"), info.JsonStringify());

                // check files
                var root = RootPath();
                var serverPath = Path.Combine(root, info.VersionPath, LG.Log("common_serverprocessname"), LG.Log("common_serverexe"));
                var mainPath = Path.Combine(root, info.VersionPath, LG.Log("common_launcherexe"));
                
                if (File.Exists(serverPath) == false ||
                    File.Exists(mainPath) == false)
                {
                    Log.Information(LG.Log("common_notexistversionexe"), version, serverPath);
                    return false;
                }
                
                // check version
                var fileInfo = FileVersionInfo.GetVersionInfo(mainPath);
                if (fileInfo == null)
                {
                    Log.Information(LG.Log("common_notexistversionprop"), mainPath);
                    return false;
                }

                // PackageUtils turns the file version parts into a version code. Only an exact
                // match with the requested number is accepted.
                var savedVersion = PackageUtils.GetVersionCodeByFileVersion(fileInfo.ProductMajorPart, 
                    fileInfo.FileMinorPart, 
                    fileInfo.FileBuildPart);
                if (savedVersion != version)
                {
                    Log.Warning(LG.Log("common_notsameversionprop"), version, savedVersion);
                    return false;
                }
            }
            catch (Exception e)
            {
                Log.Error(e, LG.Log("common_errorwhilecheckingversiion"));
                return false;
            }

            return true;
        }

        /// <summary>
        /// The record is read again after VersionExists has read it. A version is refused when the
        /// record is gone or its fail count has reached MaxFailCount.
        /// </summary>
        public static bool VersionLaunchable(int version)
        {
            if (!VersionExists(version))
            {
                return false;
            }

            var info = LauncherRepository.VersionInformation(version);
            if (info == null || info.LaunchFailCount >= MaxFailCount)
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Returns null when no record exists for the version.
        /// </summary>
        public static string VersionLauncherPath(int version)
        {
            string? res = null;
            var info = LauncherRepository.VersionInformation(version);
            if (info != null)
            {
                res = Path.Combine(RootPath(), info.VersionPath, LG.Log("common_launcherexe"));
            }

            return res;
        }
        
        /// <summary>
        /// Null in, null out. Otherwise the UI executable sits under RootPath, the given version
        /// folder and the UI subfolder.
        /// </summary>
        public static string? VersionUIPath(string? versionPath)
        {
            string? res = null;
            if (versionPath != null)
            {
                res = Path.Combine(RootPath(), versionPath, 
                    LG.Log("common_wallpaperuiprocname"), LG.Log("common_wallpaperuiexe"));
            }

            return res;
        }

        /// <summary>
        /// The record is read before it is removed, because its VersionPath is needed to find the
        /// folder. The registry entry is removed even when no record exists. The folder is deleted
        /// recursively. Errors are logged and not rethrown.
        /// </summary>
        public static void DeleteVersionFiles(int version)
        {
            Log.Information(LG.Log("common_releasingresource"), version);
            try
            {
                var root = RootPath();
                var info = LauncherRepository.VersionInformation(version);
                LauncherRepository.RemoveVersionInformation(version);
                if (info != null)
                {
                    var versionPath = Path.Combine(root, info.VersionPath);
                    Log.Information(LG.Log("common_todeleteversionpath"), versionPath);
                    if (Directory.Exists(versionPath))
                    {
                        Directory.Delete(versionPath, true);
                    }
                }
                
                Log.Information(LG.Log("common_donedeleteversionpath"));
            }
            catch (Exception e)
            {
                Log.Error(e, LG.Log("common_errwhiledeletingoldver"));
            }
        }

        #region  Private 

        /// <summary>
        /// Reads the root value under the local-machine hive. A missing key, a missing value or any
        /// exception all give an empty string.
        /// </summary>
        private static string ReadRootPathFromRegistry()
        {
            // Starts from an empty default, so if the key or value is missing, RootPath falls
            // back to the path derived from the working folder.
            var raw = string.Empty;
            try
            {
                var root = LG.Log("common_wallpaperbasekey");
                using (var subKey = Registry.LocalMachine.OpenSubKey(root))
                {
                    if (subKey != null)
                    {
                        var pathValue = subKey.GetValue(LG.Log("common_rootpath"));
                        if (pathValue != null)
                        {
                            raw = pathValue.ToString();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, LG.Log("common_errreadregrootpath"));
            }

            return raw;
        }

        /// <summary>
        /// For a server process in folder X, the first step gives X plus the debug subfolder. It
        /// then looks three more of those subfolders down. That deeper folder is used only if both
        /// the server and the launcher executables exist there; otherwise the one-level folder is
        /// returned.
        /// </summary>
        private static string RootPathFromPath()
        {
            var subFolder = DirectoryHelper.CurrentPath();
            if (IsMeServerProcess() || IsMeUIProcess() || IsMeScreenSaverProcess())
            {
                subFolder = Path.Combine(subFolder, LG.Log("common_debugsubfolder"));
            }

            var debugRoot = Path.Combine(subFolder, LG.Log("common_debugsubfolder"), 
                                         LG.Log("common_debugsubfolder"), 
                                         LG.Log("common_debugsubfolder"));
            if (File.Exists(Path.Combine(debugRoot, LG.Log("common_serverprocessname"), 
                                           LG.Log("common_serverexe"))) 
                && File.Exists(Path.Combine(debugRoot, LG.Log("common_launcherexe"))))
            {
                subFolder = debugRoot;
            }

            return subFolder;
        }

        /// <summary>
        /// Without a registry root the answer is false. Otherwise the answer comes from
        /// IsParentPath on the registry root and the working folder.
        /// </summary>
        public static bool IsAppInRegistryInstallationPath()
        {
            var rootRegistry = ReadRootPathFromRegistry();
            if(rootRegistry.IsNullOrEmpty())
            {
                return false;
            }
            
            var currentPath = DirectoryHelper.CurrentPath();
            if (rootRegistry.IsParentPath(currentPath))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the device id under the current-user hive. Missing keys or errors leave the value
        /// LG.Log gives for the unknown key.
        /// </summary>
        public static string DeviceIdFromRegistry()
        {
            var deviceId = LG.Log("common_unknown");
            try 
            {
                using (RegistryKey subKey = Registry.CurrentUser.OpenSubKey(LG.Log("common_deviceregpath")))
                {
                    if (subKey != null)
                    {
                        object? id = subKey.GetValue(LG.Log("common_deviceregdeviceid"));
                        if (id != null) 
                        {
                            deviceId = id.ToString();
                        }
                    }
                }
            } 
            catch (System.Exception e) 
            {
                Log.Error(e, LG.Log("common_errreadnetly"));
            }

            return deviceId;
        }

        /// <summary>
        /// CreateSubKey opens the key for writing and creates it when absent. A failure is logged
        /// and swallowed.
        /// </summary>
        public static void SaveDeviceIdToRegistry(string deviceId)
        {
            try 
            {
                using (RegistryKey subKey = Registry.CurrentUser.CreateSubKey(LG.Log("common_deviceregpath"), true)) 
                {
                    if (subKey != null) 
                    {
                        subKey.SetValue(LG.Log("common_deviceregdeviceid"), deviceId);
                    }
                }
            } 
            catch (System.Exception e) 
            {
                Log.Error(e, LG.Log("common_errsavetonetly"));
            }
        }
        #endregion
    }
}

/*
 * Mirrors a per-user registry list of plugins and their versions into an in-memory dictionary, and
 * uses that dictionary to launch, check and remove plugin versions. UpdatePluginsInfo rebuilds the
 * dictionary from HKEY_CURRENT_USER. The constructor runs it, and DeletePluginVersion runs it
 * after every removal so memory follows the registry. AddPluginVersion works the other way,
 * merging into memory and then writing through WriteRegPluginInfo and WriteRegPluginVersion. The
 * dictionary is static and shared by every instance, while Synchronized locks each instance
 * separately, and DeleteIfNotExist takes no lock at all.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Common.Extensions;
using Common.Helpers;
using Microsoft.Win32;
using Serilog;

namespace Common.Services;

public class PluginsManageService
{
    //注册表路径
    private const string PluginsRegPath = @"SOFTWARE\Zenvalor\ElbeLix\plugins";

    /// <summary>
    /// {0} takes the plugin name; under the resulting key each version is a subkey named by
    /// VersionNumber.ToString().
    /// </summary>
    private const string PluginsVersionRegPath =
        @"SOFTWARE\Zenvalor\ElbeLix\plugins\{0}\versions";

    //插件详细信息
    private static volatile Dictionary<string, PluginInformation> _pluginsInfo = new();

    public PluginsManageService()
    {
        UpdatePluginsInfo();
    }

    //Get
    [MethodImpl(MethodImplOptions.Synchronized)]
    public Dictionary<string, PluginInformation> PluginsInfo()
    {
        // A shallow copy: callers may add or remove keys freely, but the PluginInformation values
        // are the same objects this service keeps.
        return new Dictionary<string, PluginInformation>(_pluginsInfo);
    }

    //更新 
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void UpdatePluginsInfo()
    {
        try
        {
            // Clearing first means a missing root key leaves the dictionary empty, and an
            // exception part way through leaves only the plugins read before it.
            _pluginsInfo.Clear();
            using var pluginKey = Registry.CurrentUser.OpenSubKey(PluginsRegPath);
            if (pluginKey is null)
                return;

            //读插件
            foreach (var pluginName in pluginKey.GetSubKeyNames())
            {
                using var pluginNameKey = pluginKey.OpenSubKey(pluginName);
                if (pluginNameKey is null)
                    continue;

                var pluginInfo = new PluginInformation(pluginName);
                pluginInfo.PluginName = pluginName;
                pluginInfo.PluginDisplayName = pluginNameKey.GetValue("PluginDisplayName") as string;
                // A null PluginDisplayName is left as null here.
                if (string.Equals(pluginInfo.PluginDisplayName, "Plugin", StringComparison.OrdinalIgnoreCase))
                    pluginInfo.PluginDisplayName = "二级插件";

                // An "as string" read gives null for a missing value or for a value of a
                // non-string type.
                pluginInfo.PackageName = pluginNameKey.GetValue("PluginPackageName") as string;
                pluginInfo.PluginLauncherProcessName =
                    pluginNameKey.GetValue("PluginLauncherProcess") as string;
                pluginInfo.PluginDefaultArgs = pluginNameKey.GetValue("PluginDefaultArg") as string;

                //读版本
                using var versionsKey = pluginNameKey.OpenSubKey("versions");
                // A plugin without a versions subkey never reaches the dictionary. A versions key
                // with no subkeys still adds the plugin, with an empty list, which
                // HasPluginInstalled treats as not installed.
                if (versionsKey is null)
                    continue;
                foreach (var versionNumberStr in versionsKey.GetSubKeyNames())
                {
                    using var versionKey = versionsKey.OpenSubKey(versionNumberStr);
                    if (versionKey is null)
                        continue;
                    var versionInfo = new PluginVersionInformation(pluginName);

                    versionInfo.VersionInfo.VersionPath = versionKey.GetValue("VersionPath") as string;
                    versionInfo.VersionInfo.VersionName = versionKey.GetValue("VersionName") as string;
                    versionInfo.VersionInfo.VersionTips = versionKey.GetValue("VersionTips") as string;
                    // These reads expect REG_DWORD values as written by WriteRegPluginVersion. A
                    // missing value or a different type falls back to 0, or to the subkey name for the number.
                    versionInfo.VersionInfo.LaunchFailCount = versionKey.GetValue("LaunchFailCount") as int? ?? 0;
                    versionInfo.VersionInfo.HasLaunched = versionKey.GetValue("HasLaunched") as int? ?? 0;
                    // Example: subkey 3 without a VersionNumber value loads as version 3; subkey
                    // beta loads as 0.
                    versionInfo.VersionInfo.VersionNumber = versionKey.GetValue("VersionNumber") as int?
                        ?? (int.TryParse(versionNumberStr, out var parsedNumber) ? parsedNumber : 0);

                    //添加
                    pluginInfo.VersionsInfo.Add(versionInfo);
                }

                _pluginsInfo.Add(pluginInfo.PluginName, pluginInfo);
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "更新插件信息失败");
        }
    }

    //写insert 
    [MethodImpl(MethodImplOptions.Synchronized)]
    private void WriteRegPluginInfo(PluginInformation pluginInfo)
    {
        try
        {
            using var pluginKey = Registry.CurrentUser.CreateSubKey(PluginsRegPath);
            if (pluginKey is null)
                return;
            using var pluginNameKey = pluginKey.CreateSubKey(pluginInfo.PluginName);
            if (pluginNameKey is null)
                return;
            // RegistryKey.SetValue rejects null, so these four fields must be set. A null one
            // throws, is logged, and stops the remaining values and every version write.
            pluginNameKey.SetValue("PluginDisplayName", pluginInfo.PluginDisplayName);
            pluginNameKey.SetValue("PluginPackageName", pluginInfo.PackageName);
            pluginNameKey.SetValue("PluginLauncherProcess", pluginInfo.PluginLauncherProcessName);
            pluginNameKey.SetValue("PluginDefaultArg", pluginInfo.PluginDefaultArgs);
            foreach (var versionInfo in pluginInfo.VersionsInfo)
                WriteRegPluginVersion(versionInfo);
        }
        catch (Exception e)
        {
            Log.Error(e, "Register Plugin info write failed");
        }
    }

    //写Insert 
    [MethodImpl(MethodImplOptions.Synchronized)]
    private void WriteRegPluginVersion(PluginVersionInformation versionInfo)
    {
        try
        {
            using var pluginVersionsKey = Registry.CurrentUser
                .CreateSubKey(string.Format(PluginsVersionRegPath, versionInfo.PluginName));
            if (pluginVersionsKey is null)
                return;
            // Naming the subkey by number matches the reader's fallback to the subkey name;
            // writing the same number again overwrites that version's values.
            using var pluginVersionKey
                = pluginVersionsKey.CreateSubKey(versionInfo.VersionInfo.VersionNumber.ToString());
            if (pluginVersionKey is null)
                return;
            pluginVersionKey.SetValue("VersionNumber", versionInfo.VersionInfo.VersionNumber);
            pluginVersionKey.SetValue("VersionName", versionInfo.VersionInfo.VersionName ?? string.Empty);
            pluginVersionKey.SetValue("VersionTips", versionInfo.VersionInfo.VersionTips ?? string.Empty);
            pluginVersionKey.SetValue("VersionPath", versionInfo.VersionInfo.VersionPath ?? string.Empty);
            pluginVersionKey.SetValue("LaunchFailCount", versionInfo.VersionInfo.LaunchFailCount);
            pluginVersionKey.SetValue("HasLaunched", versionInfo.VersionInfo.HasLaunched);
        }
        catch (Exception e)
        {
            Log.Error(e, "Register Plugin info write failed");
        }
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddPluginVersion(PluginInformation info)
    {
        // An existing plugin keeps its in-memory object and its launch values; only the new
        // versions are appended to its list.
        if (_pluginsInfo.ContainsKey(info.PluginName))
        {
            var oldInfo = _pluginsInfo.GetValueOrDefault(info.PluginName);
            foreach (var version in info.VersionsInfo)
                oldInfo.VersionsInfo.Add(version);
        }
        else
        {
            _pluginsInfo.Add(info.PluginName, info);
        }

        // Writes info, not the merged entry. Versions already in the registry stay, because these
        // writes only create or overwrite, but the plugin-level values become those of info.
        WriteRegPluginInfo(info);
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public bool PluginVersionLaunchable(string pluginName, int versionNumber)
    {
        try
        {
            // Answers from memory only: true means the version number is listed, not that its
            // files exist. An unknown plugin or an exception gives false.
            if (_pluginsInfo.ContainsKey(pluginName))
            {
                var pluginInfo = _pluginsInfo.GetValueOrDefault(pluginName);
                foreach (var versionInfo in pluginInfo.VersionsInfo)
                    if (versionInfo.VersionInfo.VersionNumber == versionNumber)
                        return true;
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "PluginVersionLauncher get info failed");
        }


        return false;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void DeletePluginAllVersions(string pluginName)
    {
        try
        {
            Log.Information("Begin Delete Plugin {pluginName} ", pluginName);
            if (_pluginsInfo.ContainsKey(pluginName))
            {
                var pluginInfo = _pluginsInfo.GetValueOrDefault(pluginName);
                // Enumerates the list of the object fetched above. Each DeletePluginVersion
                // reloads the dictionary into new objects, so this list is not changed mid-loop.
                // The plugin's own key is not removed, so afterwards the plugin remains loaded
                // with an empty list.
                foreach (var versionInfo in pluginInfo.VersionsInfo)
                    DeletePluginVersion(versionInfo);
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "PluginVersionLauncher get info failed");
        }
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void DeletePluginVersion(PluginVersionInformation version)
    {
        try
        {
            Log.Information("Begin Delete Plugin {PluginName} Version {Version}", version.PluginName,
                version.VersionInfo.VersionName);

            var versionDir = Path.Combine(LauncherHelper.RootPath(), version.VersionInfo.VersionPath);
            Log.Information("Begin Delete Version Path: {Dir}", versionDir);

            if (Directory.Exists(versionDir))
            {
                // The parent of the version folder is removed with all its contents: for
                // VersionPath a/b under the root, folder a is deleted.
                DirectoryInfo dirInfo = new DirectoryInfo(versionDir);
                //删除
                Directory.Delete(dirInfo.Parent!.FullName, true);
            }

            Log.Information("Begin Delete Plug RegistryKey");

            using var pluginVersionsKey = Registry.CurrentUser
                .OpenSubKey(string.Format(PluginsVersionRegPath, version.PluginName), true);
            // Opened writable, as DeleteSubKeyTree needs. A missing versions key is skipped by the
            // null-conditional call, while a missing version subkey makes DeleteSubKeyTree throw,
            // which is logged.
            pluginVersionsKey?.DeleteSubKeyTree(version.VersionInfo.VersionNumber.ToString());
        }
        catch (Exception e)
        {
            Log.Error(e, "Delete Plugin Version info write failed");
        }

        // Outside the try, so memory is reloaded from the registry even when the folder or key
        // removal failed.
        UpdatePluginsInfo();
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public bool HasPluginInstalled(string pluginName)
    {
        return _pluginsInfo.ContainsKey(pluginName) && _pluginsInfo[pluginName].VersionsInfo.Count > 0;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public string PluginCurrentVersion(string pluginName)
    {
        // Stays N/A for an unknown plugin or a null LatestVersion; a loaded VersionName that is
        // null is returned as null.
        var version = "N/A";
        if (_pluginsInfo.ContainsKey(pluginName))
        {
            var plugInfo = _pluginsInfo.GetValueOrDefault(pluginName);
            var latestVersion = plugInfo.LatestVersion();
            if (latestVersion is not null)
                version = latestVersion.VersionInfo.VersionName;
        }

        return version;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public int LaunchPluginProcess(string pluginName, bool closeExistsProcess = false, string args = "")
    {
        try
        {
            // -1 marks every failure: an unknown plugin, no latest version, a missing launcher
            // file or any exception.
            var pluginInfo = _pluginsInfo.GetValueOrDefault(pluginName);
            if (pluginInfo is null)
                return -1;

            var versionInfo = pluginInfo.LatestVersion();
            if (versionInfo is null)
                return -1;
            // Example: root R, VersionPath v1 and launcher app.exe give R/v1/app.exe. Only the
            // entry from LatestVersion is tried.
            var launchPath = Path.Combine(LauncherHelper.RootPath(), versionInfo.VersionInfo.VersionPath,
                pluginInfo.PluginLauncherProcessName);
            if (!File.Exists(launchPath))
            {
                Log.Error("Plugin Launcher Process Not Exists {Path} ", launchPath);
                return -1;
            }

            // Comes after the file check, so a missing launcher never closes a process that is
            // already running.
            if (closeExistsProcess)
                ProcessHelper.CloseProcess(pluginInfo.PluginLauncherProcessName);

            if (args.IsNullOrEmpty())
                args = pluginInfo.PluginDefaultArgs;

            var proc = ProcessHelper.LaunchProcess(launchPath, args);
            return proc;
        }
        catch (Exception e)
        {
            Log.Error(e, "Plugin Launcher Process Error ");
            return -1;
        }
    }

    /// <summary>
    /// Checks only the latest version. If its launcher file is missing, DeletePluginVersion removes
    /// that version's folder and key and reloads memory; older versions are not examined.
    /// </summary>
    public void DeleteIfNotExist(string pluginName)
    {
        var pluginInfo = _pluginsInfo.GetValueOrDefault(pluginName);
        if (pluginInfo is null)
            return;

        var versionInfo = pluginInfo.LatestVersion();
        if (versionInfo is null)
            return;
        var launchPath = Path.Combine(LauncherHelper.RootPath(), versionInfo.VersionInfo.VersionPath,
            pluginInfo.PluginLauncherProcessName);
        if (!File.Exists(launchPath))
        {
            Log.Error("Plugin Launcher Process Not Exists {Path} ", launchPath);
            DeletePluginVersion(versionInfo);
        }
    }

    public async Task<int> LaunchPluginProcessAsync(string pluginName, bool closeExistsProcess = false, string args = "")
    {
        // Runs the synchronous launch on the thread pool; the instance lock is taken inside that
        // call, not here.
        return await Task.Run(() => LaunchPluginProcess(pluginName, closeExistsProcess, args));
    }
}

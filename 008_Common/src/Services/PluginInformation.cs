using System.Collections.Generic;
using System.Linq;
using Common.Helpers;

namespace Common.Services;

/// <summary>
/// A plugin as recorded in the registry: names, launcher, default arguments and its installed
/// versions.
/// </summary>
public class PluginInformation
{
    public string PluginName { get; set; }
    public string PluginDisplayName { get; set; }
    public string PackageName { get; set; }
    public string PluginLauncherProcessName { get; set; }
    public string PluginDefaultArgs { get; set; }
    public List<PluginVersionInformation> VersionsInfo { get; set; } = new();

    public PluginInformation(string pluginName)
    {
        PluginName = pluginName;
    }

    public PluginInformation(string pluginName, string pluginDisplayName, string packageName, string pluginLauncherProcessName, string pluginDefaultArgs)
    {
        PluginName = pluginName;
        PluginDisplayName = pluginDisplayName;
        PackageName = packageName;
        PluginLauncherProcessName = pluginLauncherProcessName;
        PluginDefaultArgs = pluginDefaultArgs;
    }

    /// <summary>
    /// The installed version with the highest number; null when none is installed.
    /// </summary>
    public PluginVersionInformation LatestVersion()
    {
        return VersionsInfo.OrderByDescending(v => v.VersionInfo.VersionNumber).FirstOrDefault();
    }
}

/// <summary>
/// One installed version of a plugin.
/// </summary>
public class PluginVersionInformation
{
    public string PluginName { get; set; }
    public VersionInformation VersionInfo { get; set; } = new();

    public PluginVersionInformation(string pluginName)
    {
        PluginName = pluginName;
    }
}

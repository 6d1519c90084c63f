using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;

namespace Common.Utils;

public static partial class PackageUtils
{
    /// <summary>
    /// Version of the wallpaper encryption this client can read, sent to the backend.
    /// </summary>
    public const int WallpaperEncryptVersion = 1;

    /// <summary>
    /// Distribution channel, from the entry assembly's "AppChannel" metadata; "default" without it.
    /// </summary>
    public static string AppChannel { get; } =
        EntryAssembly.GetCustomAttributes(typeof(System.Reflection.AssemblyMetadataAttribute), false)
            .OfType<System.Reflection.AssemblyMetadataAttribute>()
            .FirstOrDefault(a => a.Key == nameof(AppChannel))?.Value ?? "default";

    /// <summary>
    /// Package name the upgrade check sends, from the entry assembly's "UpgradePackageName" metadata;
    /// the assembly name without it.
    /// </summary>
    public static string UpgradePackageName { get; } =
        EntryAssembly.GetCustomAttributes(typeof(System.Reflection.AssemblyMetadataAttribute), false)
            .OfType<System.Reflection.AssemblyMetadataAttribute>()
            .FirstOrDefault(a => a.Key == nameof(UpgradePackageName))?.Value ?? EntryAssembly.GetName().Name;

    public static string GetUserAgent()
    {
        return $"{EntryAssembly.GetName().Name}/{VersionName} ({RuntimeInformation.OSDescription.Trim()}; {RuntimeInformation.OSArchitecture})";
    }

    /// <summary>
    /// File version of the engine player beside the program; empty when it is not there.
    /// </summary>
    public static string GetEnginePlayerVersion()
    {
        var path = Path.Combine(AppContext.BaseDirectory, Common.Constants.SceneWallpaperRenderProcess);
        if (!File.Exists(path))
        {
            return string.Empty;
        }
        return FileVersionInfo.GetVersionInfo(path).FileVersion ?? string.Empty;
    }

    /// <summary>
    /// Processor name; null where it cannot be read (outside Windows).
    /// </summary>
    public static string GetCPUInfo()
    {
        return QueryFirst("SELECT Name FROM Win32_Processor", "Name");
    }

    /// <summary>
    /// Name of the first video controller; null where it cannot be read (outside Windows).
    /// </summary>
    public static string GetGPUInfo()
    {
        return QueryFirst("SELECT Name FROM Win32_VideoController", "Name");
    }

    /// <summary>
    /// A machine with a battery counts as a laptop.
    /// </summary>
    public static bool IsLaptop()
    {
        return QueryFirst("SELECT Name FROM Win32_Battery", "Name") != null;
    }

    private static string QueryFirst(string query, string property)
    {
        if (!OperatingSystem.IsWindows())
        {
            return null;
        }
        try
        {
            using var searcher = new ManagementObjectSearcher(query);
            foreach (var item in searcher.Get())
            {
                return item[property]?.ToString()?.Trim();
            }
        }
        catch (Exception)
        {
            // WMI unavailable: treated as unknown.
        }
        return null;
    }
}

using System.Diagnostics;
using System.Runtime.InteropServices;
using Common;
using Common.Helpers;
using Common.UI.Utils;
using Serilog;
using WallpaperRender.Interface;
using WallpaperRender.Models;

namespace ElbeLix.Utils;

/// <summary>
/// A console window for the server's log output (developer start).
/// </summary>
internal static class ConsoleHelper
{
    [DllImport("kernel32.dll")]
    private static extern bool AllocConsole();

    public static void CreateConsole()
    {
        if (OperatingSystem.IsWindows())
        {
            AllocConsole();
        }
    }
}

/// <summary>
/// Process-wide switches of the server: whether it keeps running while nothing is shown
/// (<see cref="KeepAlive"/>), and the values read once at start.
/// </summary>
internal static class AppSystemConfig
{
    public static bool KeepAlive { get; set; }

    /// <summary>Whether the server runs in the developer mode (config registry value "DevMode").</summary>
    public static bool DevMode { get; private set; }

    public static void Refresh()
    {
        DevMode = RegistryHelper.GetConfigRegistryValue("DevMode") is int value && value > 0;
    }
}

/// <summary>
/// Whether the machine runs on external power.
/// </summary>
internal static class PowerHelper
{
    public static bool IsPower => SystemInformation.PowerStatus.PowerLineStatus != PowerLineStatus.Offline;
}

/// <summary>
/// The music player the scene wallpapers start: asked to exit through its named event.
/// </summary>
internal static class MusicPlayerLauncher
{
    private const string ExitEventName = "Global\\ElbeLixMusicPlayerExit";

    public static void SendExit()
    {
        try
        {
            if (OperatingSystem.IsWindows() && EventWaitHandle.TryOpenExisting(ExitEventName, out var exitEvent))
            {
                using (exitEvent)
                {
                    exitEvent.Set();
                }
            }
        }
        catch (Exception e)
        {
            Log.Warning(e, "Music player exit signal failed");
        }
    }
}

/// <summary>
/// Members the controller reads from types of other parts.
/// </summary>
internal static class ServerExtensions
{
    extension(IWallpaperModel model)
    {
        /// <summary>The game of a game wallpaper (kept on the render's WallpaperModel).</summary>
        public string? GameId
        {
            get => (model as WallpaperModel)?.GameId;
            set
            {
                if (model is WallpaperModel wallpaperModel)
                {
                    wallpaperModel.GameId = value;
                }
            }
        }

        public string? GameName => (model as WallpaperModel)?.GameName;
    }

    extension(DirectoryHelper)
    {
        /// <summary>Empties the temporary cache folders (downloads and previews are kept).</summary>
        public static void CleanUpCache()
        {
            foreach (var dir in new[] { global::Common.Constants.CommonPaths.TempDir })
            {
                try
                {
                    if (Directory.Exists(dir))
                    {
                        foreach (var file in Directory.EnumerateFiles(dir))
                        {
                            File.Delete(file);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Warning(e, "CleanUpCache {dir}", dir);
                }
            }
        }
    }

    /// <summary>Usage percent of each GPU adapter, "name:usage" joined by ";".</summary>
    public static string GpuUsages(this SystemMetrics metrics)
    {
        return string.Join(";", metrics.GpuPerformance.Values.Select(gpu => $"{gpu.Name}:{gpu.GpuUsage:0.#}"));
    }
}

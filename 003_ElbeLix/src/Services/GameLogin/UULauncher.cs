/*
 * Finds the launcher executable through the InstallDir value of an uninstall registry entry and
 * starts it through the shell. IsInstalled and Launch both call ResolveLauncherPath. It returns
 * null instead of throwing when the key, the value or the file is missing.
 */
using Microsoft.Win32;
using Serilog;
using System.Diagnostics;
using System.IO;

namespace ElbeLix.Services.GameLogin;

/// <summary>
/// UU 加速器启动工具类（进程拉起 uu_launcher.exe）
/// </summary>
public static class UULauncher
{
    /// <summary>
    /// 64 位注册表视图下的 UU 卸载项
    /// </summary>
    private const string UUSoftInstallKey32 =
        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\NeteaseGacc";

    /// <summary>
    /// WOW6432Node 下的 UU 卸载项
    /// </summary>
    private const string UUSoftInstallKey64 =
        @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\NeteaseGacc";

    /// <summary>
    /// 安装目录值名
    /// </summary>
    private const string InstallDirValueName = "InstallDir";

    /// <summary>
    /// UU 启动器主程序文件名
    /// </summary>
    private const string LauncherExeName = "uu_launcher.exe";

    /// <summary>
    /// 本机是否安装了 UU
    /// </summary>
    public static bool IsInstalled() => ResolveLauncherPath() is not null;

    /// <summary>
    /// 尝试拉起 UU 启动器（进程级启动，不依赖 steam:// 之类专有协议）
    /// </summary>
    public static bool Launch()
    {
        var exePath = ResolveLauncherPath();

        if (exePath is null)
        {
            Log.Warning("未检测到 UU 启动器（注册表及默认安装目录均不存在）");
            return false;
        }

        try
        {
            // A successful start returns true without waiting for the process or checking that it
            // keeps running.
            Process.Start(new ProcessStartInfo(exePath) { UseShellExecute = true });

            Log.Information("'Uugame. uu_launcher. exe' started:{Path}", exePath);

            return true;
        }
        catch (Exception ex)
        {
            Log.Error(ex, "启动 UU 启动器失败:{Path}", exePath);

            return false;
        }
    }

    /// <summary>
    /// 从卸载项读 InstallDir 并拼接程序名
    /// </summary>
    private static string? ResolveLauncherPath()
    {
        try
        {
            // OS bitness picks both the registry view and the key path. A 64-bit OS reads
            // UUSoftInstallKey32 in the 64-bit view, and a 32-bit OS reads UUSoftInstallKey64 in
            // the 32-bit view. The bitness of this process plays no part.
            var runningOn64Bit = Environment.Is64BitOperatingSystem;

            var registryView = runningOn64Bit
                ? RegistryView.Registry64
                : RegistryView.Registry32;

            var uninstallKeyPath = runningOn64Bit
                ? UUSoftInstallKey32
                : UUSoftInstallKey64;

            using var baseKey = RegistryKey.OpenBaseKey(
                RegistryHive.LocalMachine,
                registryView);

            using var installKey = baseKey.OpenSubKey(uninstallKeyPath);

            var installDir = installKey?.GetValue(InstallDirValueName) as string;

            // A missing key, a missing value, a non-string value and an empty string all end here.
            if (string.IsNullOrEmpty(installDir))
            {
                Log.Information("未在注册表找到 UU 安装项:{KeyPath}", uninstallKeyPath);

                return null;
            }

            var exePath = Path.Combine(installDir, LauncherExeName);

            // The executable must also exist, so IsInstalled is false for an entry whose folder no
            // longer holds uu_launcher.exe.
            if (!File.Exists(exePath))
            {
                Log.Warning("UU 安装目录下未找到启动器:{ExePath}", exePath);

                return null;
            }

            return exePath;
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "解析 UU 启动器路径失败");

            return null;
        }
    }
}

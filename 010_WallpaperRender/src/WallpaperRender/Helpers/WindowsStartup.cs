/*
 * Turns launch at sign-in on or off for the current user by writing or deleting a named value
 * under a current-user registry key, and reports it as on when that value holds a non-empty
 * string. Errors while writing are logged; errors while reading count as off.
 */
using System;
using System.Threading.Tasks;
using Common.Extensions;
using Common.Helpers;
using Microsoft.Win32;
using Serilog;

namespace WallpaperRender.Helpers;

/// <summary>
/// Windows开机自启动辅助类
/// </summary>
public static class WindowsStartup
{
    /// <summary>
    /// 启用或者关闭开机自启动
    /// </summary>
    public static async Task SetAutoStart(bool autoStart)
    {
        // Runs synchronously, so the returned task has already completed.
        ApplyAutoStart(autoStart);
    }

    /// <summary>
    /// 获取应用是否开机自启动
    /// </summary>
    public static bool IsAutoStart()
    {
        return ReadAutoStart();
    }
    private static void ApplyAutoStart(bool enable = false)
    {
        // Opened writable because SetValue and DeleteValue need write access.
        RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(Resources.LogMessages.dp(), writable: true);
        try
        {
            if (enable)
            {
                // The stored value is the launcher path wrapped between two resource strings.
                registryKey.SetValue(Resources.LogMessages.dQ(), Resources.LogMessages.dq() + LauncherHelper.RootLauncherPath() + Resources.LogMessages.dR());
            }
            else
            {
                // Turning it off when it is already off does nothing instead of throwing.
                registryKey.DeleteValue(Resources.LogMessages.dQ(), throwOnMissingValue: false);
            }
        }
        catch (Exception exception)
        {
            Log.Error(exception, Resources.LogMessages.dr());
        }
        finally
        {
            // Closing in finally releases the handle even after a logged failure.
            registryKey.Close();
        }
    }
    private static bool ReadAutoStart()
    {
        RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(Resources.LogMessages.dp());
        try
        {
            // A missing value or a non-string value reads as off.
            return !(registryKey.GetValue(Resources.LogMessages.dQ()) as string).IsNullOrEmpty();
        }
        catch
        {
            return false;
        }
        finally
        {
            registryKey.Close();
        }
    }
}

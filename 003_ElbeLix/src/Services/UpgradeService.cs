/*
 * Checks the server for a newer app version and, when one is required or available, hands the
 * upgrade to a separate helper program and then exits the app. Both check methods call
 * EngineClient.CheckUpgrade, retry failed requests through a shared failure counter, and compare
 * the returned version codes with PackageUtils.VersionCode. UpgradeAppAsync copies the helper's
 * folder into a new timestamped directory under the Log write location, builds a key=value command
 * line from the response, and starts the copied helper through the shell. Once past its busy
 * guard, starting the helper or failing to ends in App.ExitApplication.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Net.HttpDns;
using Common.Services;
using Common.Utils;
using ElbeLix.Net;
using Serilog;

namespace ElbeLix.Services;

public class UpgradeService
{
    /// <summary>
    /// Failed check attempts so far. CheckForceUpgrade and CheckUpgrade share it, and it is reset
    /// to zero only once the limit below is reached, so failures in one method count against the
    /// other.
    /// </summary>
    private int _checkFailsCount;

    /// <summary>
    /// Retries allowed after the first failure. With 3, a check makes at most four requests, one
    /// second apart, before Error is logged.
    /// </summary>
    private const int _maxCheckFailTimes = 3;

    /// <summary>
    /// Set while UpgradeAppAsync runs. A second check that finds a newer version then logs a
    /// message and returns instead of starting another helper.
    /// </summary>
    private bool _isChecking;

    /// <summary>
    /// Only the minimum supported version matters here. An upgrade starts only when
    /// MinSupportedVersionCode exceeds the installed VersionCode, e.g. 120 against 118; a merely
    /// newer VersionCode is ignored. Because it is async void, callers can't await it, and the
    /// empty catch swallows its exceptions.
    /// </summary>
    public async void CheckForceUpgrade()
    {
        try
        {
            // Earlier timestamped helper copies created by CreateTempDir are removed from the Log
            // write location at every forced check.
            CleanTempDir();
            Log.Information(AppLang.StartCheckForceUpgrade());

            var resp = await App.GetService<EngineClient>().CheckUpgrade(AppLang.AppConfigurationKeyApp);
            if (!resp.IsSuccess)
            {
                if (_checkFailsCount < _maxCheckFailTimes)
                {
                    _checkFailsCount += 1;
                    await Task.Delay(1000);
                    // The retry isn't awaited: it starts a new async void call, and this call then
                    // finishes.
                    CheckForceUpgrade();
                }
                else
                {
                    // Clearing the counter gives a later check its full set of retries again.
                    _checkFailsCount = 0;
                    Error();
                }
            }
            else
            {
                Log.Information(AppLang.CrateApp_Log_59(
                    resp.Data.VersionName ?? string.Empty,
                    resp.Data.VersionCode,
                    resp.Data.MinSupportedVersionCode,
                    PackageUtils.VersionCode));

                if (resp.Data.MinSupportedVersionCode > PackageUtils.VersionCode)
                {
                    UpgradeAppAsync(resp.Data, true);
                }
            }
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// Works like CheckForceUpgrade but also offers optional upgrades. A MinSupportedVersionCode
    /// above the installed code forces one; otherwise a higher VersionCode starts a non-forced one.
    /// Equal or lower codes do nothing.
    /// </summary>
    public async void CheckUpgrade()
    {
        try
        {
            Log.Information(AppLang.StartCheckUpgrade());

            var resp = await App.GetService<EngineClient>().CheckUpgrade(AppLang.AppConfigurationKeyApp);
            if (!resp.IsSuccess)
            {
                if (_checkFailsCount < _maxCheckFailTimes)
                {
                    _checkFailsCount += 1;
                    await Task.Delay(1000);
                    CheckUpgrade();
                }
                else
                {
                    _checkFailsCount = 0;
                    Error();
                }
            }
            else
            {
                if (resp.Data.MinSupportedVersionCode > PackageUtils.VersionCode)
                {
                    UpgradeAppAsync(resp.Data, true);
                }
                else if (resp.Data.VersionCode > PackageUtils.VersionCode)
                {
                    UpgradeAppAsync(resp.Data, false);
                }
            }
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// Deletes only subdirectories whose names parse as a long, which matches the names
    /// CreateTempDir gives. For example, a folder named 12345 goes and a folder named logs stays.
    /// An exception stops the loop, leaves the remaining folders and is only logged.
    /// </summary>
    private void CleanTempDir()
    {
        try
        {
            var tempRoot = DirectoryHelper.WriteLocation(WriteLocationType.Log);
            if (Directory.Exists(tempRoot))
            {
                foreach (var dir in Directory.GetDirectories(tempRoot))
                {
                    if (long.TryParse(Path.GetFileName(dir), out _))
                    {
                        Directory.Delete(dir, true);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Log.Error(e, AppLang.Unknown_Exception());
        }
    }

    private void Error()
    {
        Log.Error(AppLang.AppUpgradeFailed());
    }

    /// <summary>
    /// Runs the upgrade once: it reports the begin event, copies the helper, starts it, then exits.
    /// The finally block clears _isChecking on every path past the guard.
    /// </summary>
    private async void UpgradeAppAsync(CheckUpgradeResp resp, bool forceUpdate)
    {
        if (_isChecking)
        {
            Log.Error(AppLang.Activity_Info_Exe_Running());
            return;
        }

        _isChecking = true;
        try
        {
            App.GetService<SensorsReporter>().Track(
                Constants.SensorsEvent.UpdateBegin,
                new Dictionary<string, object?>
                {
                    [nameof(resp.VersionCode)] = resp.VersionCode,
                    [nameof(resp.VersionName)] = resp.VersionName,
                    [nameof(forceUpdate)] = forceUpdate
                });

            var tempDir = await TryCopyToTempDir();
            // When TryCopyToTempDir returns null, Path.Combine throws ArgumentNullException. The
            // catch below turns that into the failure notice and exit.
            var path = Path.Combine(tempDir!, Common.Constants.UpgradeProcess);
            if (!File.Exists(path))
            {
                Log.Error(AppLang.UpgradeHelper_File_0_not_found_, path);

                NotifyUpgradeFailedAndExit();
                return;
            }

            // True also covers the case StartUpgradeHelperAsync logs as the user refusing, so the
            // app exits then too.
            if (await StartUpgradeHelperAsync(path, resp, forceUpdate))
            {
                NotifyAndExit();
            }
            else
            {
                Log.Error(AppLang.Start_app_upgrade_failed__0_, path);
                NotifyUpgradeFailedAndExit();
            }
        }
        catch (Exception)
        {
            NotifyUpgradeFailedAndExit();
        }
        finally
        {
            // NotifyUpgradeFailedAndExit is async void and not awaited, so this runs before its
            // delay and exit.
            _isChecking = false;
        }
    }

    private async void NotifyUpgradeFailedAndExit()
    {
        Log.Error(AppLang.UpgradeFailedExitApp());
        App.GetService<NotificationService>().SendUpgradeFailedNotification(AppLang.UpgradeFailedNotificationContent());
        // The 500 ms wait sits between sending the notification and App.ExitApplication.
        await Task.Delay(500);
        App.ExitApplication();
    }

    private void NotifyAndExit()
    {
        Log.Information(AppLang.The_original_application_will_close_after_a_delay_);
        App.ExitApplication();
    }

    /// <summary>
    /// Returns the new directory path only after the whole folder containing the current helper
    /// executable has been copied into it. A missing helper, a failed directory or any exception
    /// gives null.
    /// </summary>
    private async Task<string?> TryCopyToTempDir()
    {
        string? tempTargetDir = null;
        try
        {
            var src = LauncherHelper.CurrentUpgradePath();

            if (!File.Exists(src))
            {
                Log.Error(AppLang.Upgrade_temporary_program_path_0_has_no_files, src);
                return tempTargetDir;
            }

            var tempDir = CreateTempDir();
            if (tempDir.IsNullOrEmpty())
            {
                Log.Error(AppLang.Create_temporary_directory_failed_);
                return tempTargetDir;
            }

            var srcDir = new FileInfo(src).DirectoryName!;
            DirectoryHelper.CopyDirectory(srcDir, tempDir, true);

            tempTargetDir = tempDir;
        }
        catch (Exception e)
        {
            Log.Error(e, AppLang.Unknown_Exception());
        }
        return tempTargetDir;
    }

    /// <summary>
    /// The folder name is TimeUtils.TimeStamp() as a number, the form CleanTempDir later deletes.
    /// If building the path throws, null is returned.
    /// </summary>
    private string? CreateTempDir()
    {
        string? tempDir = null;
        try
        {
            tempDir = Path.Combine(
                DirectoryHelper.WriteLocation(WriteLocationType.Log),
                TimeUtils.TimeStamp().ToString());
            Log.Information(AppLang.Crate_Temp_Directory_0_, tempDir);
            Directory.CreateDirectory(tempDir);
        }
        catch (Exception e)
        {
            Log.Error(e, AppLang.CrateTempDirectoryFail());
        }

        return tempDir;
    }

    /// <summary>
    /// Quotes one value by the Windows command-line rules. Backslashes before a quote are doubled
    /// and the quote is escaped, and trailing backslashes are doubled so they don't escape the
    /// closing quote. For example, say "hi" becomes "say \"hi\"", C:\dir\ becomes "C:\dir\\", and
    /// null becomes "".
    /// </summary>
    private static string QuoteArgument(string? value)
    {
        var escaped = Regex.Replace(value ?? string.Empty, @"(\\*)""", "$1$1\\\"");
        escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
        return $"\"{escaped}\"";
    }

    /// <summary>
    /// The updater's command line: one KEY=VALUE token per setting.
    /// </summary>
    private static string BuildHelperArguments(CheckUpgradeResp resp, bool forceUpdate)
    {
        const string downloadUrlKey = AppLang.AppConfigurationKey;
        const string fileMd5Key = AppLang.AppConfigurationKey_1;
        const string versionNameKey = AppLang.AppConfigurationKey_2;
        // forceUpdate and dlProxy are written through bool.ToString, so the helper sees True or
        // False, unquoted.
        const string forceUpdateKey = AppLang.AppConfigurationKey_3;
        const string tipsKey = AppLang.AppConfigurationKey_4;
        const string apiHostKey = AppLang.AppConfigurationKey_5;
        const string processCommandKey = AppLang.AppConfigurationKey_6;

        // The helper (VelraNo) reads an HttpDns on/off switch under this key, not a host.
        var dlProxy = HttpDnsManager.IsOpen;
        // A stored setting wins; when GetString yields null, the default command from
        // Constants.Upgrade is used.
        var command = App.GetService<LogicSettingService>()
            .GetString(AppLang.ProcessCommand, AppLang.ProcessCommandKey, null) ??
                      Constants.Upgrade.DefaultProcessCommand;
        // The command is sent as unpadded base64url so it stays one token: UTF-8 bytes, then
        // base64, then + to -, / to _, and trailing = removed. For example, ab? gives YWI/ and
        // then YWI_, and a gives YQ== and then YQ.
        var base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(command));
        var encodedCommand =
            base64.Replace('+', '-')
                .Replace('/', '_')
                .TrimEnd('=');

        // Each argument is key=value, compared by the helper exactly as it stands (no "--").
        return
            $"{versionNameKey}={QuoteArgument(resp.VersionName)} {tipsKey}={QuoteArgument(resp.Tips)} {downloadUrlKey}={QuoteArgument(resp.DownloadUrl)} {fileMd5Key}={QuoteArgument(resp.FileMd5)} {forceUpdateKey}={forceUpdate}  {apiHostKey}={dlProxy} {processCommandKey}={encodedCommand}";
    }

    /// <summary>
    /// Starts the helper without waiting for it to finish and returns an already completed task.
    /// True means the helper started or the refusal case below occurred; any other exception gives
    /// false.
    /// </summary>
    private Task<bool> StartUpgradeHelperAsync(string path, CheckUpgradeResp resp, bool forceUpdate)
    {
        try
        {
            var args = BuildHelperArguments(resp, forceUpdate);

            // .NET applies Verb only when UseShellExecute is true. The working directory is the
            // copied helper folder.
            var info = new ProcessStartInfo
            {
                FileName = path,
                UseShellExecute = true,
                Verb = AppLang.AppConfigurationKeyRunas,
                WorkingDirectory = Path.GetDirectoryName(path),
                Arguments = args,
            };

            var proc = new Process
            {
                EnableRaisingEvents = true,
                StartInfo = info,
            };
            Log.Information(AppLang.Start_0__Args___1_, path, args);
            proc.Start();
            proc.Refresh();
        }
        catch (Win32Exception e)
        {
            Log.Error(e, AppLang.Start_Upgrade_Helper_Failed());
            // Win32 error 1223 is ERROR_CANCELLED, raised when the user cancels the operation.
            // Returning true makes the caller exit normally rather than report a failed upgrade.
            if (e.NativeErrorCode == 1223)
            {
                Log.Information(AppLang.User_Refuses_To_Upgrade);
                return Task.FromResult(true);
            }

            return Task.FromResult(false);
        }
        catch (Exception e)
        {
            Log.Error(e, AppLang.Start_Upgrade_Helper_Failed());
            return Task.FromResult(false);
        }

        return Task.FromResult(true);
    }
}

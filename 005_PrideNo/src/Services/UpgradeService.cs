/*
 * Asks the engine client for the latest version data and compares it with the installed package's
 * version code to pick one upgrade path. A version below the minimum supported one is handled
 * first, by asking a common RPC service to run its own upgrade check. Otherwise a newer version
 * either is skipped, because a silent upgrade applies or that version was already shown, or it
 * opens the upgrade window through the shared MainUpgradeViewModel. After the window is shown, the
 * shown version is recorded in UserBehaviorProvider so later automatic checks skip it. A separate
 * handler offers a plugin download when the engine player is incompatible.
 */
using System;
using System.Threading.Tasks;
using Common;
using Common.Extensions;
using Common.Helpers;
using PrideNo.Gui.Views;
using PrideNo.Gui.ViewModels;
using Common.Utils;
using PrideNo.Helpers;
using PrideNo.Net;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Serilog;
using Windows.System;
using Common.Rpc;
using Common.Rpc.Interfaces;
using Common.Rpc.Models;
using Common.Interface;
using PrideNo.Utils;

namespace PrideNo.Services;



public class UpgradeService
{
    /// <summary>
    /// Returns true only when an upgrade was started, either the forced RPC path or the upgrade
    /// window. Every failure, skip and up-to-date case returns false. Passing menual as true turns
    /// off both skip rules and adds a success toast when nothing newer exists.
    /// </summary>
    public async Task<bool> CheckUpgrade(bool menual = false)
    {
        var response = await App.GetService<EngineClient>().CheckUpgrade();
        // A failed request ends the check with an error toast, so no version comparison runs on
        // missing data.
        if (!response.IsSuccess)
        {
            ToastsHelper.ShowMainError(response.ErrMsg);
            return false;
        }

        // This test runs before the newer-version test, so a forced upgrade wins even when a
        // silent upgrade would apply. Example: minimum 120 and installed 110 takes this path.
        if (response.Data.MinSupportedVersionCode > PackageUtils.VersionCode)
        {
            try
            {
                var client = await App.GetService<RpcClientPool>()
                    .ConnectToAsync<IGarneVioCommonService>(KeyUtils.GetStaticStr());
                // A null client still returns true. The call is capped at 10 seconds, and a
                // timeout or any other exception is logged and returns false.
                if (client != null) await client.CheckUpgrade().WithTimeoutAsync(TimeSpan.FromSeconds(10));
            }
            catch (Exception e)
            {
                Log.Error(e, KeyUtils.GetStaticStr());
                return false;
            }

            return true;
        }

        // Example for the silent skip below: server 130, required client 100, installed 105,
        // automatic check, support flag set; the window is not shown and the result is false.
        if (response.Data.VersionCode > PackageUtils.VersionCode)
        {
            //检查是否可以大版本静默更新
            if (response.Data.SupportSilentUpgrade &&
                !menual &&
                response.Data.SilentUpgradeRequiredClientVersion <= PackageUtils.VersionCode)
            {
                Log.Information(KeyUtils.GetLangStr("fd59fca8_7bde_4552_86db_23730481f601"));
                return false;
            }
            
            // Example: recorded 130 and server 130 on an automatic check skips the window, while
            // server 131 shows it.
            if (App.GetService<IUserBehaviorReader>().HasShownUpgradeVersion >= response.Data.VersionCode && !menual)
            {
                Log.Information(KeyUtils.GetLangStr("c094266f_c9a4_4cdd_92f2_0800987f63ef"), response.Data.VersionCode);
                return false;
            }
                
                //显示界面
            if (App.GetService<MainUpgradeViewModel>().UpgradeReady &&
                App.GetService<MainUpgradeViewModel>().SilentVersionInfo.VersionCode >= response.Data.VersionCode)
            {
                // A prepared silent package at least as new as the server version is shown as is.
                // This branch leaves VersionInfo unchanged and writes no shown-version record.
                App.GetService<MainWindow>().ShowUpgradeWindow();
            }
            else
            {
                var info = new UpgradeInformation
                {
                    VersionName = response.Data.VersionName,
                    VersionCode = response.Data.VersionCode,
                    VersionDescription = response.Data.Tips,
                };
                // The view model fields are set before ShowUpgradeWindow is called.
                App.GetService<MainUpgradeViewModel>().VersionInfo = info;
                App.GetService<MainUpgradeViewModel>().IsNormalUpgrade = true;
                App.GetService<MainWindow>().ShowUpgradeWindow();
                //保存更新显示记录
                App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasShownUpgradeVersion = response.Data.VersionCode;
            }

            return true;
        }
        else if (menual)
        {
            // This runs only for a manual check when the server version is not newer. The toast
            // puts the current VersionName between two localized strings.
            ToastsHelper.ShowMainSuccess($"{KeyUtils.GetLangStr("cf44e9ca_1c4e_4a42_bbe9_abc681e3f4cc")}{PackageUtils.VersionName}{KeyUtils.GetLangStr("672d1c00_902f_40bd_ad33_a73c21c869a4")}");
            return false;
        }

        return false;
    }

    public async Task OnEnginePlayerVersionIncompatible()
    {
        // This is a modal message dialog, 480 wide, with download as the primary button and close
        // as the secondary button.
        var result = await PrideNo.Utils.UIExtensions.ShowMessageDialogAsync(App.GetService<MainWindow>(), 
            KeyUtils.GetLangStr("Sorry_this_version_plugin_is_not_compatible_MSG"), 
            KeyUtils.GetLangStr("download_plugin_to_use_latest_functions"),
            true,
            null, false, KeyUtils.GetLangStr("download"),
            KeyUtils.GetLangStr("close"), 480);
        if (result == ContentDialogResult.Primary)
        {
            // The launch task is discarded, so the method returns without waiting for the browser
            // to open.
            _ = Launcher.LaunchUriAsync(new Uri(KeyUtils.GetLangStr("download_plugin_website")));
        }
    }
}

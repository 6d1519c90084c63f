using Common;
using Common.Helpers;
using Common.Models;
using Common.Rpc;
using Common.Rpc.Interfaces;
using Common.Rpc.Models;
using Common.Services;
using Common.Utils;
using Lang = Common.UI.Lang;
using PrideNo.Gui.Views;
using PrideNo.Gui.Views.Pages;
using PrideNo.Helpers;
using PrideNo.Models;
using PrideNo.Services;
using PrideNo.Utils;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Navigation;
using Serilog;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Windows.ApplicationModel.Core;
using Windows.Graphics;
using Windows.UI.Core;
using Windows.UI.Popups;
using WinRT.Interop;
using WinUIEx;
using Monitor = Common.Helpers.Monitor;
using static PrideNo.Services.MainRouterService;
using Point = Windows.Foundation.Point;

namespace PrideNo.Gui.Views;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// 清除数据 隐藏界面元素
    /// </summary>
    private async void ClearData()
    {
        // Each call advances a hidden tap counter; the eighth consecutive call resets it to zero
        // and opens the log-upload prompt, so taps 1–7 only navigate.
        clearDataViewIdx = clearDataViewIdx + 1;
        if (clearDataViewIdx == 8)
        {
            clearDataViewIdx = 0;
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
            var clearDataStr = await this.GetClearDataToken();
#else
            var clearDataStr = string.Empty;
#endif
            var result = await this.ShowMessageDialogAsync(Lang.MainWindow_ClearDataTitle,
                $"""
                {Lang.MainWindow_ClearDataMode}{PackageUtils.DevVersionName}{Lang.MainWindow_ClearDataEnv}{RuntimeUtils.Env}{Lang.MainWindow_ClearDataVersion}{PackageUtils.VersionCode}{Lang.MainWindow_ClearDataSign}
                {clearDataStr}
                """, true, primaryButtonText: Lang.Host_MessageBox_Yes);
            if (result == ContentDialogResult.Primary)
            {
                if (LoginHelper.IsLogin())
                {
                    await App.GetService<TraceReportService>().TriggerUploadUserLogsAsync();
                }
                else
                {
                    ToastsHelper.ShowMainError(Lang.MainWindow_ToLogin);
                }
            }
        }
        // Runs on every call, including after the dialog, so each tap still lands on the app
        // settings page.
        App.GetService<MainRouterService>().GotoAppSettingsPage();
    }

    #region Notification

    /// <summary>
    /// Main and quick notifications are mutually exclusive: opening one closes the other. Closing
    /// waits 300 ms first, and since the method is async void, callers do not wait for the close.
    /// </summary>
    private async void ToggleMainNotification(bool isOpen)
    {
        if (isOpen)
        {
            applyMainNotification.IsOpen = true;
            Log.Information("Notification opened");
            ToggleQuickNotification(false);
            return;
        }
        // A later open that arrives within this 300 ms is overridden when the delayed close sets
        // IsOpen back to false.
        await Task.Delay(300);
        applyMainNotification.IsOpen = false;
        Log.Information("Notification closed");
    }

    private async void ToggleQuickNotification(bool isOpen)
    {
        if (isOpen)
        {
            applyQuickNotification.IsOpen = true;
            Log.Information("Notification opened");
            ToggleMainNotification(false);
            return;
        }
        await Task.Delay(300);
        applyQuickNotification.IsOpen = false;
        Log.Information("Notification closed");
    }

    #endregion

    #region Wallpaper List

    /// <summary>
    /// 开始通过 rpc 使用插件
    /// </summary>
    private async Task UseWallpaperRpcStart(ApplyedInformation data, int wallpaperType)
    {
        await WindowHelper.ToggleDesktop();
        // Only one preview window is kept; a repeat call updates and refocuses it instead of
        // creating another.
        if (this.previewWindow != null)
        {
            this.previewWindow.UpdateApplyedWallpaper(data, wallpaperType);
            this.previewWindow.ActivateAndShowForeground();
        }
        else
        {
            this.previewWindow = new PreviewWindow(data, wallpaperType);
            this.previewWindow.Title = Lang.MainWindow_WallpaperPreview;
            this.previewWindow.SetIcon(@"Assets\icon.ico");
            // The Closed handler is attached once, at creation, so the reused window never gets a
            // second subscription.
            this.previewWindow.Closed += this.PreviewWindow_Closed;
            this.previewWindow.SetIsMaximizable(false);
            this.previewWindow.SetIsMinimizable(false);
            this.previewWindow.SetIsResizable(false);
            this.previewWindow.SetWindowSize(320, 204);
            var monitors = Monitor.All.ToArray();
            // With several monitors, the preview goes to the first monitor that is not the one
            // showing this window.
            if (monitors.Length > 1)
            {
                var currentMonitor = Monitor.FromWindow(WindowNative.GetWindowHandle(this), Common.Helpers.Monitor.MonitorFromWindowFlags.MONITOR_DEFAULTTONULL);
                var findMonitor = monitors.First(m => !m.Equals(currentMonitor));
                this.previewWindow.AppWindow.Move(new PointInt32(findMonitor.WorkingArea.X, findMonitor.WorkingArea.Y));
            }
            // Centering runs after the move, so the window centers on the monitor it was just
            // moved to.
            this.previewWindow.CenterOnScreen();
            this.previewWindow.ActivateAndShowForeground();
        }
    }

    private async Task ShowPluginInstallDialog()
    {
        await App.GetService<MainWindow>().ShowMessageDialogAsync(
            null,
            Lang.MainWindow_PluginNotInstalledMessage,
            true, Lang.MainWindow_TextSorry, false, null, Lang.MainWindow_TextOk, 480);
    }

    /// <summary>
    /// 开始应用壁纸
    /// </summary>
    /// <returns></returns>
    public async Task ApplyWallpaperSettings(bool isFirstInstall, bool showDialog, PluginInformation pluginInformation, bool force_upgrade, string repo_name)
    {
        // 检测插件是否已安装
        if (!App.GetService<PluginsManageService>().HasPluginInstalled(pluginInformation.PluginName))
        {

            // When showDialog is false, installation starts without asking.
            if (showDialog)
            {
                var result = await this.ShowMessageDialogAsync(
                Lang.MainWindow_PluginNotInstalledTitle,
                $"{pluginInformation.PluginDisplayName}进行当前壁纸设置，是否立即安装",
                true, primaryButtonText: Lang.MainWindow_ContinueInstall);
                if (result != ContentDialogResult.Primary)
                {
                    return;
                }
            }
            try
            {
                // 安装使用新插件
                IGarneVioCommonService? CommonService = await App.GetService<RpcClientPool>().ConnectToAsync<IGarneVioCommonService>("DdwpCommonRpcService");
                if (CommonService != null)
                {
                    // Unsubscribing before subscribing keeps a single handler when the pooled
                    // service instance is returned again on later applies.
                    CommonService.PluginUpgradeProgressChanged -= this.OnPluginUpgradeProgressChanged;
                    CommonService.PluginUpgradeProgressChanged += this.OnPluginUpgradeProgressChanged;
                    // On a 10-second timeout the result is null, and the Result access below then
                    // throws into the catch, which shows the generic failure toast.
                    var checkResult = await CommonService.CheckPluginUpgrade(pluginInformation).WithTimeoutAsync(TimeSpan.FromSeconds(10), (CheckPluginUpgradeResp)null);

                    // Success opens the upgrade page with a freshly reset view model, and the
                    // success event is tracked only after that dialog closes.
                    if (checkResult.Result)
                    {
                        App.GetService<Gui.ViewModels.PluginUpgradeViewModel>().Reset();
                        App.GetService<Gui.ViewModels.PluginUpgradeViewModel>().PluginInfo = pluginInformation;
                        await this.ShowPageDialogAsync(new PluginUpgradePage(), 640, 480);
                        App.GetService<SensorsReporter>().Track("PluginUpgradeSuccessful", "Term", (object)"InstallWhenApply");
                    }
                    else
                    {
                        // A server-provided error message is shown as a dialog; without one, a
                        // generic install-or-upgrade failure toast is used.
                        if (!string.IsNullOrEmpty(checkResult.ErrorMsg))
                        {
                            var result = await App.GetService<MainWindow>().ShowMessageDialogAsync(
                            Lang.MainWindow_TextSorry,
                            checkResult.ErrorMsg,
                            true, null, false, null, Lang.MainWindow_TextOk, 480);
                        }
                        else
                        {
                            ToastsHelper.ShowMainError($"{Lang.MainWindow_TextPlugin}{pluginInformation.PluginDisplayName}{Lang.MainWindow_TextInstallOrUpgradeFailure}");
                        }
                    }
                }
                else
                {
                    ToastsHelper.ShowMainError($"{Lang.MainWindow_TextPlugin}{pluginInformation.PluginDisplayName}{Lang.MainWindow_TextInstallOrUpgradeFailure}");
                }
            }
            catch (Exception ex)
            {
                Log.Error<Exception>(Lang.MainWindow_TextPluginInstallException, ex);
                ToastsHelper.ShowMainError($"{Lang.MainWindow_TextPlugin}{pluginInformation.PluginDisplayName}{Lang.MainWindow_TextInstallOrUpgradeFailure}");
            }
        }
        else
        {
            // On a first install while the launcher process is already running, the user must
            // confirm before the plugin is launched with its second argument set to true;
            // cancelling leaves PluginUpgradeReady unchanged.
            if (isFirstInstall && ProcessHelper.ProcessExists(pluginInformation.PluginLauncherProcessName))
            {
                var result = await App.GetService<MainWindow>().ShowMessageDialogAsync(
                Lang.MainWindow_WallpaperApplyTitle,
                Lang.MainWindow_WallpaperBlocker,
                true, null, false, Lang.MainWindow_ContinueInstall, "取消", 480);
                if (result != ContentDialogResult.Primary)
                {
                    return;
                }
                await this.TryLaunchPlugin(pluginInformation, false, repo_name, true);
                // On both the confirmed and the normal first-install paths, the pending upgrade
                // flag is cleared only after launching.
                App.GetService<Gui.ViewModels.MainUpgradeViewModel>().PluginUpgradeReady = false;
            }
            else
            {
                await this.TryLaunchPlugin(pluginInformation, false, repo_name, false);
                if (isFirstInstall)
                {
                    App.GetService<Gui.ViewModels.MainUpgradeViewModel>().PluginUpgradeReady = false;
                }
            }
        }
    }
    #endregion

}

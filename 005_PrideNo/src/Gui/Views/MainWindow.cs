using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using Windows.UI;
using CommunityToolkit.WinUI.Media;
using PrideNo.Helpers;
using PrideNo.Gui.Views.Pages;
using PrideNo.Gui.Views.Pages.Web;
using PrideNo.Models;
using PrideNo.Net;
using PrideNo.Services;
using PrideNo.Utils;
using Common;
using Common.Rpc;
using Common.Helpers;
using Common.Rpc.Interfaces;
using Common.Extensions;
using Common.Services;
using Common.UI.Helpers;
using Common.UI.Models;
using Common.UI.Services;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.Extensions.Hosting;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml.Input;
using Microsoft.Win32;
using Sentry;
using Serilog;
using CommunityToolkit.WinUI.Animations;

using Microsoft.Web.WebView2.Core;

namespace PrideNo.Gui.Views;

public sealed partial class MainWindow
{
    /// <summary>
    /// 在 UI 线程上创建页面栈.
    /// </summary>
    private async Task<PageStack> ObtainOrCreatedPageStack()
    {
        var pageAfterDelay = await ThreadPoolUtils.RunInUiThreadAsync(
            BuildCasualPageStack
        );
        return pageAfterDelay;
    }

    /// <summary>
    /// 展开输入面板并让输入框获得焦点.
    /// </summary>
    private async void ExpandInputPanel_OnClick(object sender, RoutedEventArgs e)
    {
        try
        {
            // Waits 150 ms before swapping the collapsed entry for the expanded panel; focus is
            // set only after the panel is visible.
            await Task.Delay(150);
            Utils.UIExtensions.Collapse(TheCollapsedEntry);
            TheExpandedPanel.Visibility = Visibility.Visible;
            TheInputBox.Focus(FocusState.Programmatic);
            App.GetService<SensorsReporter>().Track("input_panel_expanded", null);
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
            AfterInputPanelExpanded();
#endif
        }
        catch (Exception ex)
        {
            // This is an async void handler, so exceptions are logged here instead of escaping to
            // the UI thread.
            Log.Warning(ex, nameof(ExpandInputPanel_OnClick));
        }
    }

    /// <summary>
    /// 跳转到反馈页.
    /// </summary>
    private async void FeedbackBtn_OnClick(object sender, RoutedEventArgs e)
    {
        App.GetService<MainRouterService>().GotoFeedbackPage();
    }

#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
    /// <summary>
    /// 返回引擎所处的版本号和构建时间.
    /// </summary>
    /// <returns></returns>
    private async Task<string> GetEngineVersionInfo()
    {
        Log.Information(nameof(GetEngineVersionInfo));
        DescriptorInfo info = new();
        try
        {
            var rpcClient = App.GetService<RpcClientPool>();
            var rpcSer = await rpcClient.ConnectToAsync<ISceneEngineRpcService>(Constants.ApiTcpRpcPort);
            // A null service means the engine is not reachable on the RPC port; the default info
            // is kept rather than throwing.
            if (rpcSer is not null)
            {
                var infoJson = await rpcSer.GetEngineVersionInfo();
                info = infoJson.JsonToObject<DescriptorInfo>();
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, nameof(GetEngineVersionInfo));
        }
        // 裁剪构建名字的长度
        info.Built = info.Built.SafeSubstring(8, Constants.AppDateTimeFmt);
        return $"{info.Version}-{info.Built}";
    }

#endif

    /// <summary>
    /// 登录成功后进入生产模式
    /// </summary>
    private async void GotoProductPage(Dictionary<string, string> param)
    {
        // Navigation happens only after login succeeds; the navigation task is not awaited.
        if (await Helpers.LoginHelper.CheckAndTriggerLoginAsync(""))
        {
            _ = NavigateToPage(typeof(Pages.Web.ProductionPage), param);
        }
    }

    /// <summary>
    /// 打开本地导入流程.
    /// </summary>
    private async void LocalImportBtn_OnClick(object sender, RoutedEventArgs e)
    {
        App.GetService<SensorsReporter>().Track("local_import_clicked", null);
        await Helpers.LocalImportHelper.StartImportFlowAsync(null, "main_window");
    }

    /// <summary>
    /// 以附加参数启动自动合成插件.
    /// </summary>
    private async Task TryLaunchAutofillWallpaper(string args)
    {
        // An empty or null args gives exactly "--autofill"; otherwise the flag is appended after a
        // space, e.g. "-x" becomes "-x --autofill".
        if (string.IsNullOrEmpty(args))
        {
            args = "--autofill";
        }
        else
        {
            args += " --autofill";
        }

        await TryLaunchPlugin(
            new PluginInformation("fp-plugin", "Fp Plugin", "fp-plugin.exe", "1.0.0", args),
            false, "", true);
    }

    /// <summary>
    /// 启动插件进程, 失败时弹窗让用户选择反馈或重新安装.
    /// </summary>
    public async Task TryLaunchPlugin(PluginInformation plugin, bool useShellExec, string args, bool forceIfRunning)
    {
        // 需要登录的插件, 先登录并获取凭证
        if (plugin.PluginName.Equals("fp-plugin"))
        {
            // Login is checked before the availability check and the ticket request; if the user
            // does not log in, nothing is launched and no dialog is shown.
            if (!await Helpers.LoginHelper.CheckAndTriggerLoginAsync(""))
                return;
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
            if (!await CheckFpAvailableAsync())
                return;
#endif

            var ticketResp = await App.GetService<EngineClient>().GetFpTicket();
            // A failed response or an empty ticket both stop the launch with an error toast, since
            // the protected plugin cannot start without a ticket.
            if (!ticketResp.IsSuccess || string.IsNullOrEmpty(ticketResp.Data.Ticket))
            {
                ToastsHelper.ShowMainError("获取凭证失败: " + ticketResp.ErrMsg);
                return;
            }
            // For fp-plugin the caller's args are discarded: the launch line is rebuilt from the
            // plugin's default args plus the fetched ticket and the current user id, so anything
            // passed in, including the --autofill suffix, is not used here.
            args = plugin.PluginDefaultArgs + " --ticket=" + ticketResp.Data.Ticket
                + " --uid=" + GetCurrentUser().UserId;
        }

        var dict = new Dictionary<string, string>()
        {
            {
                TrackPropNames.Msg, TrackPropNames.MsgSource.WallpaperApply
            },
            {
                TrackPropNames.isCloseNewbieGuid, (!(SettingService.Settings.IsCloseNewbieGuide ?? false)).ToString()
            }
        };

        var sensors = App.GetService<SensorsReporter>();

        sensors.Track(TrackEventNames.ApplyWallpaper, TrackViewNames.Index, dict);

        var pluginsManage = App.GetService<PluginsManageService>();
        int code;
        try
        {
            code = await pluginsManage.LaunchPluginProcessAsync(plugin.PluginName, forceIfRunning, args);
        }
        catch (Exception e)
        {
            var dict2 = new Dictionary<string, string>()
            {
                {
                    TrackPropNames.EventValue, "false"
                },
                {
                    TrackPropNames.CrashCode, "-1"
                },
                {
                    TrackPropNames.CrashName, "PluginInitiatedActionFailed"
                },
                {
                    TrackPropNames.ErrorMessage, e.ToString()
                }
            };

            sensors.Track("ApiError", TrackViewNames.Index, dict2);

            throw;
        }
        if (code == 0)
        {
            ToastsHelper.ShowMainInfo(plugin.PluginDisplayName + " 已启动");
            return;
        }

        // Only code 0 counts as success; code 1 is reported as a start failure and every other
        // non-zero code as a runtime fault, with the same follow-up dialog.
        var message = code == 1
            ? plugin.PluginDisplayName + " 启动失败"
            : plugin.PluginDisplayName + " 运行异常";
        var result = await Utils.UIExtensions.ShowTripleMessageDialogAsync(App.GetService<MainWindow>(),
            message, "反馈问题", "重新安装", "取消", 148, 400);
        if (result == ContentDialogResult.Primary)
        {
            FeedbackBtn_OnClick(null, null);
        }
        else if (result == ContentDialogResult.Secondary)
        {
            pluginsManage.DeleteIfNotExist(plugin.PluginName);
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
            await ResponseForNewPluginInstalled(plugin);
#endif
            Log.Information("插件已移除, 等待重新安装");
        }
        else
        {
            // Cancelling still calls DeleteIfNotExist, as the reinstall branch does, just without
            // triggering the install response.
            pluginsManage.DeleteIfNotExist(plugin.PluginName);
            Log.Information("插件启动失败, 用户已取消");
        }
    }
}

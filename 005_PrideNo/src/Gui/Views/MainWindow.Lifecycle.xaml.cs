/*
 * Coordinates main-window work with out-of-process services over named-pipe RPC clients taken from
 * the shared RpcClientPool. It can push the current wallpaper to the lock screen, wait a bounded
 * time for launcher initialization, and detach the plugin upgrade progress handler.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Composition;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Composition.SystemBackdrops;
using WinUIEx;
using PrideNo.Gui.ViewModels;
using Common.Rpc;
using Common.Rpc.Interfaces;
using Common.Rpc.Models;
using Common.Services;
using Common.Utils;
using Serilog;
using System.Net.WebSockets;
using System.Collections.Concurrent;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.UI;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Win32;
using WallpaperRender.Interface;
using Windows.Graphics;
using Windows.System;
using Windows.UI.Popups;
using Common;
using WinUIEx.Messaging;
using Sentry;

namespace PrideNo.Gui.Views;

public sealed partial class MainWindow : Window
{
    #region  生命周期
    /// <summary>
    /// Callers cannot await this async void method, so any failure is caught and logged inside it.
    /// </summary>
    private async void TrySetLock(ApplyedInformation? currentApplied)
    {
        // With no applied wallpaper, or the setting turned off, nothing is done and no connection
        // is opened.
        if (currentApplied != null && App
                .GetService<IUserSettingsService>().Settings.LockScreenAutoWallpaper)
        {
            try
            {
                var client = await App.GetService<RpcClientPool>().ConnectToAsync<IWallpaperRpcService>(Common.Rpc.Constants.WallpaperServiceNamePipeName);
                // A null client means no connection was made, so the call is skipped; the
                // 10-second timeout caps the wait on the service.
                if (client != null) await client.SetWallpaperLockScreenAsync(currentApplied).WithTimeoutAsync(TimeSpan.FromSeconds(10));
            }
            catch (Exception e)
            {
                Log.Error(e, nameof(TrySetLock));
            }
        }
    }

    /// <summary>
    /// 锁屏完成加初始化完成
    /// </summary>
    public async Task StartCompletedAsync()
    {
        // Waits for the launcher initialization signal, but for at most 5 seconds.
        await _launcherInitTcs.Task.WithTimeoutAsync(TimeSpan.FromSeconds(5), false);
    }

    private async void CleanUpOptimizeMemory()
    {
        // The handler is removed only when the common service connection succeeds.
        var elbeLixManagementService = await App.GetService<RpcClientPool>().ConnectToAsync<IGarneVioCommonService>(EndpointHelper.GetDDWallpaperCommonPipeServer());
        if (elbeLixManagementService != null)
            elbeLixManagementService.PluginUpgradeProgressChanged -= OnPluginUpgradeProgressChanged;
    }
    #endregion
}

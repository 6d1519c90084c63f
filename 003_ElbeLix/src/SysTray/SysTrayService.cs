/*
 * Builds the native tray icon and routes each of its menu events to a handler. Most handlers first
 * send an analytics event through SensorsReporter, with the widget flag read fresh from the
 * registry. They then act: they reach or launch the UI process over RPC, flip and save the mute
 * setting and post an event, send a Win32 command to the desktop list view, toggle the widget,
 * exit, or bind a game account. InitializeTrayIcon must run before RefreshMuteStatus can work.
 * CloseTrayIcon releases the tray again.
 */
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Collections.Generic;
using Common;
using Common.Models;
using Common.Rpc;
using Common.Rpc.Interfaces;
using Common.Services;
using Common.UI.Events;
using Common.Helpers;
using ElbeLix.Services;
using ElbeLix.Services.ShareRecord;
using ElbeLix.Services.GameLogin;
using ElbeLix.Utils;
using Microsoft.Win32;
using Microsoft.Extensions.DependencyInjection;
using WallpaperRender.Interface;
using win32render;
using Serilog;
using System.Windows;

namespace ElbeLix.SysTray;

public partial class SysTrayService
{
    /// <summary>
    /// Set by InitializeTrayIcon and cleared by CloseTrayIcon. RefreshMuteStatus dereferences it
    /// with !, so calling it while the field is null throws a NullReferenceException, and its catch
    /// logs that.
    /// </summary>
    private NativeSystemTray? _systemTray;
    private const uint WmCommand = 0x0111; // WM_COMMAND
    private const int IdToggleDesktopIcons = 0x7402; // 切換桌面圖示

    [DllImport("user32.dll", SetLastError = true)]
    private static extern IntPtr FindWindow(string? sClassName, string? sAppName);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string? className, string? windowTitle);

    [DllImport("user32.dll")]
    private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// Searches two levels: first a child of parent with the Explorer class name, then that child's
    /// SysListView32 child. Returns IntPtr.Zero if either step finds nothing.
    /// </summary>
    private static IntPtr FindDesktopListView(IntPtr parent)
    {
        var defView = FindWindowEx(parent, IntPtr.Zero, UiConsts.ExplorerClassName, null);
        return defView == IntPtr.Zero ? IntPtr.Zero : FindWindowEx(defView, IntPtr.Zero, UiConsts.SysListView32ClassName, null);
    }

    public void InitializeTrayIcon()
    {
        _systemTray = new NativeSystemTray();
        // The lambdas drop sender and args because these handlers take no input; only the
        // game-login handler receives data, the account name.
        _systemTray.WindowEntry += (s, e) => OnWindowEntryClicked();
        _systemTray.WallpaperEntry += (s, e) => OnWallpaperEntryClicked();
        _systemTray.ShareWallpaperEntry += (s, e) => OnShareWallpaperEntryClicked();
        _systemTray.SettingsEntry += (s, e) => OnSettingsEntryClicked();
        _systemTray.MuteEntry += (s, e) => OnMuteEntryClicked();
        _systemTray.ToggleWidgetEntry += (s, e) => OnToggleWidgetEntryClicked();
        _systemTray.ToggleDesktopEntry += (s, e) => OnToggleDesktopEntryClicked();
        _systemTray.ExitEntry += (s, e) => OnExitEntryClicked();
        
        // 訂閱遊戲登入子選單點擊事件
        _systemTray.GameLoginSubItemClicked += OnGameLoginSubItemClicked;

        // Silent is assigned before CreateTryInBackground, so the mute entry starts from the saved
        // AudioSilent value.
        RefreshMuteStatus();
        _systemTray.CreateTryInBackground();
    }

    public void CloseTrayIcon()
    {
        // Dispose is followed by null, so a second call does nothing.
        if (_systemTray != null)
        {
            _systemTray.Dispose();
            _systemTray = null;
        }
    }

    private async void OnWindowEntryClicked()
    {
        var appArgs = new AppArgs
        {
            StartFrom = StartFrom.SystemTrayWindow
        };

        // 檢查現有UI進程是否存活，如果不存活則啟動新進程
        if (!await App.GetService<ProcessManager>().CheckUIProcessAlive(appArgs))
        {
            // With no live UI process, a new one is launched and the method returns without RPC;
            // activation happens only for a process that already exists.
            App.GetService<ProcessManager>().LaunchUIProcess(GetV("NM"));
            return;
        }

        // 確認UI進程存在，嘗試連接並激活主窗口
        try
        {
            // A null proxy from the pool means nothing to activate. RPC failures are logged and
            // not rethrown, because an async void handler has no caller to catch them.
            var uiRpcService = await App.GetService<RpcClientPool>()
                .ConnectToAsync<IUIRpcService>(RpcConstants.SERVICE_UNIQUE_ID_UI);
            if (uiRpcService != null)
            {
                await uiRpcService.ActivateMainWindow();
            }
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, GetV("gH"));
        }
    }

    public void RefreshMuteStatus()
    {
        try
        {
            var settingService = App.GetService<IUserSettingsService>();
            // 托盤里「静音」項的勾選狀態應當直接反映全局靜音狀態
            _systemTray!.Silent = settingService.Settings.AudioSilent;
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, GetV("gH"));
        }
    }

    private async void OnWallpaperEntryClicked()
    {
        try
        {
            // 先同步註冊表小工具狀態，確保上報值最新（避免沿用上次或默認值）
            App.GetService<SensorsReporter>().Track(EventDictionary.MACHINE_KEYWORD_CLICK, DataKeyDictionary.WIDGET, RefreshWidgetStatus());

            // The same DeepLink goes both into the liveness check and into
            // NavigateToPageByDeepLink. When the check returns false, this method takes no further
            // step, unlike the window entry, which launches a process.
            var appArgs = new AppArgs
            {
                DeepLink = UiConsts.DeepLinkSelect,
                StartFrom = StartFrom.SystemTrayWindow
            };

            // 檢查現有UI進程是否存活，如果存活則直接連接而不啟動新進程
            if (await App.GetService<ProcessManager>().CheckUIProcessAlive(appArgs))
            {
                // 確認UI進程存在，嘗試連接並導航
                try
                {
                    var uiRpcService = await App.GetService<RpcClientPool>()
                        .ConnectToAsync<IUIRpcService>(RpcConstants.SERVICE_UNIQUE_ID_UI);
                    if (uiRpcService != null)
                    {
                        await uiRpcService.NavigateToPageByDeepLink(UiConsts.DeepLinkSelect);
                    }
                }
                catch (Exception ex)
                {
                    // 如果導航失敗，記錄錯誤但不影響進程管理的重啟邏輯
                    Serilog.Log.Error(ex, GetV("gH"));
                }
            }
        }
        catch (Exception ex)
        {
            // 業務異常只記錄日誌，不顯示UI
            Serilog.Log.Error(ex, GetV("gH"));
        }
    }

    public bool RefreshWidgetStatus()
    {
        // Starts at true, so a missing value, a non-int value or a registry error all read as
        // widget open; only an int 0 gives false. For example, 0 gives false, 1 gives true, null
        // gives true and the string "0" gives true.
        var isWidgetOpen = true;
        try
        {
            var behaviorValue = RegistryHelper.GetBehaviorRegistryValue(UiConsts.RegistryBehaviorWidget);
            isWidgetOpen = behaviorValue is not int widget || widget != 0;
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, GetV("gH"));
        }

        return isWidgetOpen;
    }

    private void OnShareWallpaperEntryClicked()
    {
        // The ?. skips the call when the service resolves to null; this entry sends no analytics
        // event.
        App.GetService<ShareRecordVideoService>()?.StartShareRecord(GetV("kr"));
    }

    private async void OnSettingsEntryClicked()
    {
        try
        {
            // 使用統一的DeepLink數據字典
            var dict = new Dictionary<string, object?>();
            // The widget flag is re-read from the registry on each click just before Track, so
            // every event carries the current value.
            dict[DataKeyDictionary.WIDGET] = RefreshWidgetStatus();
            App.GetService<SensorsReporter>().Track(EventDictionary.SETTINGS_CLICK, dict);

            var appArgs = new AppArgs
            {
                DeepLink = UiConsts.DeepLinkSettings,
                StartFrom = StartFrom.SystemTrayWindow
            };

            // 檢查現有UI進程是否存活，如果存活則直接連接而不啟動新進程
            if (await App.GetService<ProcessManager>().CheckUIProcessAlive(appArgs))
            {
                // 確認UI進程存在，嘗試連接並導航到設置頁面
                try
                {
                    var uiRpcService = await App.GetService<RpcClientPool>()
                        .ConnectToAsync<IUIRpcService>(RpcConstants.SERVICE_UNIQUE_ID_UI);
                    if (uiRpcService != null)
                    {
                        // 使用DeepLink導航到設置頁面
                        await uiRpcService.NavigateToPageByDeepLink(UiConsts.DeepLinkSettings);
                    }
                }
                catch (Exception ex)
                {
                    // 如果導航失敗，記錄錯誤但不影響進程管理的重啟邏輯
                    Serilog.Log.Error(ex, GetV("gH"));
                }
            }
        }
        catch (Exception ex)
        {
            // 業務異常只記錄日誌，不顯示UI
            Serilog.Log.Error(ex, GetV("gH"));
        }
    }

    private async void OnMuteEntryClicked()
    {
        try
        {
            var settingService = App.GetService<IUserSettingsService>();
            
            var dict = new Dictionary<string, object?>();
            dict[DataKeyDictionary.WIDGET] = RefreshWidgetStatus();
            // SWITCH records the state before the toggle below: currently silent gives
            // OFF_LOWERCASE, not silent gives ON.
            dict[DataKeyDictionary.SWITCH] = settingService.Settings.AudioSilent ? DataKeyDictionary.OFF_LOWERCASE : DataKeyDictionary.ON;
            App.GetService<SensorsReporter>().Track(EventDictionary.MUTE_SYSTEM_TRAY_CLICK, dict);

            // 直接切換靜音狀態，更新壁紙設置
            settingService.Settings.AudioSilent = !settingService.Settings.AudioSilent;
            // The in-memory value is flipped before Save and before the event is posted, so any
            // reader of Settings after this point sees the new state. This method leaves
            // _systemTray.Silent as it is; RefreshMuteStatus copies AudioSilent into it.
            settingService.Save<WallpaperRender.Models.ISettingsModel>();

            // 發送靜音事件到 WebView 更新首頁按鈕狀態
            var eventBusService = App.GetService<EventBusService>();
            eventBusService.PostEvent(new AudioMuteStatusChangedEvent(true), true); // true 表示全局静音狀態
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, GetV("gH"));
        }
    }

    private void OnToggleDesktopEntryClicked()
    {
        try
        {
            // 發送消息給explorer窗口：WM_COMMAND + 切換桌面圖示 (0x7402)
            var folderViewHwnd = IntPtr.Zero;
            
            // 先嘗試直接查找
            var workerWHandle = FindWindow(UiConsts.ExplorerClassName, null);
            // First attempt: a top-level window with the Explorer class name, whose SysListView32
            // child is looked up directly, without FindDesktopListView's intermediate step.
            if (workerWHandle != IntPtr.Zero)
            {
                folderViewHwnd = FindWindowEx(workerWHandle, IntPtr.Zero, UiConsts.SysListView32ClassName, null);
            }
            
            // 如果沒找到，嘗試查找所有Progman窗口
            if (folderViewHwnd == IntPtr.Zero)
            {
                // Walks the top-level Progman windows one at a time. Each FindWindowEx call starts
                // after the previous hwnd, the first after IntPtr.Zero. The loop stops once a list
                // view is found or FindWindowEx returns IntPtr.Zero because no further window
                // matches.
                var hwnd = IntPtr.Zero;
                do
                {
                    hwnd = FindWindowEx(IntPtr.Zero, hwnd, UiConsts.ProgmanClassName, null);
                    if (hwnd != IntPtr.Zero)
                    {
                        folderViewHwnd = FindDesktopListView(hwnd);
                    }
                } while (folderViewHwnd == IntPtr.Zero && hwnd != IntPtr.Zero);
            }

            // The SendMessage result is ignored; only whether a target window was found decides
            // which log line is written.
            if (folderViewHwnd != IntPtr.Zero)
            {
                // 发送 WM_COMMAND + 切換桌面圖示 (0x7402)
                SendMessage(folderViewHwnd, WmCommand, (IntPtr)IdToggleDesktopIcons, IntPtr.Zero);
                Serilog.Log.Information(GetV("gI"));
            }
            else
            {
                Serilog.Log.Warning(GetV("gJ"));
            }
        }
        catch (System.Exception)
        {
        }
    }

    private void OnToggleWidgetEntryClicked()
    {
        // Widget visibility is held by DesktopWidgetService; this class keeps no widget state of
        // its own.
        var widgetService = App.GetService<DesktopWidgetService>();
        widgetService.ToggleVisible();
    }

    private void OnExitEntryClicked()
    {
        // Track runs first, then the widget icon is hidden, then the app exits, so the quit event
        // is sent before shutdown begins.
        var dicts = new Dictionary<string, object?>();
        // 使用註冊表裡的小工具顯示狀態
        dicts[DataKeyDictionary.WIDGET] = RefreshWidgetStatus();
        App.GetService<SensorsReporter>().Track(EventDictionary.QUIT_SYSTEM_TRAY_CLICK, dicts);

        // The ?. lets exit proceed even when the widget service resolves to null.
        App.GetService<DesktopWidgetService>()?.HideIconOnly();

        // 退出應用程序
        App.ExitApplication();
    }


    /// <summary>
    /// 處理遊戲登入子選單點擊事件
    /// </summary>
    private async void OnGameLoginSubItemClicked(string accountName)
    {
        try
        {
            var dict = new Dictionary<string, object?>();
            dict[DataKeyDictionary.WIDGET] = RefreshWidgetStatus();
            // The same account name goes into the analytics event, the binding call and the log
            // line.
            dict[DataKeyDictionary.SS_GAME_LOGIN_ID] = accountName;
            App.GetService<SensorsReporter>().Track(EventDictionary.SYSTEM_TRAY_GAME_LOGIN_CLICK, dict);

            var gameAccountService = App.GetService<GameAccountService>();
            // A null service skips binding, yet the information log below is still written with
            // accountName as its structured argument.
            if (gameAccountService != null)
            {
                await gameAccountService.EnsureBoundAsync(accountName);
            }
            Serilog.Log.Information(GetV("kY"), accountName);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, GetV("kZ"));
        }
    }
}

/*
 * Opens the wallpaper property settings window once a wallpaper window can take it, and pushes
 * frame-rate settings to the wallpaper and scene engine services over RPC. Readiness callbacks
 * record each window in one of two lists, data-ready or UI-ready. A show request checks those
 * lists first, then asks the scene engine. If the window is not ready yet, the request is parked
 * in shared static state. The next matching readiness callback within the time limit then opens
 * the window.
 */
using Common.Rpc;
using Common.Rpc.Interfaces;
using PrideNo.Services;
using Serilog;
using Common.Rpc.Models;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using PrideNo.Gui.Views;
using PrideNo.Events;
using Common;
using Constants = Common.Rpc.Constants;
using Common.Extensions;
using Common.Utils;
using Common.Helpers;
using Common.Interface;
using System.Collections.Generic;
using System;

namespace PrideNo.Helpers;

public static class WallpaperPropertyHelper
{
    /// <summary>
    /// Pending show request, set when the target window was not ready yet; it is cleared whenever a
    /// window is actually shown.
    /// </summary>
    private static UserPropertyConfig? config = null;
    /// <summary>
    /// Window the property window was last opened for; it is set to null while a request is parked,
    /// so a later UI-ready callback for that window uses the pending branch instead of posting an
    /// event.
    /// </summary>
    private static string? lastWindow = null;
    /// <summary>
    /// Stamp taken when the request was parked. Readiness callbacks act on it only while
    /// TimeUtils.TimeStamp() minus this is at most 60 * 1000.
    /// </summary>
    private static long lastTimeStamp = 0;
    /// <summary>
    /// Holds fromPreview of the parked request; when true, the desktop toggle is skipped on
    /// delivery.
    /// </summary>
    private static bool showDesktop = false;
    private static List<string> dataReadyWindows = [];
    private static List<string> uiReadyWindows = [];

    /// <summary>
    /// The SetDataReady and SetUIReady pair keep a window in at most one list: each adds to its own
    /// list and removes from the other.
    /// </summary>
    public static async void SetDataReady(string window)
    {
        if (!dataReadyWindows.Contains(window)) dataReadyWindows.Add(window);
        uiReadyWindows.Remove(window);
        // Example: a request parked at stamp 1,000,000 is delivered by a callback at 1,050,000
        // (difference 50,000), but not by one at 1,070,000 (70,000 > 60,000).
        if (config != null && config.ApplyedWallpaper.Window == window && TimeUtils.TimeStamp() - lastTimeStamp <= 60 * 1000)
        {
            // The request is copied and the shared state cleared before the await, so a callback
            // arriving during ToggleDesktop finds config null and cannot open a second window.
            var currentConfig = config;
            lastWindow = window;
            config = null;
            lastTimeStamp = 0;
            if (!showDesktop)
            {
                await WindowHelper.ToggleDesktop();
            }
            App.GetService<MainWindow>().ShowPropertiesConfigWindow(currentConfig.ApplyedWallpaper, currentConfig.Title, fromUiReady: false, fromEditor: false, auto: false);
        }
        // Reset on every callback, matched or not, so a stale preview flag does not carry over to
        // a later request.
        showDesktop = false;
    }

    public static async void SetUIReady(string window)
    {
        dataReadyWindows.Remove(window); 
        if (!uiReadyWindows.Contains(window)) uiReadyWindows.Add(window);
        // The window was already opened for this wallpaper, so it only receives a UI-ready event
        // instead of being reopened.
        if (lastWindow == window)
        {
            App.GetService<EventBusService>().PostEvent(new WallpaperUserPropertiesUiReadyEvent { Window = window }, false);
        }
        else if (config != null && config.ApplyedWallpaper.Window == window && TimeUtils.TimeStamp() - lastTimeStamp <= 60 * 1000)
        {
            var currentConfig = config;
            lastWindow = window;
            config = null;
            lastTimeStamp = 0;
            if (!showDesktop)
            {
                await WindowHelper.ToggleDesktop();
            }
            App.GetService<MainWindow>().ShowPropertiesConfigWindow(currentConfig.ApplyedWallpaper, currentConfig.Title, fromUiReady: true, fromEditor: false, auto: false);
        }
        showDesktop = false;
    }

    /// <summary>
    /// Drops the window's readiness so later requests query the engine again; a parked request is
    /// left untouched.
    /// </summary>
    public static void Disconnect(string window)
    {
        dataReadyWindows.Remove(window);
        uiReadyWindows.Remove(window);
    }

    public static void DisconnectAll()
    {
        dataReadyWindows.Clear();
        uiReadyWindows.Clear();
    }

    [SuppressMessage("Design", "CA1031:不捕获常规异常类型", Justification = "尝试调用退出后，无论成功还是失败都不影响主流程")]
    public static async void ConfigConnectedEngineServer(int fps)
    {
        Log.Information("[客户端] <UI准备就绪> 取消倒计时自动退出尝试调用");
        try
        {
            // Stays empty when the service is unreachable or returns nothing, and then the loop
            // below sends nothing to the scene engine.
            var apply = new List<ApplyedInformation>() { };
            var entry = await App.GetService<RpcClientPool>().ConnectToAsync<IWallpaperRpcService>(Constants.AppName);
            if (entry != null)
            {
                // Bounded to 2 seconds so an unresponsive service ends in the catch below instead
                // of hanging.
                var ret = await entry.GetUsedWallpapers().WithTimeoutAsync(TimeSpan.FromSeconds(2));
                if (!ret.IsNullOrEmpty())
                {
                    apply.InsertRange(0, ret);
                }
            }
            // The scene engine fps call is repeated once per used wallpaper, each time with an
            // empty string as the first argument.
            foreach (var item in apply)
            {
                {
                    var extraSceneEntry = await App.GetService<RpcClientPool>().ConnectToAsync<ISceneEngineRpcService>(Constants.EngineExName);
                    if (extraSceneEntry != null)
                    {
                        await extraSceneEntry.SetUserEngineConfig(string.Empty, fps);
                    }
                }
            }

            // The web wallpaper fps is sent whether or not any used wallpapers were found.
            var webentry = await App.GetService<RpcClientPool>().ConnectToAsync<IWallpaperRpcService>(Constants.AppName);
            if (webentry != null)
            {
                await webentry.SetWebWallpaperFps(fps).WithTimeoutAsync(TimeSpan.FromSeconds(2));
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "[客户端] <UI准备就绪> 尝试调用退出通知场景出现异常。");
        }
    }

    /// <summary>
    /// Tries each route in order and uses the first one that applies: web-format wallpapers, the
    /// local UI-ready list, the local data-ready list, the engine's UI-ready answer, and the
    /// engine's data-ready answer. Otherwise the request is parked for SetDataReady or SetUIReady.
    /// fromPreview skips the desktop toggle, and fromUiReady is true only on the web and UI-ready
    /// routes.
    /// </summary>
    public static async Task TryShowPropertyConfigWindow(ApplyedInformation applyedWallpaper, bool fromPreview = false, bool fromEditor = false, bool auto = false)
    {
        if (applyedWallpaper == null)
        {
            return;
        }
        try
        {
            // The title passed to the settings window is the main window's current page, or empty
            // when there is none.
            var stack = App.GetService<MainWindow>().DumpPage();
            var title = string.Empty;
            if (!stack.CurrentPage.IsNullOrEmpty())
            {
                title = stack.CurrentPage;
            }
            Log.Information("[客户端] <触发属性设置> 开始检测尝试修改属性的条件");


            // 天啊还得检查状态
            if (applyedWallpaper.Format.IsWebWallpaperType())
            {
                // Web wallpapers are shown at once, without checking any readiness state.
                Log.Information("[客户端] <触发属性设置> 触发尝试: 网页壁纸格式");
                if (!fromPreview)
                {
                    await WindowHelper.ToggleDesktop();
                }
                App.GetService<MainWindow>().ShowPropertiesConfigWindow(applyedWallpaper, title, fromUiReady: true, fromEditor: fromEditor, auto: auto);
                lastWindow = applyedWallpaper.Window;
                config = null;
                lastTimeStamp = 0;
                showDesktop = false;
            }
            else if (uiReadyWindows.Contains(applyedWallpaper.Window))
            {
                Log.Information("[客户端] <触发属性设置> 触发尝试: UI已完成初始化");
                if (!fromPreview)
                {
                    await WindowHelper.ToggleDesktop();
                }
                App.GetService<MainWindow>().ShowPropertiesConfigWindow(applyedWallpaper, title, fromUiReady: true, fromEditor: fromEditor, auto: auto);
                lastWindow = applyedWallpaper.Window;
                config = null;
                lastTimeStamp = 0;
                showDesktop = false;
            }
            else if (dataReadyWindows.Contains(applyedWallpaper.Window))
            {
                Log.Information("[客户端] <触发属性设置> 触发尝试: 数据已读取完成");
                if (!fromPreview)
                {
                    await WindowHelper.ToggleDesktop();
                }
                App.GetService<MainWindow>().ShowPropertiesConfigWindow(applyedWallpaper, title, fromUiReady: false, fromEditor: fromEditor, auto: auto);
                lastWindow = applyedWallpaper.Window;
                config = null;
                lastTimeStamp = 0;
                showDesktop = false;
            }
            else
            {
                try
                {
                    // Reached only when neither local list knows the window, e.g. after Disconnect
                    // or before any callback.
                    var server = await App.GetService<RpcClientPool>().ConnectToAsync<ISceneEngineRpcService>(Constants.EngineExName);
                    if (server != null)
                    {
                        Log.Information("[客户端] <触发属性设置> 开始检测尝试修改属性的条件");
                        if (await server.IsUiReady(applyedWallpaper.Window))
                        {
                            Log.Information("[客户端] <触发属性设置> 触发尝试: UI已完成初始化");
                            if (!fromPreview)
                            {
                                await WindowHelper.ToggleDesktop();
                            }
                            App.GetService<MainWindow>().ShowPropertiesConfigWindow(applyedWallpaper, title, fromUiReady: true, fromEditor: fromEditor, auto: auto);
                            lastWindow = applyedWallpaper.Window;
                            config = null;
                            lastTimeStamp = 0;
                            showDesktop = false;
                        }
                        else if (await server.IsDataReady(applyedWallpaper.Window))
                        {
                            Log.Information("[客户端] <触发属性设置> 触发尝试: 数据已读取完成");

                            if (!fromPreview)
                            {
                                await WindowHelper.ToggleDesktop();
                            }

                            App.GetService<MainWindow>().ShowPropertiesConfigWindow(applyedWallpaper, title, fromUiReady: false, fromEditor: fromEditor, auto: auto);
                            lastWindow = applyedWallpaper.Window;
                            config = null;
                            lastTimeStamp = 0;
                            showDesktop = false;
                        }
                        else
                        {
                            Log.Information("[客户端] <触发属性设置设置> 刷新场景");

                            // Neither ready state is reported yet, so the request waits in config
                            // for a readiness callback within the time limit.
                            config = new()
                            {
                                ApplyedWallpaper = applyedWallpaper,
                                Title = title
                            };

                            lastTimeStamp = TimeUtils.TimeStamp();
                            lastWindow = null;
                            showDesktop = fromPreview;
                        }
                    }
                    else
                    {
                        Log.Information("[客户端] <触发属性设置> 场景尚未创建");
                        // No engine connection, so the request is parked the same way.
                        config = new()
                        {
                            ApplyedWallpaper = applyedWallpaper,
                            Title = title
                        };

                        lastTimeStamp = TimeUtils.TimeStamp();
                        lastWindow = null;
                        showDesktop = fromPreview;
                    }
                }
                catch
                {
                }
            }

            // Set after every route, including a parked or failed engine query, since the inner
            // catch swallows RPC errors.
            App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasConfigWallpaperProperty = true;
        }
        catch (Exception e)
        {
            Log.Error(e, "[客户端] <触发属性设置> 发生异常。");
        }
    }

    /// <summary>
    /// Checks the local UI-ready list first and asks the scene engine only on a miss. The result is
    /// false when there is no engine connection or the call throws; the data-ready list is not
    /// consulted.
    /// </summary>
    public async static Task<bool> IsUIReady(string id)
    {
        if (uiReadyWindows.Contains(id))
        {
            return true;
        }

        try
        {
            var server = await App.GetService<RpcClientPool>().ConnectToAsync<ISceneEngineRpcService>(Constants.EngineExName);
            if (server != null)
            {
                Log.Information("[客户端] <检查UI> 尝试检查场景是否有设置面板。");
                return await server.IsUiReady(id);
            }
            else
            {
                Log.Information("[客户端] <检查UI> 场景尚未创建。");
            }
        }
        catch
        {
        }
        return false;
    }
}

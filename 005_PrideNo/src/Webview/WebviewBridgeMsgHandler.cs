/*
 * Two-way message bridge between a WebView page and the app. Incoming JSON arrives through
 * NoticeJsMsg and is parsed by CallHandler(string). A message with a responseId resolves a pending
 * callback in mCallbackMap. Any other message is dispatched by handlerName, first to the built-in
 * handlers filled in the constructor and then to handlers added through RegisterHandler, with a
 * reply callback that wraps the result as a response message. Outgoing calls go through
 * CallHandler(name, data, callback), which stores the callback under a fresh id. HandlerMsgToJs
 * then serializes the message into script text and runs it through mWebview.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using PrideNo.Gui.ViewModels;
using PrideNo.Gui.Views;
using PrideNo.Helpers;
using PrideNo.Models;
using static PrideNo.Models.WebviewBridgeModel;
using PrideNo.Services;
using PrideNo.Utils;
using Common.Extensions;
using Common.Interface;
using Common.Models;
using Common.Net;
using Common.Services;
using Newtonsoft.Json;
using Resources;
using Serilog;
using UserBehaviorProvider = PrideNo.Services.UserBehaviorProvider;

namespace PrideNo.Webview;
using StringTable = Resources.StringTable;

/// <summary>
/// 基于webview2的js通信连接处理
/// 这些方法一般都是对应的 js-api
/// </summary>
public class WebviewBridgeMsgHandler : IBridgeDelegate
{
    //应用可处理的 JS-API
    public const string WallpaperPreviewMethod = "wallpaper.preview";
    public const string WallpaperPropertyMethod = "wallpaper.property";
    public const string WallpaperSetDesktop = "wallpaper.setdesktop";
    public const string WallpaperAppendToCarouselList = "wallpaper.appendtocarousellist";
    public const string WallpaperSetscreensaver = "wallpaper.setscreensaver";
    public const string WallpaperBuyFinished = "wallpaper.buyfinished";
    public const string WallpaperPickFile = "wallpaper.pickfile";
    public const string WallpaperPropertiesPickFile = "wallpaper.properties.pickfile";
    public const string WallpaperDownloadAll = "wallpaper.download.all";
    public const string WallpaperDownloadCancel = "wallpaper.download.cancel";
    public const string WallpaperPackageFile = "wallpaper.packagefile";
    public const string WallpaperResolutionUpdate = "wallpaper.resolution";
    public const string WallpaperInnerNavigate = "wallpaper.inner.navigate";
    public const string WallpaperHarmonizationGenerate = "wallpaper.harmonization.generate";
    public const string WallpaperHarmonizationQuery = "wallpaper.harmonization.query";
    public const string WallpaperHarmonizationCurrent = "wallpaper.harmonization.current";
    public const string WallpaperHarmonizationStatusChanged = "wallpaper.harmonization.statuschanged";
    public const string UserLoginAsyncMethod = "user.loginasync";
    public const string UserTokenMethod = "user.token";
    public const string UserInfoMethod = "user.info";
    public const string VisitorTokenMethod = "visitor.token";
    public const string CommonError = "common.error";
    public const string CommonToast = "common.toast";
    public const string CommonDialog = "common.dialog";
    public const string CommonClose = "common.close";
    public const string CommonDevice = "common.device";
    public const string CommonRealTimeDevice = "common.realtime.device";
    public const string CommonPageHistory = "common.pagehistory";
    public const string CommonSharePage = "common.sharepage";
    public const string CommonEnginePlayerVersionIncompatible = "common.engineplayer.incompatible";
    public const string CommonPickFile = "common.pickfile";
    public const string CommonPickFolder = "common.pickfolder";
    public const string CommonPath2Webview = "common.path2webview";
    public const string CommonRoute = "common.route";
    public const string CommonLog = "common.log";
    public const string UploadFile = "upload.pickfile";
    public const string UploadImage = "upload.pickimage";
    public const string EditorLaunch = "editor.launch";
    public const string SettingLoad = "app.setting.loadsettings";
    public const string SettingUpdate = "app.setting.updatesetting";
    public const string SettingPickSaveDir = "app.setting.picksavedir";
    public const string SettingGetDirSpace = "app.setting.getdirspace";
    public const string SettingCheckUpgrade = "app.setting.checkupgrade";
    public const string SettingCheckEditorUpgrade = "app.setting.checkeditorupgrade";
    public const string SettingConfigScreenSaver = "app.setting.configscreensaver";
    public const string DialogContent = "dialog.content";
    public const string DialogSetSize = "dialog.setsize";
    public const string DialogConfirmOk = "dialog.confirm.ok";
    public const string DialogConfirmCancel = "dialog.confirm.cancel";
    public const string DialogConfirmNotify = "dialog.confirm.notify";
    public const string ReporterInfo = "reporter.info";
    public const string JMLogin = "jimu_login";
    public const string JMDeeplink = "jimu_deeplink";
    public const string JMSwitchLogin = "jimu_switch_login";
    public const string JMShare = "jimu_share";
    public const string WallpaperPackaging = "wallpaper.packaging";
    public const string WallpaperDownloadNotify = "wallpaper.download.notify";
    public const string WallpaperExtractNotify = "wallpaper.extract.notify";

    //传递给WebView的方法
    public const string UserInfoChangedMethod = "user.infochanged";
    public const string UserTokenChangedMethod = "user.tokenchanged";
    public const string PluginVersionChangedMethod = "plugin.versionchanged";
    public const string PageCanClose = "page.canclose";
    public const string AudioSilentChangedMethod = "settings.audiostatuschanged";
    public const string DesktopWidgetVisibleChangedMethod = "settings.desktopwidgetvisiblechanged";
    public const string DesktopWidgetVisibleUpdate = "app.setting.updatewidgetvisible";
    public const string ShowResolutionTips = "resolution.tips.show";

    //webview
    private IWebviewBridgeMsgHandler mWebview;

    /// <summary>
    /// Built-in handlers, keyed by names from the string table and filled once in the constructor.
    /// Dispatch checks this map before mInjectHandlers, so a built-in name wins over an injected
    /// handler of the same name.
    /// </summary>
    private Dictionary<string, BridgeHandler> mJavascriptHandlers = new Dictionary<string, BridgeHandler>();

    //injectHandler
    private Dictionary<string, BridgeHandler> mInjectHandlers = new Dictionary<string, BridgeHandler>();
    /// <summary>
    /// Callbacks waiting for a JS reply, keyed by the callbackId sent out. An entry is removed only
    /// when a matching responseId arrives or when Release clears the map.
    /// </summary>
    private Dictionary<string, BridgeCallback> mCallbackMap = new Dictionary<string, BridgeCallback>();

    /// <summary>
    /// Dictionary.Add throws ArgumentException on a duplicate key, so every string-table key used
    /// below must be distinct or construction fails.
    /// </summary>
    public WebviewBridgeMsgHandler(IWebviewBridgeMsgHandler handler)
    {
        mWebview = handler;

        mJavascriptHandlers.Add(StringTable.GetString2535(), HasRegisterHandler);
        mJavascriptHandlers.Add(StringTable.GetString2536(), ResolutionUpdate);
        mJavascriptHandlers.Add(StringTable.GetString2537(), UserLoginAsync);
        mJavascriptHandlers.Add(StringTable.GetString2538(), GetUserToken);
        mJavascriptHandlers.Add(StringTable.GetString2539(), GetUserInfo);
        // Replies with the serialized VisitorInfo from UserViewModel; if the request carried no
        // callbackId, f is null and nothing is sent.
        mJavascriptHandlers.Add(StringTable.GetString2540(), (e, f) =>
        {
            // 兼容方案：返回当前访客信息
            var visitor = App.GetService<UserViewModel>().VisitorInfo;
            f?.Invoke(visitor.JsonStringify());
        });
        mJavascriptHandlers.Add(StringTable.GetString2541(), GetDeviceInfo);
        mJavascriptHandlers.Add(StringTable.GetString2542(), GetRealtimeDeviceInfo);
        // Token-error report. It parses the payload as CommonError on the UI thread and logs out
        // only if the code is CODE_TOKEN_INVALID, a user is logged in and the reported token
        // matches the current one. It then shows the Chinese error text and calls
        // CheckAndTriggerLogin. This handler never invokes f, so JS gets no reply.
        mJavascriptHandlers.Add(StringTable.GetString2543(), (e, f) =>
        {
            try
            {
                ThreadPoolUtils.RunInUiThread(() =>
                {
                    var model = e.JsonToObject<PrideNo.Models.WebviewBridgeModel.CommonError>();
                    if (model.ErrorCode == ApiErrors.CODE_TOKEN_INVALID && LoginHelper.IsLogin())
                    {
                        // 添加额外条件避免重复弹窗
                        if (model.Token ==
                            LoginHelper.getLoginToken()) // 只有当错误token与当前token一致时才触发登出
                        {
                            ToastsHelper.ShowMainError(model.ErrorMsgCn);
                            LoginHelper.Logout();

                            LoginHelper.CheckAndTriggerLogin();
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                Log.Error(ex, StringTable.GetString2551());
            }
        });
        mJavascriptHandlers.Add(StringTable.GetString2544(), GetPageHistory);
        mJavascriptHandlers.Add(StringTable.GetString2545(), ShareWebViewPage);
        // Replies true right away; the upgrade-service notification is only queued to the UI
        // thread and may not have run yet.
        mJavascriptHandlers.Add(StringTable.GetString2546(), (e, f) =>
        {
            ThreadPoolUtils.RunInUiThread(() =>
            {
                App.GetService<UpgradeService>().OnEnginePlayerVersionIncompatible();
            });
            f?.Invoke(StringPool.TrueString);
        });
        mJavascriptHandlers.Add(StringTable.GetString2547(), HandleWebviewLog);
        // Replies with all reporter properties from SensorsReporter serialized as JSON.
        mJavascriptHandlers.Add(StringTable.GetString2548(), (e, f) =>
        {
            var properties = App.GetService<SensorsReporter>().AllProperties();
            f?.Invoke(properties.JsonStringify());
        });
    }

    /// <summary>
    /// 处理来自WebView的日志信息
    /// </summary>
    /// <param name="message">日志消息内容</param>
    /// <param name="callback">回调函数</param>
    private void HandleWebviewLog(string message, BridgeCallback callback)
    {
        // Writes the page's log text through Serilog as a template argument; the callback is not
        // invoked, so a JS caller expecting a reply gets none.
        try
        {
            Log.Information(StringTable.GetString2549(), message);
        }
        catch (Exception ex)
        {
            Log.Error(ex, StringTable.GetString2550());
        }
    }

    /// <summary>
    /// The incoming data is treated as a handler name, not as a payload. A name present in either
    /// the built-in or the injected map yields TrueString, and anything else yields FalseString.
    /// </summary>
    private void HasRegisterHandler(string method, BridgeCallback callback)
    {
        if (mJavascriptHandlers.ContainsKey(method) || mInjectHandlers.ContainsKey(method))
        {
            if (callback != null)
            {
                callback.Invoke(StringPool.TrueString);
            }
        }
        else
        {
            if (callback != null)
            {
                callback.Invoke(StringPool.FalseString);
            }
        }
    }

    /// <summary>
    /// Deserializes a wallpaper/resolution pair and stores it as the preference through the static
    /// UserBehaviorProvider method. A parse or update failure is only logged, and the finally block
    /// always sends the same fixed reply string, so JS cannot tell success from failure.
    /// </summary>
    public async void ResolutionUpdate(string message, BridgeCallback callback)
    {
        try
        {
            App.GetService<IUserBehaviorReader, UserBehaviorProvider>();
            var entity = Newtonsoft.Json.JsonConvert.DeserializeObject<WallpaperResolution>(message);
            UserBehaviorProvider.UpdateResolutionPreference(entity.wallpaper, entity.resolution);
        }
        catch (Exception e)
        {
            Serilog.Log.Error(StringTable.GetString3578(), e.ToString());
        }
        finally
        {
            callback?.Invoke(StringTable.GetString3579());
        }
    }

    /// <summary>
    /// The reply is sent only after the awaited login flow finishes, and it reports whether that
    /// flow succeeded.
    /// </summary>
    public async void UserLoginAsync(string message, BridgeCallback callback)
    {
        //执行登录并等待结果
        var isSuccess = await LoginHelper.CheckAndTriggerLoginAsync("H5调用登录");

        //返回结果给JS
        callback?.Invoke(isSuccess ? StringPool.TrueString : StringPool.FalseString);
    }

    /// <summary>
    /// Replies with the current TokenInfo from UserViewModel serialized as JSON.
    /// </summary>
    public void GetUserToken(string message, BridgeCallback callback)
    {
        TokenInfoResp resp = App.GetService<UserViewModel>().TokenInfo;
        if (callback != null)
        {
            callback.Invoke(resp.JsonStringify());
        }
    }

    public void GetUserInfo(string message, BridgeCallback callback)
    {
        MeUserInfoResp resp = App.GetService<UserViewModel>().UserInfo;
        if (callback != null)
        {
            callback.Invoke(resp.JsonStringify());
        }
    }

    public void GetDeviceInfo(string message, BridgeCallback callback)
    {
        if (callback != null)
        {
            callback.Invoke(PrideNo.Helpers.DeviceInfoHelper.GetDeviceInfoForH5().JsonStringify());
        }
    }

    public void GetRealtimeDeviceInfo(string message, BridgeCallback callback)
    {
        if (callback != null)
        {
            callback.Invoke(PrideNo.Helpers.DeviceInfoHelper.GetRealtimeDeviceInfoForH5(message).JsonStringify());
        }
    }

    /// <summary>
    /// Replies with MainWindow's page dump serialized as JSON.
    /// </summary>
    public void GetPageHistory(string message, BridgeCallback callback)
    {
        if (callback != null)
        {
            callback.Invoke(App.GetService<MainWindow>().DumpPage().JsonStringify());
        }
    }

    /// <summary>
    /// The message is the text to share. Empty text shows an error toast; otherwise the text is
    /// placed on the Windows clipboard and a success toast is shown. TrueString is returned in both
    /// cases.
    /// </summary>
    public void ShareWebViewPage(string message, BridgeCallback callback)
    {
        if (message.IsNullOrEmpty())
        {
            ToastsHelper.ShowMainError(StringTable.GetString2552());
        }
        else
        {
            var package = new Windows.ApplicationModel.DataTransfer.DataPackage();
            package.SetText(message);
            Windows.ApplicationModel.DataTransfer.Clipboard.SetContent(package);
            ToastsHelper.ShowMainSuccess(StringTable.GetString2553());
        }

        if (callback != null)
        {
            callback.Invoke(StringPool.TrueString);
        }
    }

    /// <summary>
    /// 接收Js 消息内容
    /// </summary>
    /// <param name="message">Message.</param>
    public void NoticeJsMsg(string message)
    {
        CallHandler(message);
    }

    /// <summary>
    /// 注入引擎插件，供JS调用
    /// </summary>
    /// <param name="handlerName">Handler name.</param>
    /// <param name="handler">Handler.</param>
    public void RegisterHandler(string handlerName, BridgeHandler handler)
    {
        // A duplicate name is logged as an error but is still overwritten below, so the last
        // registration wins.
        if (mInjectHandlers.ContainsKey(handlerName))
        {
            Log.Error(handlerName + StringTable.GetString2554());
        }

        Log.Debug(StringTable.GetString2555() + handlerName);
        mInjectHandlers[handlerName] = handler;
    }

    /// <summary>
    /// Only injected handlers and pending callbacks are dropped; built-in handlers stay. Any
    /// callback cleared here is never invoked, so a HasJsHandler task waiting on it never
    /// completes.
    /// </summary>
    public void Release()
    {
        //移除内存
        mInjectHandlers.Clear();
        mCallbackMap.Clear();
    }

    /// <summary>
    /// 注入引擎调用Web端接口
    /// </summary>
    /// <param name="handlerName">Handler name.</param>
    /// <param name="data">Data.</param>
    public void CallHandler(string handlerName, String data, BridgeCallback callback)
    {
        // The whole send is queued to the UI thread, so mCallbackMap is written there. An empty
        // handlerName is dropped silently, and its callback is neither stored nor called.
        ThreadPoolUtils.RunInUiThread(() =>
        {
            if (handlerName.IsNullOrEmpty())
            {
                return;
            }

            var message = new WebviewBridgeMessage();
            message.handlerName = handlerName;

            //参数
            message.data = data;

            //回调
            if (callback != null)
            {
                // A string-table prefix plus a formatted new Guid gives a per-call id. JS echoes
                // it back as responseId so CallHandler(string) can find this callback.
                message.callbackId = StringTable.GetString3572() + Guid.NewGuid().ToString(StringTable.GetString3573());
                mCallbackMap.Add(message.callbackId, callback);
            }

            HandlerMsgToJs(message);
        });
    }

    /// <summary>
    /// 检查JavaScript端是否具有指定名称的JavaScript处理程序。
    /// 此方法通过向JavaScript发送一个特殊的命令来检查处理程序的存在，然后等待JavaScript的响应。
    /// </summary>
    /// <param name="handlerName">要检查的JavaScript处理程序的名称。</param>
    /// <returns>返回一个布尔值，指示是否存在具有指定名称的JavaScript处理程序。</returns>
    public Task<bool> HasJsHandler(string handlerName)
    {
        // 创建一个 TaskCompletionSource 来等待 JS 响应
        var tcs = new TaskCompletionSource<bool>(false);

        // 调用 JS 侧检查处理程序的方法
        CallHandler(StringTable.GetString2556(), handlerName,
            respMsg => { tcs.SetResult(respMsg.SafeBool()); }
        );

        // 返回 Task
        return tcs.Task;
    }

    /// <summary>
    /// A JSON string that fails to parse, or a null result, ends in the catch, which writes only to
    /// the console; no reply is sent to JS in that case.
    /// </summary>
    void CallHandler(string json)
    {
        try
        {
            var jmsg = JsonConvert.DeserializeObject<WebviewBridgeMessage>(json);
            Log.Debug(StringTable.GetString2557() + (jmsg?.handlerName ?? jmsg?.responseId));
            if (!jmsg.responseId.IsNullOrEmpty())
            {
                // A responseId with no stored callback, because it was already answered or
                // released, is ignored.
                BridgeCallback cb = mCallbackMap.GetValueOrDefault(jmsg.responseId);
                if (cb != null)
                {
                    //执行相应的回调
                    mCallbackMap.Remove(jmsg.responseId);

                    cb(jmsg.responseData);
                }
            }
            else
            {
                BridgeHandler handler = null;

                //回调信息
                BridgeCallback cb = null;
                // A reply path exists only when JS sent a callbackId. The reply is a new message
                // whose responseId is that id, so the page can match it to its own pending call.
                if (jmsg.callbackId != null)
                {
                    cb = msg =>
                    {
                        WebviewBridgeMessage resp = new WebviewBridgeMessage();
                        resp.responseId = jmsg.callbackId;
                        resp.responseData = msg;
                        HandlerMsgToJs(resp);
                    };
                }

                //执行对应的方法
                if (mJavascriptHandlers.TryGetValue(jmsg.handlerName, out handler))
                {
                    handler(jmsg.data, cb);
                }
                else if (mInjectHandlers.TryGetValue(jmsg.handlerName, out handler))
                {
                    handler(jmsg.data, cb);
                }
                else
                {
                    // An unknown handler name is logged with the whole message, and a fixed
                    // failure string is sent back if JS expects a reply.
                    Log.Error(StringTable.GetString2558() + jmsg.JsonStringify());
                    //如果存在回调，需要告诉JS执行失败了
                    if (cb != null)
                    {
                        cb(StringTable.GetString2559());
                    }
                }
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(StringTable.GetString2560() + e.Message);
        }
    }

    /// <summary>
    /// Outgoing messages are queued for when the UI thread is idle, so the script runs later than
    /// this call returns. Serialization or script errors are written to the console only.
    /// </summary>
    private void HandlerMsgToJs(WebviewBridgeMessage message)
    {
        ThreadPoolUtils.RunInUiThreadIdle(() =>
        {
            try
            {
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(message);
                Serilog.Log.Debug(StringTable.GetString3574() + (message.handlerName ?? message.responseId));
                // The JSON text is placed between a fixed script prefix and suffix from the string
                // table to form the script that mWebview runs.
                var js = StringTable.GetString3575() + json + StringTable.GetString3576();
                mWebview.RunJavaScript(js);
            }
            catch (Exception e)
            {
                Console.WriteLine(StringTable.GetString3577() + e.Message);
            }
        });
    }
}

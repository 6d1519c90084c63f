/*
 * Opens a wallpaper in the scene engine and records screen captures through it, talking to the
 * engine over an RPC pool. OpenWallpaper starts and waits for the engine, works out whether a
 * user, a visitor or neither is active, and chooses between the cached token and a freshly fetched
 * one. It then sends the open request and turns the outcome into a numeric code. The returned
 * tuple hands the caller the values to store and pass back next time: the engine-reported id, the
 * token used and the current user or visitor id. ShowBatteryDialog and StartScreenRecording are
 * separate entry points that reuse the same engine readiness check and RPC connection.
 */
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using Common;
using Common.Extensions;
using Common.Interface;
using Common.Models;
using Common.Net;
using Common.Rpc;
using Common.Rpc.Interfaces;
using Common.Services;
using Common.UI;
using Common.UI.Services;
using Common.UI.Utils;
using Common.Utils;
using ElbeLix.Net;
using Serilog;
using WallpaperRender;
using WallpaperRender.Interface;
using Timer = System.Threading.Timer;
using ENV = System.Environment;

namespace ElbeLix.Services;

public partial class WallpaperPlayerService : IWallpaperPlayerDelegate
{
    /// <summary>
    ///     打开壁纸
    /// </summary>
    /// <param name="wid">壁纸id</param>
    /// <param name="wpPath">壁纸文件地址</param>
    /// <param name="token">缓存的壁纸token</param>
    /// <param name="userId">上次打开壁纸时的用户id</param>
    /// <param name="tokenWid">获取token用的壁纸id</param>
    /// <param name="tokenType">获取token用的类型</param>
    /// <param name="props">用户参数 {key, values}</param>
    /// <returns>(新的userId, 使用的token, 当前用户或访客id, 错误码)</returns>
    public async Task<(string wpPath, string token, string userId, int errorCode)> OpenWallpaper(string wid,
        string wpPath, string token, string userId, string tokenWid, int tokenType,
        Dictionary<string, object> props)
    {
        Log.Information(SID.ID("开始打开壁纸..."));
        Log.Debug(SID.ID("打开壁纸详情，wid:{wid}"), wpPath);
        Log.Information(SID.ID("等待壁纸引擎就绪..."));
        // Starting comes before waiting because WaitEnginePlayerReady only checks for a player. If
        // the wait fails, the caller gets the null UUID, its own token and userId unchanged, plus
        // the readiness error cast to int.
        StartEnginePlayer();
        Log.Information(SID.ID("等待壁纸引擎连接..."));
        var checkResult = await WaitEnginePlayerReady();
        if (checkResult != ErrorCode.Success) return (AppConst.CommonNullUuid, token, userId, (int)checkResult);
        Log.Information(SID.ID("壁纸引擎已经就绪..."));

        Log.Debug(SID.ID("当前用户状态, wid:{wid}"), wpPath);
        // When the visitor changed, tokenWid is exposed to the engine as the user reference id.
        // This overwrites any value the caller put there.
        if (props.ContainsKey(WPPropKey.IsVisitorChanged) &&
            props[WPPropKey.IsVisitorChanged].SafeBool())
            props[WPPropKey.UI_USER_ReferenceID] = tokenWid;

        // 确定id为user或visitor
        var refId = AppConst.CommonNullUuid;
        // A logged-in user wins over a visitor. If neither is present, refId stays CommonNullUuid,
        // so a caller whose stored userId is also the null UUID still takes the same-identity
        // branch.
        if (App.GetService<IUserTokenReader, UserTokenReaderImpl>().IsLogin())
            refId = App.GetService<IUserTokenReader, UserTokenReaderImpl>().GetUserId();
        else if (App.GetService<IUserTokenReader, UserTokenReaderImpl>().IsVisitor())
            refId = App.GetService<IUserTokenReader, UserTokenReaderImpl>().GetVisitorId();
        props[WPPropKey.UI_UserOrVisitorReferenceID] = refId;

        // 处理壁纸token缓存
        var requestToken = token;
        // userId is the id stored from the previous open. For example, if it was a user id and the
        // person has since dropped to visitor mode, refId holds the visitor id, the two differ,
        // and the else branch always fetches a new token.
        if (refId == userId)
        {
            Log.Information(SID.ID("TOKEN策略: " + ENV.NewLine + ENV.NewLine + "TOKEN生效"));
            // The cached token is kept without a fetch only when it is non-empty and
            // IgnoreTokenCache is true. Every other combination requests a new token.
            if (!requestToken.IsNullOrEmpty() // 有缓存token
                && props.ContainsKey(WPPropKey.IgnoreTokenCache)
                && props[WPPropKey.IgnoreTokenCache].SafeBool()
               )
            {
                Log.Information(SID.ID("TOKEN策略: " + ENV.NewLine + ENV.NewLine + "忽略TOKEN，避免user绑定"));
            }
            else
            {
                var resp1 = await App.GetService<EngineClient>().GetWallpaperToken(
                    tokenWid,
                    DeviceUtils.GetTokenDeviceId(),
                    tokenType
                );
                // A failed fetch gets exactly one retry after 500 ms. If the second attempt also
                // fails, the method returns code 20111.
                if (!resp1.IsSuccess)
                {
                    Log.Warning(SID.ID("轮询 wallpaper/token 失败一次..."), resp1.ErrMsg);
                    // 这里偶尔会失败
                    await Task.Delay(500);
                    resp1 = await App.GetService<EngineClient>().GetWallpaperToken(
                        tokenWid,
                        DeviceUtils.GetTokenDeviceId(),
                        tokenType
                    );
                }

                if (!resp1.IsSuccess)
                {
                    Log.Error(SID.ID("轮询 wallpaper/token 错误."), resp1.ErrMsg);
                    // On token failure the caller's original token and userId are returned, so
                    // nothing it has cached is replaced.
                    return (AppConst.CommonNullUuid, token, userId, 20111);
                }

                // Data being null leaves requestToken null, and that value is then sent to the
                // engine as is.
                requestToken = resp1.Data?.Token;
                Log.Information(SID.ID("已向服务获取token"));
            }
        }
        // 引擎不会区分token是不是自己userId下的，因此，当前屏的UID和拿的token中的offline_player_id必须一样
        // 如果user发生了登录切换，需要重新签发token
        else
        {
            Log.Information(SID.ID("TOKEN策略: " + ENV.NewLine + ENV.NewLine + "TOKEN清空"));
            // The flag is cleared so the engine does not keep a cache flag that belonged to the
            // previous identity.
            props[WPPropKey.IgnoreTokenCache] = false;
            var resp2 = await App.GetService<EngineClient>().GetWallpaperToken(
                tokenWid,
                DeviceUtils.GetTokenDeviceId(),
                tokenType
            );
            if (!resp2.IsSuccess)
            {
                Log.Warning(SID.ID("轮询 wallpaper/token 失败一次..."), resp2.ErrMsg);
                // 这里偶尔会失败
                await Task.Delay(500);
                resp2 = await App.GetService<EngineClient>().GetWallpaperToken(
                    tokenWid,
                    DeviceUtils.GetTokenDeviceId(),
                    tokenType
                );
            }

            if (!resp2.IsSuccess)
            {
                Log.Error(SID.ID("轮询 wallpaper/token 错误."), resp2.ErrMsg);
                return (AppConst.CommonNullUuid, token, userId, 20111);
            }

            requestToken = resp2.Data?.Token;
            Log.Information(SID.ID("已向服务获取token"));
        }

        var newToken = AppConst.CommonNullUuid;
        var errorCode = 0;
        var spanA = -1L;
        var spanB = -1L;

        try
        {
            var engineService = await App.GetService<RpcClientPool>().ConnectToAsync<ISceneEngineRpcService>(
                AppConst.CmSceneEngine);
            // Returning here still runs the finally block, which reports a cost of -1 because
            // spanA was never set.
            if (engineService is null) return (newToken, requestToken, refId, 20112);
            Log.Information(SID.ID("向引擎下发壁纸..."));
            Log.Debug(SID.ID("向引擎下发壁纸, wid:{wid}"), wpPath);
            // spanA is taken only after connecting, so the reported cost covers just the engine's
            // open call.
            spanA = TimeUtils.TimeStamp();
            // WaitAsync throws TimeoutException after 120 seconds, which the first catch maps to
            // 20113. The engine task itself is not cancelled.
            var resp = await engineService.OpenWallpaper(wid, wpPath, requestToken, props)
                .WaitAsync(TimeSpan.FromSeconds(120)); // 打开壁纸接口，120S等待超时
            spanB = TimeUtils.GetSpan(spanA);
            Log.Information(SID.ID("向引擎下发壁纸 - 引擎返回 code = {code}"), resp.Code);
            Log.Debug(SID.ID("向引擎下发壁纸, wid:{wid}, code:{code}"), wpPath, resp.Code);
            // On success resp.Data must serialise to JSON with a string "userId" property. Parsing
            // or a missing property throws, and the generic catch maps that to 20115.
            if (resp.Code == 0)
            {
                // 壁纸首帧开始播放
                // 数据类似 {"userId":"c343fbbd-d94d-4883-b9a7-bd2789549381"}
                using var doc = JsonDocument.Parse(resp.Data!.ToString()!);
                var r1 = doc.RootElement;
                var r2 = r1.GetProperty("userId");
                // This engine-reported id becomes the first tuple element, replacing the null UUID
                // that is returned on every failure path.
                newToken = r2.GetString()!;
                // 这里这个User Id不是被open的壁纸的UserId，而是open这个壁纸的时候的用户ID
            }
            else if (resp.Code == 50007)
            {
                Log.Error(SID.ID(ENV.NewLine + "错误信息 {t}" + ENV.NewLine), resp.ErrMsg);
                // For engine code 50007, a diagnostic file found inside wpPath is uploaded under
                // the logged-in user id before wpPath itself is deleted.
                var uploadFile = Path.Combine(wpPath, PathUtils.DiagnosticFileCheck);
                if (File.Exists(uploadFile))
                {
                    var userReader = App.GetService<IUserTokenReader, UserTokenReaderImpl>();
                    App.GetService<TraceReportService>().UploadDiagnosticFileAsync(uploadFile, userReader.GetUserId());
                }

                FileUtils.SafeDelete(wpPath);
            }

            // Engine codes other than 0 and 50007 are passed through unchanged.
            errorCode = resp.Code;
        }
        catch (TimeoutException ex)
        {
            errorCode = 20113;
            Log.Error(ex, SID.ID("向引擎下发壁纸，超时 {wp}"), wid);
            // When the open started but did not finish, the elapsed time up to the exception is
            // still measured, so the cost report is not -1 in that case.
            if (spanB == -1 && spanA != -1) spanB = TimeUtils.GetSpan(spanA);
        }
        catch (Exception ex)
        {
            errorCode = 20115;
            Log.Error(ex, SID.ID("向引擎下发壁纸，失败 {wp}"), wid);
            if (spanB == -1 && spanA != -1) spanB = TimeUtils.GetSpan(spanA);
        }
        finally
        {
            // This runs on every exit from the try block, including the early return. A value of
            // -1 means the engine call never began.
            ReportOpenWallpaperCost(spanB);
        }

        // 返回新的userId
        return (newToken, requestToken, refId, errorCode);
    }

    /// <summary>
    /// Because the method is async void, exceptions cannot reach a caller, so all failures are
    /// caught and logged here.
    /// </summary>
    private static async void ShowBatteryDialog()
    {
        try
        {
            var uiEngineService = await App.GetService<RpcClientPool>().ConnectToAsync<IUIRpcService>("ddui");
            if (uiEngineService is null) return;
            Log.Information(SID.ID("触发电池电量提示 ..."));
            // The flag is set before the RPC call, so a failed dialog call still counts as shown.
            App.GetService<IUserBehaviorReader, UserBehaviorReaderImpl>().HasShownBaterryDialog = true;
            uiEngineService.ShowBatteryDialog();
        }
        catch (Exception ex)
        {
            Log.Error(ex, SID.ID("显示电池电量提示失败"));
        }
    }

    /// <summary>
    ///     开启录屏模式
    /// </summary>
    /// <param name="resultPath">录屏文件输出路径</param>
    /// <param name="recordDurationSec">录屏时长（秒）（0表示立即结束录屏）</param>
    /// <returns>是否成功</returns>
    public async Task<bool> StartScreenRecording(string resultPath, int recordDurationSec)
    {
        Log.Information(SID.ID("录屏模式 {r} {d}"), resultPath, recordDurationSec);
        // Unlike OpenWallpaper, the engine is not started here. An engine that is not already
        // running makes this method return false.
        var errorCode = await WaitEnginePlayerReady();
        if (errorCode != ErrorCode.Success)
        {
            Log.Warning(SID.ID("录屏模式 {r}"), errorCode);
            return false;
        }

        try
        {
            var engineService = await App.GetService<RpcClientPool>().ConnectToAsync<ISceneEngineRpcService>(
                AppConst.CmSceneEngine);
            if (engineService is null)
            {
                Log.Warning(SID.ID("录屏模式 引擎未连接"));
                return false;
            }

            // The engine gets 5 seconds to answer. Any failure, including one raised by
            // WithTimeoutAsync, goes to the catch block.
            var ret = await engineService.StartScreenRecording(resultPath, recordDurationSec)
                .WithTimeoutAsync(TimeSpan.FromSeconds(5));
            Log.Information(SID.ID("录屏模式 {r}"), ret);
            return ret;
        }
        catch (Exception ex)
        {
            Log.Error(ex, SID.ID("录屏模式出错 {t}"), resultPath);
            // Errors are logged and rethrown rather than turned into false, so callers must handle
            // exceptions as well as a false result.
            throw;
        }
    }
}

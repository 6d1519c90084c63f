using System.Diagnostics;
using System.Text;
using System.Text.Json;
using Common;
using Common.Extensions;
using Common.Helpers;
using Common.Job;
using Common.Models;
using Common.Rpc;
using Common.Rpc.Interfaces;
using Common.Services;
using Common.Utils;
using ElbeLix.Net;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Serilog;
using WallpaperRender.Interface;

namespace ElbeLix.Services;

public partial class WallpaperPlayerService : WallpaperRender.Interface.IWallpaperPlayerDelegate
{
    public async Task LogFlush()
    {
#if DEBUG
        var timer = Stopwatch.StartNew();
#endif
        Serilog.Log.CloseAndFlush();
#if DEBUG
        timer.Stop();
        Debug.WriteLine($"执行 Log.CloseAndFlush 耗时: {timer.ElapsedMilliseconds:F0} ms");
#endif

    }

    public void PauseWallpaper(string id)
    {
        App.GetService<IPlaybackMonitorService>().PauseWallpaper(id);
    }

    /// <summary>
    /// 检查 project.json 中是否包含 cloudmusic_control
    /// </summary>
    public async Task<bool> IsContainsCloudMusic(string projectPath)
    {
        try
        {
            var content = File.ReadAllText(projectPath);
            return content.SafeString().Contains(DDConst.CLOUD_MUSIC_FLAG) || 
                   content.SafeString().Contains(DDConst.CLOUD_MUSIC_FLAG_V2);
        }
        catch (Exception e)
        {
            Log.Error(e, "检查 cloudmusic_control 出错");
            return false;
        }
    }

    /// <summary>
    /// 上报客户端错误
    /// </summary>
    public void PostClientError(int errorCode, string msg = "", string data = "")
    {
        App.GetService<EngineClient>().PostClientErrorAsync(errorCode, msg, data, wr.agv.C(), wr.agv.bt());
    }

    /// <summary>
    /// 启动录屏
    /// </summary>
    public async Task<bool> StartScreenRecordingAsync(string title, int autoCloseSeconds)
    {
        try
        {
            Log.Information("[录屏] [WallpaperPlayerService] 开始启动录屏, title: {Title}", title);

            // 向渲染引擎发起 StartScreenRecording RPC 调用，传递 title
            var result = await RpcServer.Instance.CallRendererProcessAsync("StartScreenRecording", title);
            Log.Information("[录屏] [WallpaperPlayerService] StartScreenRecording RPC 调用完成, 结果: {Result}", result ?? "null");

            // 检查返回结果 - 成功时为 RecordingSuccess，失败时为具体错误原因
            if (result?.Trim().Equals("RecordingSuccess", StringComparison.OrdinalIgnoreCase) == true)
            {
                Log.Information("[录屏] [WallpaperPlayerService] 录屏启动成功, title: {Title}", title);

                if (autoCloseSeconds <= 0)
                {
                    return true;
                }

                try
                {
                    Log.Information("[录屏] [WallpaperPlayerService] 启动录屏自动关闭计时器, delaySeconds: {DelaySeconds}, title: {Title}", autoCloseSeconds, title);

                    await Task.Delay(TimeSpan.FromSeconds(autoCloseSeconds));
                    Log.Information("[录屏] [WallpaperPlayerService] 延迟结束, title: {Title}", title);
                }
                catch (Exception e)
                {
                    Log.Error(e, "[录屏] [WallpaperPlayerService] title: {Title} 启动录屏成功后，自动结束录屏发生错误",title);
                }
                finally
                {
                    var stopResult = await RpcServer.Instance.CallRendererProcessAsync("StopScreenRecording", title);
                    Log.Information("[录屏] [WallpaperPlayerService] StartScreenRecording RPC 调用完成, title: {Title}, StopResult: {StopResult}", title, stopResult);
                }

                return true;
            }

            Log.Error("[录屏] [WallpaperPlayerService] 录屏启动失败, 返回: {Result}", result ?? "null");
            return false;
        }
        catch (Exception ex)
        {
            Log.Error(ex, "[录屏] [WallpaperPlayerService] 启动录屏失败出现异常");
            return false;
        }
    }

    public void RunInUiThread(Action action)
    {
        App.Current.RunInUIThread(action);
    }

    public Task RunInUiThreadAsync(Func<Task> action)
    {
        return App.Current.RunInUIThreadAsync(action);
    }

    public Task<T> RunInUiThreadAsync<T>(Func<Task<T>> action)
    {
        return App.Current.RunInUIThreadAsync(action);
    }

    private async Task<string> WalpaperPlayGetNext(string pkgUrl, string currentPkgUrl)
    {
        Log.Information(wr.agv.Rm());
        if (await WaitEnginePlayerReady() != ErrorCode.SUCCESS)
        {
            return wr.agv.C();
        }

        string nextUrl = wr.agv.C();
        try
        {
            var cli = await App.GetService<RpcClientPool>().ConnectToAsync<ISceneEngineRpcService>(wr.agv.om());
            if (cli == null)
                return nextUrl;
            var data = await cli.CaptureEngineFrame(pkgUrl, currentPkgUrl, wr.agv.ag()).WithTimeoutAsync(TimeSpan.FromSeconds(10), null);
            if (data.Code == 0)
            {
                using var json = JsonDocument.Parse(data.Data.SafeString());
                nextUrl = json.RootElement.GetProperty(wr.agv.RN()).GetString();
            }
            else if (data.Code == 50003
                && (data.ErrMsg?.Contains(wr.agv.Rn())??false))
            {
                Log.Error(wr.agv.RO());
                return nextUrl;
            }
            else if (data.Code == 50003
                && (data.ErrMsg?.Contains(wr.agv.Ro())??false))
            {
                // 特殊情况，找不到壁纸，第一次失败之后，发起补救重建纹理
                Log.Information("guard-noPicError: code:{Code} errmsg:{ErrMsg}", data.Code, data.ErrMsg);
                if (ClearTextureCache(pkgUrl))
                {
                    Log.Information("重建纹理并截图: ClearTextureCache and CaptureEngineFrame");
                    data = await cli.CaptureEngineFrame(pkgUrl, currentPkgUrl, wr.agv.ag()).WithTimeoutAsync(TimeSpan.FromSeconds(10), null);
                    if (data != null && data.Code == 0)
                    {
                        try
                        {
                            using var json = JsonDocument.Parse(data.Data.SafeString());
                            if (json.RootElement.TryGetProperty(wr.agv.RN(), out var element))
                            {
                                nextUrl = element.GetString();
                            }
                        }
                        catch { }
                        Log.Information("重建纹理并截图完成");
                    }
                    else
                    {
                        Log.Error("重建纹理并截图失败: code:{Code} {ErrMsg}", data?.Code ?? -1, data?.ErrMsg ?? "空返回");
                    }
                }
                else
                {
                    Log.Information("取消重建纹理并截图");
                }
                return nextUrl;
            }
            else
            {
                App.GetService<EngineClient>().PostClientErrorAsync(data.Code, data.ErrMsg, data.Data.SafeString(), wr.agv.C(), wr.agv.bt());
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "获取壁纸截图出错: {ProjPath}", pkgUrl);
        }

        return nextUrl;
    }

    private async Task TrackRenderConfigsAsync()
    {
        var configs = new Dictionary<string, object>();
        var nowUri = RegistryHelper.GetConfigRegistryValue("PlayerNowProjectUri").SafeString();
        var hisUri = RegistryHelper.GetConfigRegistryValue("LastSuccessProjectUri").SafeString();
        if (!nowUri.IsNullOrEmpty())
        {
            configs[wr.agv.RH()] = nowUri.SafeBool();
        }
        if (!hisUri.IsNullOrEmpty())
        {
            configs[wr.agv.Rh()] = hisUri.SafeBool();
        }
        configs[wr.agv.RI()] = RegistryHelper.GetConfigRegistryValue("RenderFinalOptimizeLevel").SafeString();
        configs[wr.agv.RJ()] = RegistryHelper.GetConfigRegistryValue("DirectXApiVersion").SafeString();
        configs[wr.agv.Kj()] = CurrentEngineStartMode();
        await App.GetService<SensorsReporter>().WaitPropertiesReadyAsync();
        App.GetService<SensorsReporter>().Track(wr.agv.RK(), configs);
    }

    private async Task LoadEnginePlayerConfigsAsync()
    {
        try
        {
            await Common.Utils.VulkanUtils.GetSupportRenderApiVersion();

            var response = await App.GetService<EngineClient>().GetEnginePlayerConfigs(
                Common.Utils.VulkanUtils.DeviceName,
                Common.Utils.VulkanUtils.VulkanApiVersion,
                Common.Utils.VulkanUtils.DeviceType,
                Common.Utils.VulkanUtils.DeviceID,
                Common.Utils.VulkanUtils.DirectXApiVersion,
                Common.Utils.VulkanUtils.SupportDX12
            );

            if (!response.IsSuccess || response.Data == null)
            {
                Log.Error(wr.agv.Rk());
            }
            else
            {
                Log.Information(wr.agv.RL(), response.Data.GpuOptimize, response.Data.GpuZC);
                RegistryHelper.SetOptimizeLevel(response.Data.GpuOptimize);
                RegistryHelper.SetGuardThread(response.Data.GuardThread);
                RegistryHelper.SetZeroCopy(response.Data.GpuZC);
                RegistryHelper.SetConfigRegistryValue("FirstSuccessGameUri", response.Data.CanRevert);
                RegistryHelper.SetConfigRegistryValue("PreferRender", response.Data.PreferRender);
            }
            await RefreshRenderSettingsAsync();
            await CheckDxVersion();
        }
        catch (Exception e)
        {
            Log.Information(e, wr.agv.bB());
        }
    }

    private static async Task<bool> CheckNetworkAvailableAsync()
    {
        return await App.GetService<LogicSettingService>().CheckNetworkAvailable();
    }
}

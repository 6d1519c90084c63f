/*
 * Serves RPC calls about wallpapers that are already running. ReportApplyedInformation reads the
 * live wallpaper list, groups the wallpapers by the process that renders them and sends telemetry
 * events. Those events combine settings, system-wide metrics and per-process performance.
 * SetDesktopWallpaper, CloseWallpaper and GetWallpaperScreenCapture each find a running wallpaper
 * by id, and the first two can also narrow the match by window title. PlayerNotify checks the file
 * paths in an engine message, works out one or more manifest locations and forwards one message
 * per location to the scene engine over RPC. Apart from CloseWallpaper, which rethrows, every
 * method catches exceptions, logs them and returns quietly.
 */
using System.Diagnostics;
using System.IO;
using Common;
using Common.Consts;
using Common.Extensions;
using Common.Rpc;
using Common.Rpc.Interfaces;
using Common.Rpc.Models;
using Common.Services;
using Common.UI.Utils;
using Common.Utils;
using ElbeLix.Utils;
using Newtonsoft.Json.Linq;
using Serilog;
using WallpaperRender.Interface;
using WallpaperRender.Services;
using WallpaperRender.Wallpapers;

namespace ElbeLix.Rpc;

public partial class WallpaperRpcService : IWallpaperRpcService
{
    /// <summary>
    /// 上报当前的应用信息
    /// </summary>
    /// <param name="isBackground">是否后台运行</param>
    public void ReportApplyedInformation(bool isBackground)
    {
        // The same dictionary instance is passed to every Track call below and is changed in place
        // between calls, so a key that a later iteration does not overwrite keeps the value set
        // for an earlier process.
        var properties = new Dictionary<string, object>();
        try
        {
            var wallpaperIds = new List<string>();
            var processNames = new List<string>();
            var pauseStatuses = new List<string>();
            var monitorBounds = new List<string>();
            var resolutions = new List<string>();
            var processes = new List<Process>();
            // Maps each rendering process to the wallpapers it draws, so the per-process events
            // can carry only that process's wallpaper ids, states, monitors and format.
            var processWallpapers = new Dictionary<Process, ProcessWallpaperInfo>();
            // The UI process is added first, so it is measured and reported too, but it never gets
            // a processWallpapers entry.
            var uiProcess = App.GetService<ProcessManager>().GetUIProcess();
            if (uiProcess != null)
            {
                processes.Add(uiProcess);
                processNames.Add(uiProcess.ProcessName);
            }

            // 收集数据
            foreach (var wallpaper in App.GetService<IWallpaperService>().Wallpapers)
            {
                // Every wallpaper adds one item to the id, resolution and pause-status lists, so
                // index i refers to the same wallpaper in all three.
                wallpaperIds.Add(wallpaper.Model.WallpaperInfo.Id);
                resolutions.Add(wallpaper.Model.WallpaperInfo.Resolution);
                pauseStatuses.Add(wallpaper.IsPaused ? Constants.Wallpaper.PAUSE_STATUS_PAUSED : Constants.Wallpaper.PAUSE_STATUS_PLAYING);
                // Overwritten on each pass, so after the loop it holds the format of the last
                // wallpaper; with no wallpapers the key is never set.
                properties["壁纸_格式"] = wallpaper.Model.WallpaperInfo.Type.FormatStr();
                // Only wallpapers with a named process of their own get a per-process entry and a
                // monitor-bounds item, so monitorBounds need not line up with wallpaperIds.
                if (wallpaper.Proc != null && !string.IsNullOrEmpty(wallpaper.Proc.ProcessName))
                {
                    processNames.Add(wallpaper.Proc.ProcessName);
                    processes.Add(wallpaper.Proc);
                    monitorBounds.Add(wallpaper.Screen.Bounds.ToString());
                    var info = new ProcessWallpaperInfo();
                    info.Format = wallpaper.Model.WallpaperInfo.Type.FormatStr();
                    info.WallpaperList.Add(wallpaper.Model.WallpaperInfo.Id);
                    info.PauseStatus.Add(wallpaper.IsPaused ? Constants.Wallpaper.PAUSE_STATUS_PAUSED : Constants.Wallpaper.PAUSE_STATUS_PLAYING);
                    info.MonitorResolution.Add(wallpaper.Screen.Bounds.ToString());
                    // Dictionary.Add throws if the same Process object is already a key; the outer
                    // catch would then log it and no event is sent.
                    processWallpapers.Add(wallpaper.Proc, info);
                }

                // Scene wallpapers are matched to the engine process by its process name rather
                // than through wallpaper.Proc.
                if (wallpaper is SceneWallpaper)
                {
                    // The engine name is listed once, even if no such process is running.
                    if (!processNames.Contains(Constants.EnginePlayer.ENGINE_PROCESS_NAME))
                    {
                        processNames.Add(Constants.EnginePlayer.ENGINE_PROCESS_NAME);
                    }

                    // If several processes share the engine name, only the first one returned is
                    // used.
                    var engineProcess = Process.GetProcessesByName(Constants.EnginePlayer.ENGINE_PROCESS_NAME).FirstOrDefault();
                    if (engineProcess != null)
                    {
                        // Compared by Id because GetProcessesByName returns new Process objects
                        // that differ from any already held.
                        if (processes.FirstOrDefault(z => z.Id == engineProcess.Id) == null)
                        {
                            processes.Add(engineProcess);
                        }

                        // 填写占用相同进程的场景壁纸
                        var existing = processWallpapers.FirstOrDefault(z => z.Key.Id == engineProcess.Id);
                        // Example: two scene wallpapers on two monitors. The first one creates the
                        // engine entry, and the second one appends to it, so the entry ends with
                        // two ids, two statuses and two monitor bounds.
                        if (existing.Value == null)
                        {
                            monitorBounds.Add(wallpaper.Screen.Bounds.ToString());
                            var engineInfo = new ProcessWallpaperInfo();
                            engineInfo.Format = wallpaper.Model.WallpaperInfo.Type.FormatStr();
                            engineInfo.WallpaperList.Add(wallpaper.Model.WallpaperInfo.Id);
                            engineInfo.PauseStatus.Add(wallpaper.IsPaused ? Constants.Wallpaper.PAUSE_STATUS_PAUSED : Constants.Wallpaper.PAUSE_STATUS_PLAYING);
                            engineInfo.MonitorResolution.Add(wallpaper.Screen.Bounds.ToString());
                            processWallpapers.Add(engineProcess, engineInfo);
                        }
                        else
                        {
                            monitorBounds.Add(wallpaper.Screen.Bounds.ToString());
                            existing.Value.WallpaperList.Add(wallpaper.Model.WallpaperInfo.Id);
                            existing.Value.PauseStatus.Add(wallpaper.IsPaused ? Constants.Wallpaper.PAUSE_STATUS_PAUSED : Constants.Wallpaper.PAUSE_STATUS_PLAYING);
                            existing.Value.MonitorResolution.Add(wallpaper.Screen.Bounds.ToString());
                        }
                    }
                }
            }

            // These global values go into every event. The lists below describe all wallpapers
            // until the per-process loop replaces them.
            properties["轮播_轮播状态"] = App.GetService<WallpaperCarouselService>().CurrentStatus().ToString();
            properties["壁纸_壁纸列表"] = wallpaperIds;
            properties["壁纸_数量"] = wallpaperIds.Count;
            properties["壁纸_分辨率"] = resolutions;
            properties["壁纸_相关进程"] = processNames;
            properties["壁纸_壁纸运行状态"] = pauseStatuses;
            properties["壁纸_显示器墙纸数量"] = monitorBounds;
            properties["桌面背景_布局"] = App.GetService<IUserSettingsService>().Settings.WallpaperArrangement.ToString();
            properties["桌面背景_运行状态"] = isBackground ? Constants.Track.WALLPAPER_PAUSE_RUN_STATE_BACKGROUND : Constants.Track.WALLPAPER_PAUSE_RUN_STATE_FOREGROUND;
            // 性能信息
            var metrics = DeviceMonitor.GetSystemMetrics();
            // When processes exist, this CPU value and the GPU usage values below are overwritten
            // per process. The system-wide figures only reach the event sent in the else branch.
            properties["CPU_使用率"] = metrics.CpuUsage;
            properties["内存_总容量"] = metrics.MemoryTotal;
            properties["内存_已使用"] = metrics.MemoryUsed;
            properties["CPU_频率"] = metrics.CpuFrequency;
            properties["显卡_核心_使用率"] = metrics.CurrentGpuPerformance.GpuUsage;
            properties["显卡_3D_使用率"] = metrics.CurrentGpuPerformance.Gpu3DUsage;
            properties["显卡_解码器_使用率"] = metrics.CurrentGpuPerformance.GpuDecodeUsage;
            properties["显卡_专用显存_总容量"] = metrics.CurrentGpuPerformance.GpuDedicatedMemoryTotal;
            properties["显卡_专用显存_已使用"] = metrics.CurrentGpuPerformance.GpuDedicatedMemoryUsed;
            properties["显卡_共享显存_总容量"] = metrics.CurrentGpuPerformance.GpuSharedMemoryTotal;
            properties["显卡_共享显存_已使用"] = metrics.CurrentGpuPerformance.GpuSharedMemoryUsed;
            properties["帧率"] = App.GetService<IUserSettingsService>().Settings.PerformanceFps;
            properties["场景_质量"] = App.GetService<IUserSettingsService>().Settings.SceneQuality;
            // True only when the arrangement is Laborsaving.
            properties["自动挂机_是否开启"] = App.GetService<IUserSettingsService>().Settings.WallpaperArrangement == WallpaperArrangement.Laborsaving;
            properties["显卡_核心_频率_当前值"] = metrics.CurrentGpuPerformance.GpuCoreClockCurrent;
            properties["显卡_核心_频率_最大值"] = metrics.CurrentGpuPerformance.GpuCoreClockMax;

            // With measured processes, one event is sent per process; otherwise a single event
            // carries only the global values.
            if (processes.Count > 0)
            {
                var performances = DeviceMonitor.GetProcessesPerformances(processes);
                Log.Debug(Constants.Track.WALLPAPER_LOG_PREFIX, performances.JsonStringify());
                foreach (var performance in performances)
                {
                    // Per-process values replace the system-wide ones under the same keys before
                    // each Track call.
                    properties["壁纸_进程"] = performance.Key.ProcessName;
                    properties["CPU_使用率"] = performance.Value.CpuUsage;
                    properties["显卡_核心_使用率"] = performance.Value.GpuUsage;
                    properties["显卡_3D_使用率"] = performance.Value.Gpu3DUsage;
                    properties["显卡_解码器_使用率"] = performance.Value.GpuDecodeUsage;
                    properties["显卡_专用显存_已使用"] = performance.Value.GpuDedicatedMemoryUsed;
                    properties["显卡_共享显存_已使用"] = performance.Value.GpuSharedMemoryUsed;
                    properties["是否设置成进程壁纸"] = performance.Value.WorkingSet;
                    properties["进程_显存_私有工作集"] = performance.Value.PrivateWorkingSet;
                    properties["进程_显存_共享工作集"] = performance.Value.SharedWorkingSet;
                    properties["进程_显存_提交大小"] = performance.Value.CommitSize;
                    // Scales the process's GPU usage by current over maximum core clock. For
                    // example, usage 40 with clocks 1000 and 2000 gives 40*1000/2000 = 20. A
                    // maximum of 0 falls back to the raw usage and avoids dividing by zero.
                    properties["显卡_核心_频率估算值"] = metrics.CurrentGpuPerformance.GpuCoreClockMax == 0 ? performance.Value.GpuUsage : performance.Value.GpuUsage * metrics.CurrentGpuPerformance.GpuCoreClockCurrent / metrics.CurrentGpuPerformance.GpuCoreClockMax;

                    // The lookup uses the Process object as the key, so performance.Key must be
                    // the same instance stored above. The UI process, which is added first, has no
                    // entry, so its event keeps the list-wide wallpaper values. A later process
                    // without an entry keeps whatever the previous iteration wrote.
                    if (processWallpapers.ContainsKey(performance.Key))
                    {
                        var wallpaperInfo = processWallpapers[performance.Key];
                        if (wallpaperInfo != null)
                        {
                            // 壁纸列表
                            properties["壁纸_壁纸列表"] = wallpaperInfo.WallpaperList;
                            properties["壁纸_数量"] = wallpaperInfo.WallpaperList.Count;
                            // 壁纸运行状态
                            properties["壁纸_壁纸运行状态"] = wallpaperInfo.PauseStatus;
                            // 显示器分辨率
                            properties["壁纸_显示器墙纸数量"] = wallpaperInfo.MonitorResolution;
                            // 壁纸格式
                            properties["壁纸_格式"] = wallpaperInfo.Format;
                        }
                    }

                    // Sent once per measured process, with the shared dictionary in its current
                    // state.
                    App.GetService<SensorsReporter>().Track(Constants.Track.WALLPAPER_PERFORMANCE, properties);
                }
            }
            else
            {
                App.GetService<SensorsReporter>().Track(Constants.Track.WALLPAPER_PERFORMANCE, properties);
            }
        }
        catch (Exception e)
        {
            // Any failure drops the whole report and only logs it.
            Log.Error(e, Constants.Track.WALLPAPER_ERROR_TO_UPLOAD_VIDEO_CARD_PROCESS);
        }
    }

    /// <summary>
    /// Contains no await, so it runs to completion synchronously and returns a finished task.
    /// </summary>
    public async Task SetDesktopWallpaper(ApplyedInformation? information)
    {
        if (information == null)
        {
            return;
        }

        try
        {
            var wallpaperService = App.GetService<IWallpaperService>();
            IWallpaper? target = null;
            foreach (var wallpaper in wallpaperService.Wallpapers)
            {
                if (wallpaper.Model.WallpaperInfo.Id == information.ApplyedId)
                {
                    // An empty Window matches any title, so the first wallpaper with the id wins;
                    // otherwise both the id and the title must match.
                    if (information.Window.IsNullOrEmpty() || information.Window == wallpaper.Model.WallpaperInfo.Title)
                    {
                        target = wallpaper;
                        break;
                    }
                }
            }

            // Preview wallpapers are skipped even when they match.
            if (target != null && !target.Model.IsPreview)
            {
                App.GetService<IWallpaperService>().SetDesktopPictureOrLockscreen(target);
            }
        }
        catch (Exception e)
        {
            // Errors are logged and swallowed, so the caller sees success either way.
            Log.Error(e, $"{nameof(SetDesktopWallpaper)}() 异常");
        }
    }

    /// <summary>
    /// 关闭壁纸
    /// </summary>
    /// <param name="information">关闭的壁纸信息</param>
    /// <returns>关闭壁纸的任务对象</returns>
    /// <exception cref="Exception">关闭壁纸异常</exception>
    public async Task CloseWallpaper(ApplyedInformation? information)
    {
        // A missing information object or id is only logged; the call returns normally.
        if (information == null || string.IsNullOrEmpty(information.ApplyedId))
        {
            Log.Warning(WrLangKeys.WrRpcServiceCloseWallpaper01.Text);
            return;
        }

        try
        {
            Log.Debug(Constants.Track.WALLPAPER_CLOSE_WALLPAPER, information.ApplyedId, information.Window);
            var wallpaperService = App.GetService<IWallpaperService>();
            IWallpaper? target = null;
            // Iterates a copy of the service's list, so changes to the live collection cannot
            // affect this loop.
            var wallpapers = new List<IWallpaper>(wallpaperService.Wallpapers);
            foreach (var wallpaper in wallpapers)
            {
                if (wallpaper.Model.WallpaperInfo.Id == information.ApplyedId)
                {
                    // Same matching rule as SetDesktopWallpaper: an empty Window accepts the first
                    // wallpaper with the id.
                    if (information.Window.IsNullOrEmpty() || information.Window == wallpaper.Model.WallpaperInfo.Title)
                    {
                        target = wallpaper;
                        break;
                    }
                }
            }

            if (target != null)
            {
                wallpaperService.CloseWallpaper(target.Model, false);
            }

            // Logged even when no wallpaper matched and nothing was closed.
            Log.Debug(Constants.Track.WALLPAPER_IS_CLOSED, information.ApplyedId, information.Window);
        }
        catch (Exception e)
        {
            Log.Error(e, $"{nameof(CloseWallpaper)}() 异常");
            // Unlike the other methods here, the exception is rethrown, so the RPC caller sees the
            // failure.
            throw;
        }
    }

    public async Task<EngineRpcResp> PlayerNotify(string name, JObject data)
    {
        try
        {
            // If data is null, every field is null, and the check below rejects the call.
            var wallpaperId = data?.Value<string>(Constants.WpEngine.FIELD_WALLPAPER_ID);
            var manifestPath = data?.Value<string>(Constants.WpEngine.FIELD_WALLPAPER_BUILD_MANIFEST_PATH);
            var coverPath = data?.Value<string>(Constants.WpEngine.FIELD_WALLPAPER_COVER_PATH);
            var videoPath = data?.Value<string>(Constants.WpEngine.FIELD_WALLPAPER_VIDEO_PATH);
            // The id and the manifest path are required. The cover and video paths are optional,
            // but each must exist on disk if it is given.
            if (wallpaperId.IsNullOrEmpty() || manifestPath.IsNullOrEmpty())
            {
                Log.Warning($"{nameof(PlayerNotify)}() {Constants.WpEngine.LOG_HEAD}转发壁纸属性死参数不可为NULL");
                return Error("壁纸ID或壁纸属性文件路径不可为空");
            }

            if (!File.Exists(manifestPath))
            {
                Log.Warning(Constants.WpEngine.LOG_TAG_WALLPAPER_ATTR_PATH_NOT_EXISTS, Constants.WpEngine.LOG_HEAD, wallpaperId, manifestPath);
                return Error($"壁纸属性文件路径不存在：{manifestPath}");
            }

            if (!coverPath.IsNullOrEmpty() && !File.Exists(coverPath))
            {
                Log.Warning(Constants.WpEngine.LOG_TAG_WALLPAPER_COVER_PATH_NOT_EXISTS, Constants.WpEngine.LOG_HEAD, wallpaperId, coverPath);
                return Error($"壁纸封面文件路径不存在：{coverPath}");
            }

            if (!videoPath.IsNullOrEmpty() && !File.Exists(videoPath))
            {
                Log.Warning(Constants.WpEngine.LOG_TAG_WALLPAPER_VIDEO_PATH_NOT_EXISTS, Constants.WpEngine.LOG_HEAD, wallpaperId, videoPath);
                return Error($"壁纸视频文件路径不存在：{videoPath}");
            }

            // 壁纸源文件夹
            var sourceFiles = new List<(string, bool)>();
            // 必须是运行中的壁纸
            foreach (var wallpaper in App.GetService<IWallpaperService>().Wallpapers)
            {
                // Only running wallpapers with this id count. Several instances, for example one
                // per monitor, each add their own entry.
                if (wallpaper.Model.WallpaperInfo.Id != wallpaperId)
                {
                    continue;
                }

                // 场景壁纸工程文件夹
                var rootDir = GetRootDirFormResourceFilepath(wallpaper.Model.FilePath);
                // Wallpapers whose file path gives no root directory are skipped with a warning
                // rather than failing the call.
                if (rootDir.IsNullOrEmpty())
                {
                    Log.Warning(Constants.WpEngine.LOG_TAG_NOT_INTENDED_SOURCE_FOLDER_FOR, Constants.WpEngine.LOG_HEAD, wallpaperId);
                    continue;
                }

                // Each entry pairs the manifest path inside the wallpaper's root directory with
                // that wallpaper's native flag.
                sourceFiles.Add((Path.Combine(rootDir, Constants.WpEngine.FILENAME_WALLPAPER_MANIFEST), wallpaper.Model.IsNativeWallpaper));
            }

            if (sourceFiles.Count == 0)
            {
                // Fallback when no running wallpaper matched: every entry returned by
                // GetWallpaperSourceFolders is flagged as not native.
                sourceFiles.AddRange(GetWallpaperSourceFolders(wallpaperId).Select(z => (z, false)));
            }

            if (sourceFiles.Count == 0)
            {
                Log.Warning(Constants.WpEngine.LOG_TAG_FAILED_TO_GET_SOURCE_FOLDER_FOR, Constants.WpEngine.LOG_HEAD, wallpaperId);
                return Error($"获取来源文件夹失败：{wallpaperId}");
            }

            // One connection is opened and reused for every message in the loop.
            var engineRpc = await App.GetService<RpcClientPool>().ConnectToAsync<ISceneEngineRpcService>(Constants.Rpc.RPC_PIPE_SUBFIX);
            if (engineRpc == null)
            {
                Log.Warning($"{nameof(PlayerNotify)}() {Constants.WpEngine.LOG_HEAD}转发壁纸属性消息 {wallpaperId} 失败: 引擎的Rpc服务连接失败");
                return Error(Constants.WpEngine.ERROR_MSG_FAILED_CONNECT_TO_ENGINE_RPC_SERVICE);
            }

            foreach (var (commandStr, isNative) in sourceFiles)
            {
                // The message repeats the incoming fields and adds the per-entry command string
                // and native flag.
                var message = new JObject
                {
                    [Constants.WpEngine.FIELD_DEFAULT_COMMAND_STR] = commandStr,
                    [Constants.WpEngine.FIELD_WALLPAPER_ID] = wallpaperId,
                    [Constants.WpEngine.FIELD_WALLPAPER_BUILD_MANIFEST_PATH] = manifestPath,
                    [Constants.WpEngine.FIELD_WALLPAPER_COVER_PATH] = coverPath,
                    [Constants.WpEngine.FIELD_WALLPAPER_VIDEO_PATH] = videoPath,
                    [Constants.WpEngine.FIELD_IS_NATIVE_WALLPAPER] = isNative
                };
                // 超时 5 秒，一般是引擎假死导致
                var resp = await engineRpc.PlayerNotify(Constants.EnginePlayer.PLAYER_NOTIFY, message).WithTimeoutAsync(TimeSpan.FromSeconds(5));
                // 没有返回，引擎处理消息失败
                if (resp == null || resp.Code != 0)
                {
                    // A null response or a nonzero Code stops the loop at the first failure;
                    // messages already forwarded are not undone.
                    Log.Warning($"{nameof(PlayerNotify)}() {Constants.WpEngine.LOG_HEAD}转发壁纸 {wallpaperId} 属性消息 {commandStr} 失败:{resp?.Code}:{resp?.ErrMsg}");
                    // The engine's own response is returned when there is one; a generic error is
                    // returned only for a null response.
                    return resp ?? Error(Constants.WpEngine.ERROR_MSG_FAILED_FORWARD_WALLPAPER_ATTR);
                }

                Log.Information($"{nameof(PlayerNotify)}() {Constants.WpEngine.LOG_HEAD}转发壁纸 {wallpaperId} 属性消息 {commandStr} : 成功");
            }

            // Code 0 is the success value, checked the same way on each engine response above.
            return new EngineRpcResp { Code = 0 };
        }
        catch (Exception e)
        {
            Log.Warning(e, $"{nameof(PlayerNotify)}() {Constants.WpEngine.LOG_HEAD}转发壁纸属性消息失败");
            // Any exception, including a failed connection or send, becomes an error response
            // carrying the exception message instead of being thrown.
            return Error(e.Message);
        }
    }

    /// <summary>
    /// 获取壁纸截图
    /// </summary>
    /// <param name="information">壁纸信息</param>
    /// <param name="captureMode">截图方式</param>
    public async Task<string> GetWallpaperScreenCapture(ApplyedInformation? information, string captureMode)
    {
        // An empty string is the failure result throughout this method; it never returns null.
        if (information == null || string.IsNullOrEmpty(information.ApplyedId))
        {
            Log.Warning(Constants.Wallpaper.LOG_HEAD_TO_GET_WALLPAPER_SCREEN);
            return string.Empty;
        }

        try
        {
            var wallpaperService = App.GetService<IWallpaperService>();
            var wallpapers = new List<IWallpaper>(wallpaperService.Wallpapers);
            // The null-conditional chain skips entries with a null Model or WallpaperInfo. Only
            // the id is compared, with no window-title filter, and the first match is used.
            var target = wallpapers.FirstOrDefault(z => z?.Model?.WallpaperInfo?.Id == information.ApplyedId);
            if (target == null)
            {
                Log.Warning($"{nameof(GetWallpaperScreenCapture)}() {Constants.Wallpaper.LOG_HEAD}获取壁纸 {information.ApplyedId} 截图失败: 没有找到对应的壁纸");
                return string.Empty;
            }

            // The capture mode string is passed through unchanged to the wallpaper.
            var capture = await target.ScreenCapture(captureMode);
            Log.Information($"{nameof(GetWallpaperScreenCapture)}() {Constants.Wallpaper.LOG_HEAD}获取壁纸 {information.ApplyedId} 截图成功: {capture}");
            // A null capture becomes an empty string, so callers get the same failure value as in
            // the other branches.
            return capture ?? string.Empty;
        }
        catch (Exception e)
        {
            Log.Error(e, $"{nameof(GetWallpaperScreenCapture)}() {Constants.Wallpaper.LOG_HEAD}获取壁纸 {information?.ApplyedId} 截图失败");
            return string.Empty;
        }
    }
}

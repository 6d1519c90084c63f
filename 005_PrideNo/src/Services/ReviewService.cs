/*
 * Runs one review session that applies a reported wallpaper, lets it play for a required time and
 * records the outcome as a JSON result file. SetWallpaperAsync stores the platform's key/value
 * data, cleans the wallpaper folders, raises the upgrade-stop flag, prepares two timers and
 * launches the app executable. It then validates and applies the wallpaper, downloading it first
 * when no local copy exists. Applying goes through package extraction, optional conversion and
 * upload of packaged wallpapers, and an RPC call to the wallpaper service. Any failure, the
 * 120-second result timeout or the end of the play timer calls ReportReviewResult, which writes
 * the result, asks the service to exit and closes the main window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Common;
using Common.Consts;
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Rpc.Models;
using Common.Services;
using Common.UI.Utils;
using Common.Utils;
using PrideNo.Gui.Views;
using PrideNo.Helpers;
using PrideNo.Models;
using Serilog;
using Serilog.Events;
using Microsoft.UI.Xaml;
using System.Collections.Generic;
using PrideNo.Gui.ViewModels;
using PrideNo.Rpc;
using Resources;

namespace PrideNo.Services;
using StringTable = Resources.StringTable;

/// <summary>
/// Holds per-session state in fields. _reportExtraDic supplies the keys filePath, type,
/// autoReportPath, wallpaperPlayTime and the uuid key. _reportResult is created in
/// SetWallpaperDesktop and filled by every later step. _isVideoProcess records which of the two
/// PKGTHREE completion signals arrived first. _isPrivateVideo is true only between starting a
/// manual download and beginning to apply it.
/// </summary>
public class ReviewService
{
    /// <summary>
    /// 举报设置壁纸任务
    /// </summary>
    private DownloadItemViewModel? _reviewDownloadViewModel;

    /// <summary>
    /// 上报平台推送过来的数据拓展
    /// </summary>
    private Dictionary<string, string> _reportExtraDic;

    /// <summary>
    /// 壁纸播放计时器
    /// </summary>
    private DispatcherTimer? _playDurationTimer;

    /// <summary>
    /// 壁纸应用超时定时器 上报服务状态设置为服务异常的超时时间
    /// </summary>
    private DispatcherTimer? _resultTimeoutTimer;

    /// <summary>
    /// 举报壁纸结果 
    /// </summary>
    private ReviewResult? _reportResult;

    /// <summary>
    /// 举报壁纸任务是否开始运行
    /// </summary>
    public bool IsRunning = false;

    /// <summary>
    /// 场景壁纸应用完成与壁纸就绪通知是否已有一方到达
    /// </summary>
    private bool _isVideoProcess = false;

    /// <summary>
    /// 是否是手动下载的私有壁纸
    /// </summary>
    private bool _isPrivateVideo = false;

    /// <summary>
    /// 举报进程异步启动
    /// </summary>
    /// <param name="dic"></param>
    /// <returns></returns>
    public async Task SetWallpaperAsync(Dictionary<string, string> dic)
    {
        // Every later step reads this dictionary, so it must be stored before anything else runs.
        _reportExtraDic = dic;

        //1.清理cache文件夹
        //2.清理saved文件夹
        //3.清理review文件夹
        //4.清理temp文件夹
        CleanWallpaperDir();
        //5.停止升级
        StopReviewDesktopUpgrade(true);  

        //6.初始化壁纸校验计时器
        CheckReviewDesktopLaunchAsync();

        //7.启动壁纸进程
        CreateVideoWallpaperProcessAsync(false);

        //8.校验成功后，无异常的情况下开始服务 ， 壁纸进程卡死还是得等120s
        IsRunning = true;
        // The awaited continuation only logs a faulted task, so an exception thrown while applying
        // is written to the log instead of leaving this method; the boolean result is discarded.
        await StartWallpaperDesktopAsync().ContinueWith(t =>
        {
            if (t.IsFaulted)
            {
                Log.Error("None Catched Exception:{0}", t.Exception);
            }
        }, TaskScheduler.Current);
    }

    /// <summary>
    /// 清理壁纸缓存
    /// </summary>
    private void CleanWallpaperDir()
    {
        // Runs before the timers and the process start, so a session begins with emptied cache,
        // saved, review and temp folders.
        WallpaperDirHelper.CleanWallpaperCacheDir();
        WallpaperDirHelper.CleanAllSavedDir();
        WallpaperDirHelper.CleanReviewDir();
        WallpaperDirHelper.CleanTempDir();
    }

    /// <summary>
    /// 执行举报壁纸任务
    /// </summary>
    /// <returns></returns>
    public async Task<bool> StartWallpaperDesktopAsync()
    {
        // Thin public wrapper. The returned bool is false only when a check fails; true also
        // covers a download that was started, or refused because one was already running.
        return await SetWallpaperDesktop();
    }

    /// <summary>
    /// 启动壁纸进程
    /// </summary>
    /// <param name="isResurgence"></param>
    /// <returns></returns>
    private bool CreateVideoWallpaperProcessAsync(bool isResurgence = false)
    {
        try
        {
            // The executable path comes from LauncherHelper; a missing file is logged and reported
            // as false without throwing.
            var appPath = LauncherHelper.CurrentAppPath();
            if (!File.Exists(appPath))
            {
                Log.Error(StringTable.CachedString1610(), appPath);
                return false;
            }

            // isResurgence selects whether an extra argument from the string table is passed;
            // SetWallpaperAsync calls with false, so that launch passes null arguments.
            return StartProcess(appPath, isResurgence ? StringTable.CachedString1611() : null);
        }
        catch (Exception e)
        {
            // Any exception while resolving or starting the process is logged and mapped to false.
            Log.Error(e, StringTable.CachedString1612());
            return false;
        }
    }

    /// <summary>
    /// 启动指定的进程
    /// </summary>
    /// <param name="path"></param>
    /// <param name="arguments"></param>
    /// <returns></returns>
    private bool StartProcess(string path, string arguments = "")
    {
        try
        {
            // The child starts directly, not through the shell, with its own folder as working
            // directory, so relative paths inside it resolve there.
            ProcessStartInfo start = new ProcessStartInfo()
            {
                FileName = path,
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(path),
                Arguments = arguments
            };
            // The Process object is local, so nothing here waits for or tracks the launched child.
            Process process = new Process()
            {
                EnableRaisingEvents = true,
                StartInfo = start,
            };
            process.Start();
            process.Refresh();
        }
        catch (Exception e)
        {
            // Failure logs the path and arguments separately from the exception, then returns
            // false; success returns true as soon as Start has returned.
            Log.Error(StringTable.CachedString1613(), path, arguments);
            Log.Error(e, StringTable.CachedString1614());
            return false;
        }

        return true;
    }

    /// <summary>
    /// 执行设置壁纸任务
    /// </summary>
    /// <returns></returns>
    public async Task<bool> SetWallpaperDesktop()
    {
        // The three values are looked up with null defaults, so absent keys become nulls that the
        // check below rejects (filePath also when empty).
        var filePath = _reportExtraDic.GetValueOrDefault("filePath", null);
        var id = _reportExtraDic.GetValueOrDefault(KeyNames.Uuid, null);
        var type_str = _reportExtraDic.GetValueOrDefault("type", null);

        //初始化上报结果
        _reportResult = new ReviewResult(id);
        if (filePath.IsNullOrEmpty() || type_str == null)
        {
            Log.Error("setReviewDesktopWallpaperAsync params is null");
            _reportResult.ErrorMessage = "上报参数不完整,请截图保存整个弹窗上报问题!";
            // ReportReviewResult ends the session by writing the result, stopping the service and
            // closing the window, so returning false here is the last step.
            ReportReviewResult(_reportResult);
            return false;
        }

        var type = WallpaperType.WEB;
        // The parse ignores case. When it fails, TryParse still overwrites type with
        // default(WallpaperType) rather than keeping WEB.
        Enum.TryParse<WallpaperType>(type_str, true, out type);
        // 举报任务启动后，壁纸下载完成后通知壁纸进程应用壁纸
        if (App.GetService<DownloadManagerViewModel>().CheckWallpaperDownload(id, Consts.WallpaperFileSuffix, out var exactPath))
        {
            // A finished local copy of the download is applied at once; its path comes back
            // through exactPath.
            return await ExtractAndSetWallpaperAsync(type, exactPath);
        }
        else
        {
            // This flag tells DownloadFinishedHandler to continue with extract-and-apply once the
            // manual download completes.
            _isPrivateVideo = true;
            // Only one manual download may run at a time. A second request while one is running
            // gets an error result, which also closes the session, and the method still returns
            // true.
            if (_reviewDownloadViewModel!=null && _reviewDownloadViewModel.DownloadCommand.IsRunning)
            {
                _reportResult.ErrorMessage = "上报任务进行中，请稍等壁纸下载完毕后重新上报!";
                ReportReviewResult(_reportResult);
                Log.Error("上报任务进行中，请稍等壁纸下载完毕后重新上报!");
                return true;
            }
            else
            {
                // Applying happens later in DownloadFinishedHandler, so true here means only that
                // a download was begun.
                await PrepareDownload(id, filePath);
            }
            return true;
        }
    }

    /// <summary>
    /// 解压壁纸包后应用壁纸
    /// </summary>
    /// <param name="type"></param>
    /// <param name="packagePath"></param>
    /// <returns></returns>
    private async Task<bool> ExtractAndSetWallpaperAsync(WallpaperType type, string packagePath)
    {
        // autoReportPath is passed to the extractor as its callback argument and must be present.
        var callback = _reportExtraDic.GetValueOrDefault("autoReportPath", null);
        // Web wallpapers are rejected with a toast before any extraction.
        if (type == WallpaperType.WEB)
        {
            ToastsHelper.ShowMainError(StringTable.GetString2682());
            _reportResult.ErrorMessage = StringTable.GetString2688();
            ReportReviewResult(_reportResult);
            return false;
        }

        if (callback.IsNullOrEmpty())
        {
            ToastsHelper.ShowMainError(StringTable.GetString2683());
            _reportResult.ErrorMessage = StringTable.GetString2683();
            ReportReviewResult(_reportResult);
            return false;
        }

        // The package is unpacked into the shared extract folder; a null result or an empty path
        // counts as failure.
        var extractInfo = await App.GetService<WallpaperPackageService>()
            .ExtractCustomPackageAsync(packagePath, WallpaperDirHelper.GetWallpaperExtractDir(), callback);
        if (extractInfo == null || extractInfo.path.IsNullOrEmpty())
        {
            ToastsHelper.ShowMainError(StringTable.GetString2684());
            _reportResult.ErrorMessage = StringTable.GetString2684();
            ReportReviewResult(_reportResult);
            return false;
        }

        // The file to apply is originalfile from the package data, joined to the extracted folder;
        // for example, folder X and originalfile f give X\f.
        var originalFile = Path.Combine(extractInfo.path, extractInfo.data.originalfile);
        if (!File.Exists(originalFile))
        {
            ToastsHelper.ShowMainError(StringTable.GetString2684());
            _reportResult.ErrorMessage = StringTable.GetString2684();
            ReportReviewResult(_reportResult);
            return false;
        }

        // On success the extracted file is handed to the apply step, and this method returns that
        // step's bool.
        return await SetWallpaperDesktopAsync(type, originalFile);
    }

    /// <summary>
    /// /应用壁纸
    /// </summary>
    /// <returns></returns>
    private async Task<bool> SetWallpaperDesktopAsync(WallpaperType type, string filePath)
    {
        // wallpaperPlayTime is the required play time in whole seconds, held as a string; it feeds
        // int.Parse below and the play timer interval.
        var id = _reportExtraDic.GetValueOrDefault(KeyNames.Uuid, null);
        var duration = _reportExtraDic.GetValueOrDefault("wallpaperPlayTime", null);
        
        // Clearing the flag marks that applying has begun, so DownloadFinishedHandler skips its
        // apply step if it runs afterwards.
        _isPrivateVideo = false;
        // This check catches a download or extraction that produced no file.
        if (!File.Exists(filePath))
        {
            Log.Error("--->文件校验不通过<--- 请重新下载壁纸");
            _reportResult.ErrorMessage = "壁纸文件下载失败，请重写下载再上报";
            ReportReviewResult(_reportResult);
            return false;
        }

        if (type == WallpaperType.WEB)
        {
            Log.Error(StringTable.GetString2682());
            _reportResult.ErrorMessage = StringTable.GetString2688();
            ReportReviewResult(_reportResult);
            return false;
        }

        // A missing play time fails the report before any RPC is made.
        if (duration == null)
        {
            Log.Error(StringTable.GetString2689());
            _reportResult.ErrorMessage = StringTable.GetString2690();
            ReportReviewResult(_reportResult);
            return false;
        }

        // For videos the required time is raised to the file's own length so at least one full
        // pass is timed. For example, "15" with a 22.7-second video gives (int)22.7 = 22, then
        // max(15, 22) = 22, stored back as "22".
        if (type == WallpaperType.VIDEO)
        {
            //重新截取视频时长 修正壁纸上报的时候没有截取到视频时长(int)视频播放时长超出20s也可举报成功 
            try
            {
                // Any exception here, including int.Parse on a non-numeric play time, ends the
                // report with the duration-read error.
                var storageFile = await Windows.Storage.StorageFile.GetFileFromPathAsync(filePath);
                if (storageFile != null)
                {
                    // 使用 MediaProperties 的高级属性
                    var properties = await storageFile.Properties.GetVideoPropertiesAsync();
                    var d = int.Parse(duration);
                    //修正后的时长
                    duration = Math.Max(d, (int)properties.Duration.TotalSeconds).ToString();
                }
            }
            catch (Exception e) 
            {
                Log.Warning("获取视频时长失败 : ");
                _reportResult.ErrorMessage = "视频时长获取失败请尝试重新下载壁纸";
                ReportReviewResult(_reportResult);
                return false;
            }
        }

        try
        {
            // Only PKGTHREE wallpapers whose file passes IsPkgFile go through conversion and
            // upload; other PKGTHREE files are sent as they are.
            if (type == WallpaperType.PKGTHREE && new FileInfo(filePath).IsPkgFile())
            {
                // On success the converted result replaces filePath, so from here the path sent to
                // the service is the JSON data file produced by the local server, not the package.
                filePath = await App.GetService<ReviewService>().TransformPkgWallpaper(id, filePath);
                
                if (filePath.IsNullOrEmpty())
                {
                    ToastsHelper.ShowMainError(StringTable.GetString2682()); 
                    _reportResult.ErrorMessage = StringTable.GetString2688();
                    ReportReviewResult(_reportResult);
                    return false;
                }

                // The upload and MD5 step must succeed before the wallpaper is applied; false ends
                // the report.
                var preRes = await UpdatePkgWallpaperUrl(filePath,type);
                if (!preRes)
                {
                    ToastsHelper.ShowMainError("壁纸数据预处理失败!"); 
                    _reportResult.ErrorMessage = "壁纸数据预处理失败,请向管理员反馈该视频信息";
                    ReportReviewResult(_reportResult);
                    return false;
                }
            }

            // The RPC applies the wallpaper by id, type and path with the encrypted token. A throw
            // here or in the lines below ends in the generic service-error report.
            var client = await App.GetService<WallpaperServiceClient>().GetClient();
            await client.SetWallpaperPreviewAsync(id, type, filePath,WallpaperHelper.EncryptTokenStr(),6000); 

            // The play timer gets the required seconds but is not started yet; for example, "30"
            // gives a 30-second interval. A non-numeric value throws here and is caught below.
            _playDurationTimer.Interval = new TimeSpan(0, 0, int.Parse(duration));
            Log.Information("--->上报服务进程应用壁纸已完成!\r\n 等待视频壁纸定时器进度超时!<-");
            await Task.Delay(500);
            // Success and PlayDuration are set in advance, so the interim result written below
            // already shows them.
            _reportResult.Success = true;
            _reportResult.PlayDuration = (int)_playDurationTimer.Interval.TotalSeconds;
            // PKGTHREE needs both this completion and SetSceneWallpaperReady for the same uuid.
            // Whichever comes first sets _isVideoProcess, and the second writes the interim result
            // and starts the play timer. When this call is first, the 120-second timeout starts
            // and fails the report if the ready call never arrives.
            if (type == WallpaperType.PKGTHREE && !_isVideoProcess)
            {
                _isVideoProcess = true;
                _resultTimeoutTimer.Start();
            }
            else
            {
                // Non-PKGTHREE types, or PKGTHREE after the ready call came first, start timing at
                // once; the final report is sent when the play timer ticks.
                WriteReviewResult(_reportResult);
                _playDurationTimer.Start();
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "调用服务进程应用壁纸异常....");
            _reportResult.ErrorMessage = "上报服务异常,请稍后尝试重新上报!";
            ReportReviewResult(_reportResult);
            return false;
        }

        return true;
    }

    /// <summary>
    /// 私有壁纸 手动下载壁纸
    /// </summary>
    private async Task PrepareDownload(string uuid, string url)
    {
        // The download view model is kept in a field so the handlers, resume and cancel can reach
        // it; the report data travels with it as Extra.
        _reviewDownloadViewModel = App.GetService<DownloadManagerViewModel>().PrepareDownloadViewModel(uuid,url);
        _reviewDownloadViewModel.Extra = _reportExtraDic;
        _reviewDownloadViewModel.FinishedHandler += DownloadFinishedHandler;
        _reviewDownloadViewModel.ErrorHandler += DownloadErrorHandler;
        // Both handlers are attached before the command runs, so neither outcome is missed.
        await _reviewDownloadViewModel.DownloadCommand.TryExecuteAsync(null);
    }

    private void DownloadErrorHandler(object? sender, string e)
    {
        // A download error ends the whole session through ReportReviewResult, then the handler
        // detaches itself.
        _reportResult.ErrorMessage = "壁纸下载出错请重试";
        ReportReviewResult(_reportResult);
        _reviewDownloadViewModel!.ErrorHandler -= DownloadErrorHandler;
    }

    /// <summary>
    /// 继续下载壁纸
    /// </summary>
    private void ResumeDownload()
    {
        if (_reviewDownloadViewModel != null)
        {
            // Resume does nothing when no download view model is held or it exposes no resume
            // command.
            _reviewDownloadViewModel.ResumeCommand?.TryExecuteAsync(null);
        }
    }

    /// <summary>
    /// 取消下载壁纸
    /// </summary>
    private void CancelDownload()
    {
        if (_reviewDownloadViewModel != null)
        {
            // Cancelling removes the view model from the manager, detaches the finished handler
            // and nulls the field, so DownloadFinishedHandler's null check stops any late call.
            App.GetService<DownloadManagerViewModel>().CleanDownloadViewModel(_reviewDownloadViewModel);
            _reviewDownloadViewModel.FinishedHandler -= DownloadFinishedHandler;
            _reviewDownloadViewModel.CancelCommand.TryExecuteAsync(null);
            _reviewDownloadViewModel = null;
        }
    }

    /// <summary>
    /// 手动下载壁纸 下载完成会复制文件到save文件夹应用壁纸
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void DownloadFinishedHandler(Object? sender, DownloadItemViewModel e)
    {
        // The null check stops handling after a cancel or a repeated finish event.
        if (_reviewDownloadViewModel == null)
        {
            return;
        }
        // The view model is released and unhooked before the copy, so the manager no longer lists
        // it and no further finish events reach this handler.
        App.GetService<DownloadManagerViewModel>().CleanDownloadViewModel(_reviewDownloadViewModel);
        _reviewDownloadViewModel.FinishedHandler -= DownloadFinishedHandler;
        _reviewDownloadViewModel = null;
        var id = _reportExtraDic.GetValueOrDefault(KeyNames.Uuid, null);
        // The type is parsed again the same way as in SetWallpaperDesktop, because the earlier
        // local value is not kept.
        var type_str = _reportExtraDic.GetValueOrDefault("type", null);
        var suffix = Consts.WallpaperFileSuffix;
        var type = WallpaperType.WEB;
        Enum.TryParse<WallpaperType>(type_str, true, out type);
        //复制文件到 wallpaper/save文件夹
        var reviewDir = WallpaperDirHelper.GetWallpaperSaveDir();
        // The copy is named after the uuid plus the fixed wallpaper suffix; for example, uuid abc
        // becomes abc.<suffix> in the save folder, overwriting any older copy.
        var exactPath = Path.Combine(reviewDir, id + "." + suffix);
        // File work runs on the thread pool, and the save folder is created first if it does not
        // exist.
        await Task.Run(() =>
        {
            DirectoryInfo dir = new DirectoryInfo(reviewDir);
            if (!dir.Exists)
            {
                dir.Create();
            }
            Log.Information("下载文件移动至save | 来源"+e.FilePath+">到"+exactPath);
            FileInfo fileInfo = new FileInfo(e.FilePath);
            fileInfo.CopyTo(exactPath,true);
        });
        // Only a download started by SetWallpaperDesktop continues to extraction and apply; the
        // flag is cleared once applying starts.
        if (_isPrivateVideo)
        {
            await ExtractAndSetWallpaperAsync(type,exactPath);
        }
    }


    /// <summary>
    /// 上报壁纸执行的结果 写入review文件夹后退出壁纸服务
    /// </summary>
    /// <param name="result"></param>
    private async void ReportReviewResult(ReviewResult result)
    {
        // Every final report clears the upgrade-stop flag raised at session start and sets a fixed
        // end-of-task status.
        StopReviewDesktopUpgrade(false);
        result.Status = "---任务执行结束---";
        var jsonPath = Path.Combine(DirectoryHelper.WriteLocation(WriteLocationType.REVIEW),
            Consts.ReviewResultFileName);

        // The result file is replaced, not appended, so an interim file from WriteReviewResult is
        // overwritten by the final one.
        if (File.Exists(jsonPath))
        {
            File.Delete(jsonPath);
        }

        File.WriteAllText(jsonPath, result.JsonStringify());

        try
        {
            // An error while asking the wallpaper service to exit is dropped, and the main window
            // is closed in finally whatever happens.
            var client = await App.GetService<WallpaperServiceClient>().GetClient();
            await client.ExitAsync();
        }
        catch (Exception e)
        {
        }
        finally
        {
            //关闭服务进程
            var window = App.GetService<MainWindow>();
            window.Close();
        }
    }

    /// <summary>
    /// 写入壁纸执行的结果 不退出壁纸服务
    /// </summary>
    /// <param name="result"></param>
    private void WriteReviewResult(ReviewResult result)
    {
        // Writes the same file with an interim status but leaves the service running, so the
        // wallpaper keeps playing while the play timer counts.
        result.Status = StringTable.CachedString1618();
        var jsonPath = Path.Combine(DirectoryHelper.WriteLocation(WriteLocationType.REVIEW),
            Consts.ReviewResultFileName);

        if (File.Exists(jsonPath))
        {
            File.Delete(jsonPath);
        }

        File.WriteAllText(jsonPath, result.JsonStringify());
    }

    /// <summary>
    /// 应用壁纸成功后通知壁纸进程
    /// </summary>
    /// <param name="wallpaper"></param>
    public void SetSceneWallpaperReady(string wallpaper)
    {
        // Called when a scene wallpaper is reported ready; notices for any other uuid are ignored.
        Log.Information("--->SetSceneWallpaperReady<--- {0}", wallpaper);

        var localWp = _reportExtraDic.GetValueOrDefault(KeyNames.Uuid, null);

        if (localWp == wallpaper)
        {
            // Stopping the timeout first means a ready call arriving after the apply step cancels
            // the 120-second failure.
            if (_resultTimeoutTimer != null)
            {
                _resultTimeoutTimer.Stop();
            }

            // If the apply step came first, both signals are in and timing starts. Otherwise this
            // call only marks its arrival, and the apply step starts the timer.
            if (_isVideoProcess)
            {
                WriteReviewResult(_reportResult);
                _playDurationTimer.Start();
            }
            else
            {
                _isVideoProcess = true;
            }
        }
    }

    /// <summary>
    /// 开启停止升级的开关
    /// </summary>
    private void StopReviewDesktopUpgrade(bool isStop)
    {
        // The registry value is 1 while a session runs and is set back to 0 by ReportReviewResult.
        RegistryHelper.SetReviewStopUpgrade(isStop ? 1 : 0);
    }

    /// <summary>
    /// 初始化壁纸播放计时器与结果超时计时器
    /// 超时没有回传 运行ReportReviewResult
    /// </summary>
    private void CheckReviewDesktopLaunchAsync()
    {
        // Timers are created once and reused by later sessions. Handlers are attached only on
        // creation, so they are never doubled.
        if (_playDurationTimer == null)
        {
            _playDurationTimer = new DispatcherTimer();
            // The play timer gets no interval here; SetWallpaperDesktopAsync sets it from the play
            // time before starting it.
            _playDurationTimer.Tick += CheckReviewDesktopResult;
        }

        if (_resultTimeoutTimer == null)
        {
            // The result timeout is fixed at 120 seconds and is started only for PKGTHREE when the
            // apply step finishes before the ready call.
            _resultTimeoutTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(120),
            };
            _resultTimeoutTimer.Tick += OnResultTimeout;
        }
    }

    /// <summary>
    /// 壁纸应用超时 上报校验失败结果
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="e"></param>
    private void OnResultTimeout(object? obj, object e)
    {
        // A timeout marks the result failed and ends the session.
        _reportResult.Success = false;
        _reportResult.ErrorMessage = "壁纸应用验证失败!";
        ReportReviewResult(_reportResult);
    }

    /// <summary>
    /// 应用壁纸成功后通知上报服务开始计时 壁纸循环轮播一个周期后播放时长到达规定时间上报壁纸播放结果
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CheckReviewDesktopResult(object? sender, object e)
    {
        // The timer is stopped at once so it fires only a single time. The reported play time is
        // the interval itself, not a measured time.
        _playDurationTimer.Stop();
        _reportResult.Success = true;
        _reportResult.PlayDuration = (int)_playDurationTimer.Interval.TotalSeconds;
        ReportReviewResult(_reportResult);
    }

    /// <summary>
    /// 壁纸解压 加密等处理
    /// </summary>
    /// <param name="id"></param>
    /// <param name="pkgFile"></param>
    public async Task<string> TransformPkgWallpaper(string id, string pkgFile)
    {
        // The fallback CompatFormat.CompatFormatKey is returned unchanged when the file is
        // missing, the process times out or it exits non-zero.
        var result = CompatFormat.CompatFormatKey;
        if (!File.Exists(pkgFile))
        {
            return result;
        }

        //压缩包壁纸
        FileInfo fileInfo = new FileInfo(pkgFile);
        var folderPath = fileInfo.Directory.FullName;
        // Output goes to a new folder under the review write location, named by the current
        // timestamp.
        var dirName = TimeUtils.TimeStamp();
        var targetDirPath = Path.Combine(DirectoryHelper.WriteLocation(WriteLocationType.REVIEW), $"{dirName}");
        StringBuilder agent = new StringBuilder();
        // The arguments are the serverDecrypt command followed by the source folder, target folder
        // and id, each followed by the same separator string from the string table.
        agent.Append("serverDecrypt ");
        agent.Append($"{folderPath}{StringTable.StringAt1860()}");
        agent.Append($"{targetDirPath}{StringTable.StringAt1860()}");
        agent.Append($"{id}{StringTable.StringAt1860()}");

        // The bundled localServer.exe is run from its folder under the application base directory.
        ProcessStartInfo start = new ProcessStartInfo()
        {
            FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileNames.PauseInfoDir, FileNames.BinLocalServer, "localServer.exe"),
            UseShellExecute = false, //shell或者外壳
            WorkingDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileNames.PauseInfoDir, FileNames.BinLocalServer),
            Arguments = agent.ToString()
        };
        Process process = new Process()
        {
            EnableRaisingEvents = true,
            StartInfo = start,
        };
        // 启动进程
        await Task.Run(() =>
        {
            // Start and wait run on the thread pool, so the caller's thread is not blocked during
            // the long wait.
            process.Start();

            // WaitForExit takes milliseconds, so 900000 allows up to 15 minutes. Only exit code 0
            // within that time yields the data file path inside the target folder.
            if (process.WaitForExit(900000))
            {
                if (process.ExitCode == 0)
                {
                    result = Path.Combine(targetDirPath, FileNames.JsonDataPath);
                }
            }
        });
        return result;
    }

    /// <summary>
    /// 更新绝对路径为localServer服务进程服务路径
    /// </summary>
    /// <param name="pkgFile"></param>
    /// <param name="format"></param>
    /// <returns></returns>
    public async Task<bool> UpdatePkgWallpaperUrl(string pkgFile,WallpaperType format)
    {
        // The same autoReportPath callback used for extraction is passed to the package generator.
        var callback = _reportExtraDic.GetValueOrDefault("autoReportPath", null);
        
        var packageGenerator = App.GetService<WallpaperPackageService>().CreatePackageGenerator();
        // The generator is set to the wallpaper's format before it builds a package from the
        // converted data file.
        packageGenerator.Format = format;
        var packagingResult = await packageGenerator.GenerateCustomPackageAsync(pkgFile,callback,true,false,false);
        if (packagingResult != null && packagingResult.success)
        {
            //预处理壁纸数据开始上传服务器 并生成md5 imageurl
            var md5 = MD5Utils.MD5File(pkgFile);
            // The MD5 of the data file and the upload of the generated package run concurrently
            // and are both awaited; their results fill NewFileMd5 and NewFileUrl on the shared
            // result.
            var url =  App.GetService<DefaultUploadService>().ReviewUploadFile( packagingResult.savepath);
            await Task.WhenAll(new List<Task>() { md5, url });
            _reportResult.NewFileMd5 =md5.Result;
            _reportResult.NewFileUrl = url.Result;
            // Success depends only on getting a non-empty upload URL; an empty MD5 does not fail
            // it.
            return !_reportResult.NewFileUrl.IsNullOrEmpty();
        }
        // A failed or null packaging result returns false and leaves the result's MD5 and URL
        // untouched.
        return false;
    }
}

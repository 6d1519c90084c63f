/*
 * Backs one locally stored wallpaper entry in the GUI. The constructor copies the name, path and a
 * checked cover path from a LocalWallpaperInfo, and relay commands apply the wallpaper to the
 * desktop, apply it as a screen saver, close it, or open its property editor. Each apply path
 * first checks that the file exists, then parses WallpaperInfo.Type and, for EvsariaBiaoZhun
 * packages, DDBZType to pick between the package and normal set helpers. The ApplyedInformation
 * those helpers return, or that UpdateApplyedWallpaper supplies, is kept in _applyedWallpaper and
 * used when closing. Failed applies whose error type calls for it may upload recent user logs and
 * post an error report.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PrideNo.Gui.Views;
using PrideNo.Helpers;
using PrideNo.Models;
using PrideNo.Net;
using PrideNo.Services;
using PrideNo.Utils;
using Common;
using Common.Consts;
using Common.Extensions;
using Common.Helpers;
using Common.Interface;
using Common.Models;
using Common.Rpc;
using Common.Rpc.Consts;
using Common.Rpc.Interfaces;
using Common.Rpc.Models;
using Common.UI.Events;
using Common.Utils;
using Microsoft.UI.Xaml.Controls;
using Newtonsoft.Json;
using Serilog;

namespace PrideNo.Gui.ViewModels;

[ObservableObject]
public partial class LocalWallpaperItemViewModel
{
    /// <summary>
    /// The ObservableProperty fields generate the bound properties Name, FilePath, Cover and
    /// IsInUse, which raise change notifications.
    /// </summary>
    [ObservableProperty]
    private string _name;

    [ObservableProperty]
    private string _filePath;

    [ObservableProperty]
    private string _cover;

    [ObservableProperty]
    private bool _isInUse = false;
    /// <summary>
    /// This is the source record. Its Type and DDBZType strings are parsed again on every command
    /// rather than cached.
    /// </summary>
    public LocalWallpaperInfo WallpaperInfo;
    /// <summary>
    /// This is the throttle flag for ShowWallpaperProperty. It is cleared while a request runs and
    /// set again one second after that request ends.
    /// </summary>
    private bool _isOperationEnabled = true;
    /// <summary>
    /// Holds the last known applied instance. It stays null until an apply returns one or
    /// UpdateApplyedWallpaper sets it.
    /// </summary>
    private ApplyedInformation _applyedWallpaper;


    public LocalWallpaperItemViewModel(LocalWallpaperInfo item)
    {

        Name = item.Name;
        FilePath = item.FilePath;
        Cover = GetValidCoverPath(item.Cover);
        WallpaperInfo = item;

    }

    /// <summary>
    /// Resolution order: an empty cover gives the default icon. A web or resource scheme prefix,
    /// matched case-insensitively, is kept without any check. Anything else is treated as a local
    /// path and replaced by the default icon if no such file exists.
    /// </summary>
    private static string GetValidCoverPath(string cover)
    {
        if (string.IsNullOrEmpty(cover)) return ImagesUrl.DefaultIconUrl;
        if (cover.StartsWith(ImagesUrl.WebImageScheme, StringComparison.OrdinalIgnoreCase) ||
            cover.StartsWith(ImagesUrl.ResImageScheme, StringComparison.OrdinalIgnoreCase))
            return cover;
        if (!System.IO.File.Exists(cover)) return ImagesUrl.DefaultIconUrl;
        return cover;
    }

    public void UpdateApplyedWallpaper(ApplyedInformation applyedWallpaper)
    {
        _applyedWallpaper = applyedWallpaper;
    }

    //返回这个壁纸是否可以调属性
    public bool IsPropertiesConfigurable()
    {
        WallpaperType wpType;
        // When parsing fails, the out value is default(WallpaperType), the enum's zero value. Only
        // an EvsariaBiaoZhun package whose sub type is a scene type counts as configurable.
        _ = Enum.TryParse<WallpaperType>(WallpaperInfo.Type, out wpType);
        if (wpType == WallpaperType.EvsariaBiaoZhun)
        {
            WallpaperType wpSubType;
            _ = Enum.TryParse<WallpaperType>(WallpaperInfo.DDBZType, out wpSubType);
            if (wpSubType.IsSceneWallpaperType())
            {
                return true;
            }
        }

        return false;
    }

    [RelayCommand]
    private void CloseWallpaperDesktop() //关闭壁纸
    {
        WallpaperType wallpaperType;
        _ = Enum.TryParse<WallpaperType>(WallpaperInfo.Type, out wallpaperType);
        // Passes whatever _applyedWallpaper holds at this moment, whether it came from the last
        // apply here or from UpdateApplyedWallpaper.
        WallpaperSetHelper.CloseWallpaper(_applyedWallpaper);
    }

    [RelayCommand]
    private async void StartWallpaperDesktop()
    {
        // The event is posted before any check, so listeners are told even when the user later
        // cancels.
        App.GetService<EventBusService>().PostEvent(new ManulWallpaperEvent());
        if (await WallpaperDetailViewModel.CheckCarouselStatus())
        {
            ContentDialogResult msgResult = await App.GetService<MainWindow>().ShowMessageDialogAsync(CommonlibLang.启动旁观提示标题, CommonlibLang.启动旁观提示消息, showKnow: true,
                primaryButtonText: CommonlibLang.启动旁观再看看,
                cancelText: CommonlibLang.启动旁观我知道了);

            // Only a Secondary result stops the apply. Any other dialog result carries on.
            if (msgResult == ContentDialogResult.Secondary)
            {
                return;
            }
        }
        else
        {
            Log.Information(CommonlibLang.启动旁观用户知晓多屏展示);
        }

        // Until the user has changed the multi-display setting, the screen-choice dialog gates the
        // apply. Only a Primary result applies the wallpaper, and any other result does nothing.
        if (!App.GetService<IUserBehaviorReader>().HasChangedMultiDisplayConfig)
        {
            var knownResult = await App.GetService<MainWindow>().GetChooseScreenDialog().SafeShowAsync();
            //用户选择单屏，直接展示
            if (knownResult == ContentDialogResult.Primary)
            {
                ToastsHelper.ShowMainSuccess(CommonlibLang.启动旁观已经为您发送按单屏指令);
                await StartWallpaperDesktop1();
            }
        }
        else
        {
            await StartWallpaperDesktop1();
        }
    }

    private async Task StartWallpaperDesktop1()
    {
        // The result starts as an InnerError failure, so reporting below still sees a failure when
        // an exception escapes before a helper returns.
        ApplyResult? result = ApplyResult.MakeInformation(ErrorCode.InnerError);
        try
        {
            if (!File.Exists(FilePath))
            {
                ToastsHelper.ShowMainError(CommonlibLang.本地壁纸路径不存在);
                // The result is set before the throw, so after the catch the report carries this
                // code and not InnerError.
                result = ApplyResult.MakeInformation(ErrorCode.ThisWallpaperFileNotExit);
                throw new ApplyException(result);
            }

            WallpaperType wpType;
            _ = Enum.TryParse<WallpaperType>(WallpaperInfo.Type, out wpType);
            //是标准包格式壁纸的话
            if (wpType == WallpaperType.EvsariaBiaoZhun)
            {
                WallpaperType sylaNoType;
                _ = Enum.TryParse<WallpaperType>(WallpaperInfo.DDBZType, out sylaNoType);
                result = await WallpaperSetHelper.DoSetPackageWallpaperWithExceptionRetry(WallpaperInfo.DDBZId, sylaNoType,
                    FilePath, false, sylaNoType.IsSceneWallpaperType(), null, showProperty: false);
                if (result != null)
                {
                    // When the helper returns no applied info, the previous instance is kept.
                    _applyedWallpaper = result.Applyed ?? _applyedWallpaper;
                }
            }
            else
            {
                result = await WallpaperSetHelper.DoSetNormalWallpaperWithExceptionRetry(WallpaperInfo.Id, wpType,
                    FilePath, false);
                if (result != null)
                {
                    _applyedWallpaper = result.Applyed ?? _applyedWallpaper;
                }
            }
        }
        catch (Exception e)
        {
            Log.Error(e, CommonlibLang.应用壁纸失败请重试);
        }

        if (result != null && result.Success)
        {
            WallpaperType wpType;
            _ = Enum.TryParse<WallpaperType>(WallpaperInfo.Type, out wpType);
            // Only web URL and web file wallpapers save their config. They use the first non-null
            // of the stored instance, the result's instance, or a new one built from the wallpaper
            // Id and type.
            if (wpType == WallpaperType.WebUrl || wpType == WallpaperType.WebFile)
            {
                var wp = _applyedWallpaper ?? (result.Applyed ??
                                              new ApplyedInformation()
                                              {
                                                  ApplyedId = WallpaperInfo.Id,
                                                  Format = wpType
                                              });
                SaveWallpaperConfig(wp);
            }
        }

        //喊用户上报日志
        if (result != null && result.ErrorType.NeedUIPost())
        {
            // A non-zero USER_PCT_LOG setting means the user opted in to log upload. The window
            // runs from midnight of the previous day to now: at 15:00, 39 hours of logs.
            if (App.GetService<LogicSettingService>().GetInt(CommonlibRegistry.SETTING_KEY, CommonlibRegistry.USER_PCT_LOG, 0) !=
                0)
            {
                Log.Information(CommonlibLang.用户开启了日志上报直接上报启动壁纸时的日志);
                var curTime = DateTime.Now;
                App.GetService<TraceReportService>().UploadUserLogsAsync(LoginHelper.getUserId(),
                    curTime.Date.AddDays(-1), curTime);
            }
            else
            {
                Log.Information(CommonlibLang.用户没有开启了日志上报);
            }

            //开始进行壁纸启动异常上报
            object? addtionalRegKey = RegistryHelper.GetBehaviorRegistryValue(Common.CommonlibRegistry.BEHAVIOR_RUN_APP);
            // The report payload holds the behavior registry value and the serialized
            // WallpaperInfo. The error type is posted as its integer value.
            var dic = new Dictionary<string, object?> { [Common.CommonlibRegistry.ADDITIONAL_KEY] = addtionalRegKey };
            dic[Common.CommonlibRegistry.ADDITIONAL_WP_INFO_KEY] = WallpaperInfo.JsonStringify();
            App.GetService<EngineClient>().PostClientErrorAsync((int)result.ErrorType,
                result.ErrMsg, dic.JsonStringify(), Common.CommonlibLang.启动壁纸失败错误类型);
        }

        result = null;
    }

    private async Task SaveWallpaperConfig(ApplyedInformation applyedWp)
    {
        // Updates Cover only when EnsureCoverAsync returns a non-empty path.
        var cachedCover = await NativeCoverHelper.EnsureCoverAsync(WallpaperInfo, applyedWp);
        if (!string.IsNullOrEmpty(cachedCover))
        {
            // When the main window has a dispatcher, the change to the bound Cover is queued onto
            // it. Without one, Cover is set on the current thread.
            var dispatcher = App.GetService<MainWindow>()?.DispatcherQueue;
            if (dispatcher != null)
            {
                dispatcher.TryEnqueue(() => Cover = cachedCover);
            }
            else
            {
                Cover = cachedCover;
            }
        }
    }

    [RelayCommand]
    private async Task ShowWallpaperProperty() //启动壁纸属性
    {
        if (File.Exists(FilePath) == false)
        {
            ToastsHelper.ShowMainError(CommonlibLang.本地壁纸路径不存在);
            return;
        }
        WallpaperType wpType;
        _ = Enum.TryParse<WallpaperType>(WallpaperInfo.Type, out wpType);
        // Only scene-type EvsariaBiaoZhun packages reach the property editor. Every other
        // wallpaper falls through to the unsupported toast at the end.
        if (wpType == WallpaperType.EvsariaBiaoZhun)
        {
            Enum.TryParse<WallpaperType>(WallpaperInfo.DDBZType, out var sylaNoType);
            if (sylaNoType.IsSceneWallpaperType())
            {
                // A call made while the previous request is running, or within one second after it
                // ends, only shows the too-frequent toast.
                if (!_isOperationEnabled)
                {
                    ToastsHelper.ShowMainError(CommonlibLang.壁纸操作过于频繁请稍后再试);
                }
                else
                {
                    try
                    {
                        ApplyResult? result = ApplyResult.MakeInformation(ErrorCode.InnerError);
                        _isOperationEnabled = false;
                        // Connects over the wallpaper service named pipe. If that fails, the
                        // wallpaper is applied directly instead.
                        var rpcClient = await App.GetService<RpcClientPool>().ConnectToAsync<IWallpaperRpcService>(Common.Rpc.Constants.WallpaperServiceNamePipeName);
                        if (rpcClient != null)
                        {
                            // Asks the service which running instances use this DDBZId. The
                            // two-second timeout gives null, so a slow service is treated like an
                            // empty answer.
                            var usedWps = await rpcClient.GetUsedWallpapersById(WallpaperInfo.DDBZId).WithTimeoutAsync(TimeSpan.FromSeconds(2), null);
                            if (!usedWps.IsNullOrEmpty())
                            {
                                // The first running instance is reused and nothing new is applied.
                                _applyedWallpaper = usedWps.FirstOrDefault();
                            }
                            else
                            {
                                // With nothing running, the package is applied. The final argument
                                // here is true, where StartWallpaperDesktop1 passes showProperty:
                                // false.
                                result = await WallpaperSetHelper.DoSetPackageWallpaperWithExceptionRetry(WallpaperInfo.DDBZId,
                              sylaNoType, FilePath, false, sylaNoType.IsSceneWallpaperType(), null, true);
                                if (result != null)
                                {
                                    _applyedWallpaper = result.Applyed ?? _applyedWallpaper;
                                }
                            }
                        }
                        else
                        {
                            result = await WallpaperSetHelper.DoSetPackageWallpaperWithExceptionRetry(WallpaperInfo.DDBZId,
                                sylaNoType, FilePath, false, sylaNoType.IsSceneWallpaperType(), null, true);
                            if (result != null)
                            {
                                _applyedWallpaper = result.Applyed ?? _applyedWallpaper;
                            }
                        }

                        //喊用户上报日志
                        if (result != null && result.ErrorType.NeedUIPost())
                        {
                            if (App.GetService<LogicSettingService>().GetInt(CommonlibRegistry.SETTING_KEY, CommonlibRegistry.USER_PCT_LOG, 0) !=
                                0)
                            {
                                Log.Information(CommonlibLang.用户开启了日志上报直接上报启动壁纸时的日志);
                                var curTime = DateTime.Now;
                                App.GetService<TraceReportService>().UploadUserLogsAsync(LoginHelper.getUserId(),
                                    curTime.Date.AddDays(-1), curTime);
                            }
                            else
                            {
                                Log.Information(CommonlibLang.用户没有开启了日志上报);
                            }

                            //开始进行壁纸启动异常上报
                            object? addtionalRegKey = RegistryHelper.GetBehaviorRegistryValue(Common.CommonlibRegistry.BEHAVIOR_RUN_APP);
                            var dic = new Dictionary<string, object?> { [Common.CommonlibRegistry.ADDITIONAL_KEY] = addtionalRegKey };
                            dic[Common.CommonlibRegistry.ADDITIONAL_WP_INFO_KEY] = WallpaperInfo.JsonStringify();
                            App.GetService<EngineClient>().PostClientErrorAsync((int)result.ErrorType,
                                result.ErrMsg, dic.JsonStringify(), Common.CommonlibLang.启动壁纸失败错误类型);
                        }

                        result = null;
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, CommonlibLang.显示壁纸属性失败);
                    }
                    finally
                    {
                        // The delay sits in finally, so the throttle lasts one second after either
                        // success or an exception.
                        await Task.Delay(1000);
                        _isOperationEnabled = true;
                    }
                }

                return;
            }
        }

        ToastsHelper.ShowMainError(CommonlibLang.该本地壁纸不支持设置属性);
    }

    //判断旁观是否设置多屏展示，如果没有让用户选择 1屏 3屏 。
    [RelayCommand]
    private async void StartWallpaperScreensaver()
    {
        // Uses the same screen-choice gate as the desktop apply, but without the carousel check or
        // the manual wallpaper event.
        if (!App.GetService<IUserBehaviorReader>().HasChangedMultiDisplayConfig)
        {
            var knownResult = await App.GetService<MainWindow>().GetChooseScreenDialog().SafeShowAsync();
            //用户选择单屏，直接展示
            if (knownResult == ContentDialogResult.Primary)
            {
                ToastsHelper.ShowMainSuccess(CommonlibLang.启动旁观已经为您发送按单屏指令);
                await StartWallpaperScreensaver1();
            }
        }
        else
        {
            await StartWallpaperScreensaver1();
        }
    }

    private async Task StartWallpaperScreensaver1() //单独启动屏保
    {
        // A missing file only shows a toast. No result or error report follows on this path.
        if (!File.Exists(FilePath))
        {
            ToastsHelper.ShowMainError(CommonlibLang.本地壁纸路径不存在);
            return;
        }
        WallpaperType wpType;
        _ = Enum.TryParse<WallpaperType>(WallpaperInfo.Type, out wpType);
        //是标准包格式壁纸的话
        if (wpType == WallpaperType.EvsariaBiaoZhun)
        {
            Enum.TryParse<WallpaperType>(WallpaperInfo.DDBZType, out var sylaNoType);
            // Package wallpapers are routed by their parsed DDBZType and DDBZId. Other types use
            // WallpaperInfo.Id and the top-level type.
            await WallpaperSetHelper.DoSetPackageScreenSaver(WallpaperInfo.DDBZId, sylaNoType,
                FilePath);
        }
        else
        {
            await WallpaperSetHelper.DoSetNormalScreenSaver(WallpaperInfo.Id, wpType,
                FilePath);
        }
    }
}

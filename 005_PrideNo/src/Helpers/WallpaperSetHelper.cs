/*
 * Applies wallpapers, previews and screen savers through an RPC wallpaper service, then runs
 * follow-up prompts. The public retry wrappers call DoSetPackageWallpaperAsync or
 * DoSetNormalWallpaperAsync. The package path first gets a key and extracts the file through
 * GetPackageFileAsync. Both paths then reach SetNormalWallpaper, which checks the engine player
 * for scene formats and sends the request. A shared static status field refuses a new set
 * operation while another is in progress, and only the operation that claimed the status resets it
 * to Idle. On success, SetWallpaperSuccessResult opens the preview window for previews and then
 * ApplyWallpaperPostActions runs one follow-up dialog or navigation at most.
 */
using System.IO;
using System.Text;
using CommunityToolkit.Mvvm.Messaging;
using Common;
using Common.Consts;
using Common.Extensions;
using Common.Helpers;
using Common.Helpers.Pinvoke;
using Common.Interface;
using Common.Models;
using Common.Net;
using Common.Rpc;
using Common.Rpc.Interfaces;
using Common.Rpc.Models;
using Common.Services;
using Common.UI.Utils;
using Common.Utils;
using PrideNo.Gui.ViewModels;
using PrideNo.Gui.Views;
using PrideNo.Models;
using PrideNo.Net;
using PrideNo.Rpc;
using PrideNo.Services;
using PrideNo.Utils;
using Microsoft.UI.Xaml.Controls;
using Serilog;
using WallpaperRender.Interface;

namespace PrideNo.Helpers;

public static class WallpaperSetHelper
{
    /// <summary>
    /// The reason the auto-start prompt is needed, as chosen by CheckAutoStartDialog. None means no
    /// prompt. Each of the other three values selects the settings key that ShowAutoStartDialogOnly
    /// looks up for its help link.
    /// </summary>
    public enum AutoStartBannedStatus
    {
        None = 0,
        RegistryBanned = 1,
        ServiceAndTaskmgnBanned = 2,
        AllBanned = 3
    }

    /// <summary>
    /// Values of the shared _currentStatus gate. Any value other than Idle makes CheckCurrentStatus
    /// refuse a new set or preview.
    /// </summary>
    public enum WallpaperSetStatus
    {
        Idle = 0,
        SetWallpaperInProgress = 1,
        SetPreviewInProgress = 2
    }

    public const string AutoStartTipsUrl = "https://help.example/academy/details/startup";

    /// <summary>
    /// Shared by every set operation. DoSetPackageWallpaperAsync and DoSetNormalWallpaperAsync set
    /// it to a progress value after CheckCurrentStatus passes and restore Idle in their finally
    /// blocks. A refused call leaves it untouched, so it does not clear the status of the operation
    /// still running.
    /// </summary>
    public static WallpaperSetStatus _currentStatus = WallpaperSetStatus.Idle;

    public static void CloseCurrentPreview()
    {
        // Closes the window that SetWallpaperSuccessResult opens for a preview.
        App.GetService<MainWindow>().ClosePreviewWindow();
    }

    /// <summary>
    /// Returns true only while no set operation is running; otherwise it shows an info toast and
    /// returns false. It does not claim the status itself, so callers assign _currentStatus right
    /// after a true result.
    /// </summary>
    public static bool CheckCurrentStatus()
    {
        if (_currentStatus != WallpaperSetStatus.Idle)
        {
            ToastsHelper.ShowMainInfo("壁纸正要设置中~");
            return false;
        }

        return true;
    }

    public static async Task<ApplyResult> DoSetPackageWallpaperWithExceptionRetry(string id,
        WallpaperType format,
        string filePath, bool preview, bool propertyConfiguable,
        Dictionary<string, object> extArgs,
        bool showProperty = false, bool auto = false, bool fromUU = false,
        string? gameId = null, string? gameName = null)
    {
        // The same map is passed to both attempts, so the game keys and the retry marker written
        // below reach the second call.
        extArgs ??= new Dictionary<string, object>();
        // The game name is stored only together with a game id, and a missing name becomes an
        // empty string so that the name key is always present with the id.
        if (!string.IsNullOrEmpty(gameId))
        {
            extArgs[SetWallpaperExt.EXT_GAME_ID] = gameId;
            extArgs[SetWallpaperExt.EXT_GAME_NAME] = gameName ?? string.Empty;
        }

        var result = await DoSetPackageWallpaperAsync(id, format, filePath, preview, propertyConfiguable, extArgs,
            showProperty, auto, fromUU);
        // A null result comes from an exception swallowed inside DoSetPackageWallpaperAsync and is
        // returned without a retry. Only error codes for which NeedRetry is true get one more
        // attempt.
        if (result != null && result.ErrorType.NeedRetry())
        {
            var isScene = format.IsSceneWallpaperType();
            // For scene formats the second attempt is skipped when IsEngineRenderAvailable reports
            // no usable renderer, and the first result is returned as is.
            if (isScene && !await IsEngineRenderAvailable())
            {
                Log.Information("渲染器不可用");
                return result;
            }

            // The marker tells the inner method that this is the final attempt, so it shows the
            // error toast instead of deferring it. There is exactly one retry.
            extArgs[SetWallpaperExt.EXT_IS_RETRY] = true;
            Log.Error("Wait 2s to retry {0}", ErrorCode.EngineRenderError);
            result = await DoSetPackageWallpaperAsync(id, format, filePath, preview, propertyConfiguable, extArgs,
                showProperty, auto, fromUU);
            Log.Error("Retry result is {0}", result?.ErrorType);
        }

        return result;
    }

    /// <summary>
    /// Same single-retry flow as DoSetPackageWallpaperWithExceptionRetry, for a file that needs no
    /// package extraction. fromEditor is passed through to SetNormalWallpaper and to the
    /// property-window check.
    /// </summary>
    public static async Task<ApplyResult> DoSetNormalWallpaperWithExceptionRetry(string id, WallpaperType format,
        string filePath, bool preview, Dictionary<string, object>? extArgs = null, bool fromEditor = false)
    {
        // Created here when omitted, because the retry marker is written into it.
        extArgs ??= new Dictionary<string, object>();
        var result = await DoSetNormalWallpaperAsync(id, format, filePath, preview, extArgs, fromEditor);
        if (result != null && result.ErrorType.NeedRetry())
        {
            var isScene = format.IsSceneWallpaperType();
            if (isScene && !await IsEngineRenderAvailable())
            {
                Log.Information("渲染器不可用");
                return result;
            }

            extArgs[SetWallpaperExt.EXT_IS_RETRY] = true;
            Log.Error("Wait 2s to retry {0}", ErrorCode.EngineRenderError);
            result = await DoSetNormalWallpaperAsync(id, format, filePath, preview, extArgs, fromEditor);
            Log.Error("Retry result is {0}", result?.ErrorType);
        }

        return result;
    }

    /// <summary>
    /// Render support flags used by IsEngineRenderAvailable. On each call they are reloaded from
    /// the registry when both registry values exist, and from the version probes otherwise. Vulkan
    /// starts as supported and DirectX as unsupported until one of those sources sets them.
    /// </summary>
    private static bool vulkanRenderSupported = true;
    /// <summary>
    /// Set by ShowBatteryDialog. It is held only in memory, so it starts over with each process.
    /// </summary>
    private static bool batteryDialogShown;
    /// <summary>
    /// Set in the finally block of CheckVulkanVersion once the probe has returned data, whether the
    /// version check then passes, fails or throws.
    /// </summary>
    private static bool vulkanChecked;
    private static bool dxRenderSupported;

    /// <summary>
    /// 检查显卡显存和物理内存是否满足HTML互动壁纸最低要求
    /// 显卡显存：≥ 4 GB（任一显卡满足即可）
    /// 物理内存：≥ 2 GB
    /// 两个值可通过云端配置覆盖
    /// </summary>
    /// <returns>true表示满足要求，false表示不满足</returns>
    private static bool DoCheckDeviceRequirementHtmlMem()
    {
        // Defaults are 4 GB of video memory and 2 GB of physical memory. Both flags start true, so
        // a probe that returns nothing, or an exception, leaves the check passed.
        float minGpuMemoryGB = 4;
        float minPhysicMemoryGB = 2;
        var hasMinGpuMemory = true;
        var hasMinMemory = true;
        try
        {
            var registryValue = App.GetService<LogicSettingService>()
                .GetString(LogicSettingService.FIELD_NAME_PUBLIC_INFO, "html_gpu_ram");
            if (!registryValue.IsNullOrEmpty())
            {
                // The setting holds "gpu,memory" in GB, so "6,3" gives 6 GB and 3 GB. SafeFloat
                // falls back to 4 and 2 for unreadable parts. Without a comma divs[1] throws, the
                // catch logs it, and both flags stay true.
                var divs = registryValue.Split(",");
                minGpuMemoryGB = divs[0].SafeFloat(4);
                minPhysicMemoryGB = divs[1].SafeFloat(2);
            }

            // 检查显卡显存
            var gpuList = DeviceUtils.GetGpuInfo();
            var memoryInfo = DeviceUtils.GetMemoryInfo();

            // A missing GPU list leaves the GPU check passed. Otherwise one adapter at or above
            // the limit is enough.
            if (gpuList != null)
            {
                var hasMinGpuMemoryGpu = false;
                foreach (var gpu in gpuList)
                {
                    // GB are converted to bytes: 4 * 1024^3 = 4294967296, so a 4 GB card passes
                    // and a 3.9 GB card fails. The float product is cast to ulong before the
                    // comparison.
                    if (gpu.TotalMemory >= (ulong)(minGpuMemoryGB * 1024 * 1024 * 1024))
                    {
                        hasMinGpuMemoryGpu = true;
                        break; // 找到至少一个满足条件的显卡
                    }
                }

                if (!hasMinGpuMemoryGpu)
                {
                    hasMinGpuMemory = false;
                }
            }

            // 检查系统内存
            if (memoryInfo != null && memoryInfo.TotalMemory < (ulong)(minPhysicMemoryGB * 1024 * 1024 * 1024))
            {
                hasMinMemory = false;
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Device Requirement Check Failed");
        }

        // 两个条件都满足才返回true
        return hasMinGpuMemory && hasMinMemory;
    }

    /// <summary>
    /// Plain screen saver: the file goes straight to SetScreenSaver without extraction.
    /// </summary>
    public static async Task<ApplyResult> DoSetNormalScreenSaver(string id, WallpaperType format,
        string filePat)
    {
        return await SetScreenSaver(id, format, filePat);
    }

    /// <summary>
    /// Package screen saver: it passes preview false and a fresh empty map, so the key is always
    /// requested from the server rather than taken from extArgs. An extraction failure is returned
    /// unchanged and SetScreenSaver is not called.
    /// </summary>
    public static async Task<ApplyResult> DoSetPackageScreenSaver(string id, WallpaperType format,
        string filePath)
    {
        var (failed, file) = await GetPackageFileAsync(id, filePath, false, new Dictionary<string, object>());
        return failed ?? await SetScreenSaver(id, format, file);
    }

    /// <summary>
    /// The package's key (from extArgs, else asked of the server) and its extraction: the failure, or the
    /// extracted wallpaper file. Shared by the package wallpaper and the package screen saver.
    /// </summary>
    private static async Task<(ApplyResult? Failed, string File)> GetPackageFileAsync(string id, string filePath, bool preview,
        Dictionary<string, object> extArgs)
    {
        // A missing key, or a value that is not a string (the as cast yields null), counts as
        // empty and leads to the server request.
        var guidePara = extArgs.ContainsKey(SetWallpaperExt.EXT_GUIDE_TOASTS)
            ? extArgs[SetWallpaperExt.EXT_GUIDE_TOASTS] as string
            : string.Empty;
        if (guidePara.IsNullOrEmpty())
        {
            // The request carries the wallpaper id, the preview flag and the installed engine
            // player version.
            var result = await App.GetService<EngineClient>().GetEncryptKey(id, preview,
                PackageUtils.GetEnginePlayerVersion(), false);
            if (!result.IsSuccess)
            {
                // Each known error code maps to its own ErrorCode. A version mismatch notifies the
                // upgrade service. The limit and login errors start the login flow with the
                // preview or manual scene. Any other failure shows the generic failure toast.
                if (result.ErrCode == ApiErrors.CODE_PLAYER_VERSION_INCOMPATIBLE)
                {
                    App.GetService<UpgradeService>().OnEnginePlayerVersionIncompatible();

                    return (ApplyResult.MakeInformation(ErrorCode.CongfigVersionIncompatible), null);
                }

                if (result.ErrCode == ApiErrors.CODE_WALLPAPER_LIMIT_REACHED)
                {
                    // The login task is not awaited; the failure result is returned while the
                    // login flow runs.
                    LoginHelper.CheckAndTriggerLoginAsync(preview
                        ? GeneralConst.LOGIN_SCENE_MANUAL_SET_WALLPAPER_PREVIEW
                        : GeneralConst.LOGIN_SCENE_MANUAL_SET_WALLPAPER);
                    return (ApplyResult.MakeInformation(ErrorCode.WallpaperLimitReached), null);
                }

                if (result.ErrCode == ApiErrors.CODE_NEED_LOGIN)
                {
                    LoginHelper.CheckAndTriggerLoginAsync(preview
                        ? GeneralConst.LOGIN_SCENE_MANUAL_SET_WALLPAPER_PREVIEW
                        : GeneralConst.LOGIN_SCENE_MANUAL_SET_WALLPAPER);
                    return (ApplyResult.MakeInformation(ErrorCode.NeedLogin), null);
                }

                ToastsHelper.ShowMainError(GeneralConst.STR_SET_FAILED_TIPS);
                return (ApplyResult.MakeInformation(ErrorCode.EncriptKeyGetFailed), null);
            }

            // A successful response can still carry an empty key, which the next check rejects.
            guidePara = result.Data!.EncryptKey;
        }

        if (guidePara.IsNullOrEmpty())
        {
            ToastsHelper.ShowMainError(GeneralConst.STR_SET_FAILED_TIPS);
            return (ApplyResult.MakeInformation(ErrorCode.EncriptKeyEmpty), null);
        }

        Log.Debug("[Retry] Fetching encrypted key for {RequestedWallpaperId}", id);

        // The package is extracted with the key into the shared extract directory. The result must
        // name a folder, carry data and give an original file name.
        var packageInfo =
            await App.GetService<WallpaperPackageService>().ExtractCustomPackageAsync(filePath,
                WallpaperDirHelper.GetWallpaperExtractDir(),
                guidePara);

        if (packageInfo == null || packageInfo.path.IsNullOrEmpty() || packageInfo.data == null ||
            packageInfo.data.originalfile.IsNullOrEmpty())
        {
            ToastsHelper.ShowMainError(GeneralConst.STR_SET_FAILED_TEXT);
            return (ApplyResult.MakeInformation(ErrorCode.PackageExtractFailed), null);
        }

        // The wallpaper file is the original file inside the extracted folder. It must exist on
        // disk; otherwise the same extract failure is reported.
        var filePathGot = Path.Combine(packageInfo.path, packageInfo.data.originalfile);
        if (!File.Exists(filePathGot))
        {
            ToastsHelper.ShowMainError(GeneralConst.STR_SET_FAILED_TEXT);
            return (ApplyResult.MakeInformation(ErrorCode.PackageExtractFailed), null);
        }

        // Success is signalled by a null failure, and callers use the path only in that case.
        return (null, filePathGot);
    }

    /// <summary>
    /// Sends the file to the wallpaper service with a 30 second limit and reports success once the
    /// call completes. A missing client or any exception gives SetScreenSaverFailed, so callers get
    /// a result rather than an exception.
    /// </summary>
    private static async Task<ApplyResult> SetScreenSaver(string id, WallpaperType format, string filePath)
    {
        try
        {
            var client = await App.GetService<WallpaperServiceClient>().GetClient();
            if (client != null)
            {
                await client.SetScreenSaverAsync(format, filePath).WithTimeoutAsync(TimeSpan.FromSeconds(30));
                return ApplyResult.MakeSuccess();
            }

            Log.Error("Rpc client {Client} is not available", "IWallpaperRpcService");
        }
        catch (Exception e)
        {
            Log.Error(e, "Failed to set screensaver");
        }

        return ApplyResult.MakeInformation(ErrorCode.SetScreenSaverFailed);
    }

    /// <summary>
    /// Closes one applied wallpaper. As an async void method it cannot be awaited, so the try/catch
    /// is the only place its errors are handled, and failures are only logged.
    /// </summary>
    public static async void CloseWallpaper(ApplyedInformation applyedWallpaper)
    {
        try
        {
            var client = await App.GetService<WallpaperServiceClient>().GetClient();
            if (client != null)
            {
                await client.CloseWallpaperAsync(applyedWallpaper).WithTimeoutAsync(TimeSpan.FromSeconds(10));
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "CloseWallpaper failed");
        }
    }

    /// <summary>
    /// Same pattern as CloseWallpaper, for every wallpaper the service has open.
    /// </summary>
    public static async void CloseAllWallpapers()
    {
        try
        {
            var client = await App.GetService<WallpaperServiceClient>().GetClient();
            if (client != null)
            {
                await client.CloseAllWallpaperAsync().WithTimeoutAsync(TimeSpan.FromSeconds(10));
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "CloseAllWallpapers failed");
        }
    }

    /// <summary>
    /// 尝试设置壁纸。
    /// 通过壁纸id找到壁纸详情，执行对应的设置命令。
    /// </summary>
    /// <param name="wallapperId"></param>
    public static async Task TrySetWallpaperById(String wallapperId, bool preview, bool fromUU = false)
    {
        // The view model comes from the manage service, and its commands do the download,
        // extraction and apply work.
        var vm = App.GetService<WallpaperManageService>().GetWallpaperDetailViewModel(wallapperId);
        try
        {
            // fromUU takes precedence over preview and runs the apply command, just as the
            // non-preview branch does. A null command is skipped without error.
            if (fromUU)
            {
                var task = (vm.ApplyCurrentWallpaperCommand?.ExecuteAsync(null));
                if (task != null) await task;
            }
            else if (preview)
            {
                var task = (vm.PreviewCommand?.ExecuteAsync(null));
                if (task != null) await task;
            }
            else
            {
                var task = (vm.ApplyCurrentWallpaperCommand?.ExecuteAsync(null));
                if (task != null) await task;
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "TrySetWallpaperById failed");
        }
        finally
        {
            // When the command returns, the wallpaper may still be downloading or extracting.
            // Completion is logged only when neither is in progress.
            if (!vm.DownloadingOrExtracting)
            {
                Log.Information("壁纸设置命令执行完成");
            }
            else
            {
                Log.Information("壁纸正在下载或解压中");
            }
        }
    }

    public static async Task<bool> IsEngineRenderAvailable()
    {
        // Registry values cache earlier probe results. renderMinPatch is read through SafeInt, and
        // the hardware access mode is compared as a string against the software-mode constant.
        var regOk = RegistryHelper.GetConfigRegistryValue(RegistryHelper.EXT_REG_DEVICE_RENDER_SUPPORT);
        var regDxOk = RegistryHelper.GetConfigRegistryValue(RegistryHelper.EXT_RED_DEVICE_RENDER_DX_SUPPORT);
        var renderMinPatch = RegistryHelper.GetConfigRegistryValue(RegistryHelper.EXT_RER_DEVICE_RENDER_MIN_PATCH)
            .SafeInt();
        var hardwareAccessMode = RegistryHelper.GetConfigRegistryValue(RegistryHelper.EXT_REG_HARDWARE_ACCESS_MODE)
            .SafeString();
        var isSoftwareMode = hardwareAccessMode == GeneralConst.HARDWARE_MODE_SOFTWARE;

        // 1. get registry
        if (regOk is null || regDxOk is null)
        {
            await CheckVulkanVersion();
            await CheckDxVersion();
        }
        else
        {
            vulkanRenderSupported = regOk.SafeBool();
            dxRenderSupported = regDxOk.SafeBool();
        }

        // && binds tighter than ||. Software mode needs DirectX, or Vulkan with a positive patch
        // value. Other modes need DirectX with a positive patch value, or Vulkan. For example,
        // with DirectX supported, Vulkan not supported and renderMinPatch 0, software mode gives
        // true and any other mode gives false.
        if (isSoftwareMode)
        {
            return dxRenderSupported || vulkanRenderSupported && renderMinPatch > 0;
        }

        return dxRenderSupported && renderMinPatch > 0 || vulkanRenderSupported;
    }

    /// <summary>
    /// Probes render API support and stores the DirectX result both in the registry and in
    /// dxRenderSupported, so a later IsEngineRenderAvailable can read it from the registry. A null
    /// probe result changes nothing.
    /// </summary>
    public static async Task CheckDxVersion()
    {
        var support = await VulkanUtils.GetSupportRenderApiVersion();
        if (support == null)
        {
            Log.Error("Engine Render Support Failed!!! Please Check The Registry.");
            return;
        }

        RegistryHelper.SetConfigRegistryValue(RegistryHelper.EXT_RED_DEVICE_RENDER_DX_SUPPORT, support.DxVersion.Support);
        dxRenderSupported = support.DxVersion.Support;
        Log.Information("Engine Render Support Dx {0}", dxRenderSupported);
    }

    private static async Task CheckVulkanVersion()
    {
        // hardStandard holds the minimum version. It keeps its constructed values unless the
        // settings supply at least three parts.
        var hardStandard = new VulkanUtils.VulkanVersion();
        var support = await VulkanUtils.GetSupportRenderApiVersion();
        if (support == null)
        {
            Log.Error("Engine Render Support Failed!!! Please Check The Registry.");
            return;
        }

        try
        {
            // A missing Vulkan device id counts as no usable device. Support is cleared, and the
            // event is posted as a client error and tracked with an unknown device.
            if (support.VulkanVersion.DeviceID.IsNullOrEmpty())
            {
                Log.Error("Render.Engine.Support.Vulkan device not found");
                vulkanRenderSupported = false;
                App.GetService<EngineClient>().PostClientErrorAsync(ErrorEvents.Render_Level_Engine_Env,
                    "引擎渲染器不支持，未获取到Vulkan设备", support.JsonStringify(), GeneralConst.MODULE_RENDER);

                var emptyMap = new Dictionary<string, object>();
                emptyMap["VulkanDevice"] = "unknown";
                App.GetService<SensorsReporter>().Track("ESVulkanNotSupport", emptyMap);
                return;
            }

            // The minimum comes from the setting as "major.minor.patch", for example "1.2.0". With
            // fewer than three parts the minimum stays as constructed, and any parts after the
            // third are ignored.
            var strs = App.GetService<LogicSettingService>()
                .GetString(LogicSettingService.FIELD_NAME_PUBLIC_INFO, "min_vulkan_version")
                .Split(".");
            if (strs.Length >= 3)
            {
                hardStandard.Major = (uint)strs[0].SafeInt();
                hardStandard.Minor = (uint)strs[1].SafeInt();
                hardStandard.Patch = (uint)strs[2].SafeInt();
            }

            var device = support.VulkanVersion;

            // Compares major, then minor, then patch. Any passing case returns with
            // vulkanRenderSupported unchanged. For example, device 1.2.131 against a minimum of
            // 1.2.135 fails on patch, while 1.3.0 passes on minor.
            if (device.Major > hardStandard.Major
                || (device.Major == hardStandard.Major && device.Minor > hardStandard.Minor)
                || (device.Major == hardStandard.Major && device.Minor == hardStandard.Minor &&
                    device.Patch >= hardStandard.Patch))
            {
                return;
            }

            // Below the minimum, support is cleared and the probe data is posted as a client
            // error, logged and tracked.
            vulkanRenderSupported = false;
            App.GetService<EngineClient>().PostClientErrorAsync(ErrorEvents.Render_Level_Engine_Env,
                "引擎渲染器不支持，小于最低Vulkan版本要求", support.JsonStringify(), GeneralConst.MODULE_RENDER);
            Log.Error("Render.Engine.Support.Vulkan {0}", support.JsonStringify());

            var map = new Dictionary<string, object>();
            map["VulkanDevice"] = device.JsonStringify();
            App.GetService<SensorsReporter>().Track("ESVulkanNotSupport", map);
        }
        catch (Exception e)
        {
            Log.Error(e, "Failed to check vulkan");
        }
        finally
        {
            vulkanChecked = true;
        }
    }

    /// <summary>
    /// Returns true when a prompt was needed and has been shown and closed, and false when
    /// CheckAutoStartDialog found nothing to ask.
    /// </summary>
    public static async Task<bool> ShowAutoStartDialog(bool auto = false)
    {
        var status = CheckAutoStartDialog(auto);
        if (status == AutoStartBannedStatus.None)
        {
            return false;
        }

        await ShowAutoStartDialogOnly(status);
        return true;
    }

    /// <summary>
    /// Shows a one-time notice configured in the cloud settings. The in-memory handled flag stops
    /// repeat work within this process, and the registry once-flag stops it across runs.
    /// </summary>
    public static async Task ShowTencentCompetitiveDialog()
    {
        if (tencentDialogHandled) return;

        if (RegistryHelper.CheckOnceFlagOnTencentInfo())
        {
            tencentDialogHandled = true;
            return;
        }

        // Only display mode 1 shows the notice. Any other mode, including the default 0, marks the
        // notice handled in memory and in the registry so it is never evaluated again.
        var tenMgr = App.GetService<LogicSettingService>()
            .GetInt(LogicSettingService.FIELD_NAME_PUBLIC_INFO, "tencent_info_display_mode", 0);
        if (tenMgr != 1)
        {
            tencentDialogHandled = true;
            RegistryHelper.SetOnceFlagOnTencentInfo(true);
            Log.Warning("Tencent Dialog Not On Mode Display = {0}", tenMgr);
            return;
        }

        // A recorded behaviour for this dialog key, a failed process check or empty notice content
        // returns without setting a flag, so a later call checks again.
        if (RegistryHelper.CheckBehaviorOnWebDialog("tencent_competitive_warning"))
        {
            return;
        }

        if (!ProcessHelper.ChecKTencentDesktopGo())
        {
            return;
        }

        var content =
            App.GetService<LogicSettingService>().GetString(LogicSettingService.FIELD_NAME_PUBLIC_INFO,
                "tencent_info");
        if (content.IsNullOrEmpty())
        {
            return;
        }

        // Both flags are set before the dialog opens, so the notice appears once at most even when
        // the dialog is dismissed.
        tencentDialogHandled = true;
        RegistryHelper.SetOnceFlagOnTencentInfo(true);

        var dialogConfig = WebDialogConfig.FromConfigStr(content);
        await App.GetService<MainWindow>().ShowWebConfirmDialogAsync(
            "重要通知",
            dialogConfig.WebContent,
            null,
            GeneralConst.BTN_TEXT_CONFIRM,
            "tencent_competitive_warning",
            dialogConfig.Width, dialogConfig.Height
        );
    }

    /// <summary>
    /// In-memory flag for the notice above. It is set whenever the notice is shown or ruled out for
    /// good.
    /// </summary>
    private static bool tencentDialogHandled;

    /// <summary>
    /// Maps the current startup state to a prompt reason. An automatic apply, a disabled AutoStart
    /// setting or any earlier answer to the prompt gives None.
    /// </summary>
    public static AutoStartBannedStatus CheckAutoStartDialog(bool auto)
    {
        if (auto)
        {
            return AutoStartBannedStatus.None;
        }

        if (!App.GetService<IUserSettingsService>().Settings.AutoStart)
        {
            return AutoStartBannedStatus.None;
        }

        // Both behaviour values read as -1 when absent. ShowAutoStartDialogOnly writes 0 to both
        // before showing the prompt, so once it has appeared this check always returns None.
        var startSetValue = RegistryHelper.GetBehaviorRegistryValue(RegistryHelper.REG_START_UP_STATUS).SafeInt(-1);
        var autoStartSetValue = RegistryHelper.GetBehaviorRegistryValue(RegistryHelper.REG_AUTO_START_STATUS)
            .SafeInt(-1);
        if (startSetValue != -1 || autoStartSetValue != -1)
        {
            Log.Warning("Autostart was confirmed by user {AutoStart} {StartUp}", autoStartSetValue, startSetValue);
            return AutoStartBannedStatus.None;
        }

        // Not auto-starting with both the service and the task-manager entry disabled gives
        // AllBanned; not auto-starting in any other case gives RegistryBanned. Auto-starting with
        // both disabled gives ServiceAndTaskmgnBanned, and auto-starting otherwise gives None.
        var startServiceBanned = WindowsStartup.IsServiceManual(WindowsStartup.REG_NAME_SERVICE);
        var taskManagerBanned = WindowsStartup.IsStartupItemTaskMgnDisabled(WindowsStartup.REG_NAME_START_UP);

        var isAutoStart = WindowsStartup.IsAutoStart();
        if (!isAutoStart)
        {
            Log.Information("重启后设置的壁纸被关闭的问题");

            if (startServiceBanned && taskManagerBanned)
            {
                return AutoStartBannedStatus.AllBanned;
            }

            return AutoStartBannedStatus.RegistryBanned;
        }

        if (startServiceBanned && taskManagerBanned)
        {
            return AutoStartBannedStatus.ServiceAndTaskmgnBanned;
        }

        return AutoStartBannedStatus.None;
    }

    public static async Task ShowAutoStartDialogOnly(AutoStartBannedStatus status)
    {
        App.GetService<SensorsReporter>().Track("auto_start_warning_start", null);

        // Both values are written before the dialog, so CheckAutoStartDialog treats the prompt as
        // answered even if it is dismissed.
        RegistryHelper.SetBehaviorRegistryValue(RegistryHelper.REG_START_UP_STATUS, 0); // 未点击
        RegistryHelper.SetBehaviorRegistryValue(RegistryHelper.REG_AUTO_START_STATUS, 0);

        var result = await App.GetService<MainWindow>().ShowMessageDialogAsync(
            "强烈建议开启开机启动",
            "现在去开启吗？",
            true, null, false, GeneralConst.BTN_TEXT_CANCEL, "去开启", 540
        );

        if (result == ContentDialogResult.Primary)
        {
            // The help link is itself a settings lookup: truthUrl is a key in the public settings,
            // chosen by status. When that key has no value, the default auto-start tips link opens
            // instead. For example, RegistryBanned looks up the register-banned key.
            var url = GeneralConst.AutoStartTipsUrl;
            var truthUrl = GeneralConst.AutoStartBannedStatusAllBannedHelpUrl;
            if (status == AutoStartBannedStatus.AllBanned)
            {
                truthUrl = GeneralConst.AutoStartBannedStatusAllBannedHelpUrl;
            }
            else if (status == AutoStartBannedStatus.ServiceAndTaskmgnBanned)
            {
                truthUrl = GeneralConst.AutoStartBannedStatusTaskMgnHelpUrl;
            }
            else if (status == AutoStartBannedStatus.RegistryBanned)
            {
                truthUrl = GeneralConst.AutoStartBannedStatusRegisterBannedHelpUrl;
            }

            var cloudUrl = App.GetService<LogicSettingService>().GetString(
                LogicSettingService.FIELD_NAME_PUBLIC_INFO, truthUrl);
            // The launch is not awaited. Only the click is tracked.
            _ = Windows.System.Launcher.LaunchUriAsync(new Uri(cloudUrl.IsNullOrEmpty() ? url : cloudUrl));
            App.GetService<SensorsReporter>().Track("auto_start_warning_clicked", null);
        }
        else
        {
            App.GetService<SensorsReporter>().Track("auto_start_warning_not_clicked", null);
        }
    }

    public static async Task ShowBatteryDialog()
    {
        if (batteryDialogShown)
        {
            Log.Information("构建号低于构建最低等级");
        }

        batteryDialogShown = true;
        // The content comes from the cloud setting or, when empty, the built-in default.
        // FromConfigStr turns it into the HTML body and the dialog size.
        var cloudDesc = App.GetService<LogicSettingService>()
            .GetString(LogicSettingService.FIELD_NAME_PUBLIC_INFO, "full_screen_tips");
        if (cloudDesc.IsNullOrEmpty())
        {
            cloudDesc = GeneralConst.FULL_SCREEN_TIPS; // 默认值
        }

        var dialogConfig = WebDialogConfig.FromConfigStr(cloudDesc);

        App.GetService<SensorsReporter>().Track("battery_dialog_ready", null);
        var result = await App.GetService<MainWindow>().ShowWebConfirmDialogAsync(
            "省点电吧",
            dialogConfig.WebContent,
            "去设置",
            "我知道了",
            GeneralConst.WEB_DIALOG_TYPE_BATTERY_TIPS,
            dialogConfig.Width, dialogConfig.Height
        );
        // The primary button opens app settings scrolled to the full-screen pause rule.
        if (result == ContentDialogResult.Primary)
        {
            App.GetService<SensorsReporter>().Track("battery_dialog_goset", null);
            App.GetService<MainRouterService>().GotoAppSettingsPage(new()
            {
                {
                    PageNavigationHelper.KEY_TAB_SCROLL_TO_SELECTED_ITEM,
                    AppSettingsController.FullScreenPauseRuleKey
                }
            });
        }
    }

    /// <summary>
    /// 显示Html和带有redirectUrl壁纸的首次游戏壁纸登录引导。
    /// </summary>
    /// <returns>HTML游戏壁纸引导是否已经展示.</returns>
    public static async Task<bool> ShowHtmlGameWallpaperGuideIfNeeded()
    {
        // Returns false when the behaviour registry already records this dialog type. The return
        // value tells ApplyWallpaperPostActions whether to stop after this guide.
        if (RegistryHelper.CheckBehaviorOnWebDialog(GeneralConst.WEB_DIALOG_TYPE_WALLPAPER_LOGIN_TIPS))
        {
            return false;
        }

        var content = App.GetService<LogicSettingService>().GetString(
            LogicSettingService.FIELD_NAME_PUBLIC_INFO,
            "wallpaper_tips");
        if (content.IsNullOrEmpty())
        {
            // Built-in fallback in the same width, height and body JSON form that FromConfigStr
            // reads.
            content = """
            {
                "width": 300,
                "height": 90,
                "body": "<font size=\"11.2\">HTML游戏互动壁纸渲染<br />结果如有疑问，请联系<a href=\"https://community.example/group\">壁纸助手交流群</a>反馈</font>"
            }
            """;
        }

        var dialogConfig = WebDialogConfig.FromConfigStr(content);

        await App.GetService<MainWindow>().ShowWebConfirmDialogAsync(
            "通知",
            dialogConfig.WebContent,
            null,
            "好的",
            GeneralConst.WEB_DIALOG_TYPE_WALLPAPER_LOGIN_TIPS,
            dialogConfig.Width,
            dialogConfig.Height);

        return true;
    }

    /// <summary>
    /// Runs follow-up steps after a successful apply, in priority order. Each branch that acts
    /// returns, so one apply triggers at most one of these: the HTML game guide, the per-game
    /// account page, the music binding guide, the auto-start prompt, the visitor login, the device
    /// warning, or a first-run dialog.
    /// </summary>
    private static async Task ApplyWallpaperPostActions(ApplyedInformation? finalAppliedInfo, bool preview,
        bool auto = false, bool fromUU = false, bool skipWallpaperInfo = false)
    {
        var supportCloudMusic = false;
        var hasGameId = false;
        var isHtmlGameWallpaper = false;
        string? gameIdLikeStr = null;
        try
        {
            // Wallpaper details are fetched only for package applies. DoSetNormalWallpaperAsync
            // passes skipWallpaperInfo true, so for normal applies the three flags below stay
            // false. A failed lookup is logged and also leaves them false.
            if (!skipWallpaperInfo && !string.IsNullOrEmpty(finalAppliedInfo?.ApplyedId))
            {
                var res = await App.GetService<EngineClient>().GetWallpaper(finalAppliedInfo.ApplyedId);
                if (res?.Data != null)
                {
                    if (res.Data.SupportCloudMusic)
                    {
                        supportCloudMusic = true;
                    }

                    if (!string.IsNullOrEmpty(res.Data.GameId))
                    {
                        hasGameId = true;
                        gameIdLikeStr = res.Data.GameId;
                    }

                    // An HTML game wallpaper is an HtmlInType whose interaction field equals the
                    // game value, compared case-insensitively.
                    if (res.Data.Format == WallpaperType.HtmlInType
                        && string.Equals(res.Data.HtmlInteraction, GeneralConst.HTML_INTERACTION_GAME,
                            StringComparison.OrdinalIgnoreCase))
                    {
                        //含有redirectUrl字段的游戏壁纸
                        isHtmlGameWallpaper = true;
                    }
                }
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "获取壁纸信息失败");
        }

        // The guide ends the chain only when it was actually shown; otherwise the later checks
        // still run.
        if (isHtmlGameWallpaper && !auto)
        {
            if (await ShowHtmlGameWallpaperGuideIfNeeded())
            {
                return; // 显示游戏壁纸引导弹窗
            }
        }

        // The account page opens once per game id. The id is marked before navigating, so a failed
        // navigation is not repeated.
        if (hasGameId && !auto && !preview)
        {
            var userBehavior = App.GetService<IUserBehaviorReader, UserBehaviorProvider>();
            if (!userBehavior.HasShownGameWallpaperLoginGuideForGame(gameIdLikeStr))
            {
                userBehavior.MarkShownGameWallpaperLoginGuideForGame(gameIdLikeStr);
                // 跳转到壁纸的游戏账号页面
                try
                {
                    // An activation failure is only logged, and navigation still goes ahead.
                    App.GetService<MainWindow>().ActivateMainWindow();
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "ActivateMainWindow failed");
                }

                await MainRouterService.OpenGameAccountPage(gameIdLikeStr);
                return;
            }
        }

        //云音乐场景处理
        if (supportCloudMusic && !auto && !preview)
        {
            var userBehavior = App.GetService<IUserBehaviorReader, UserBehaviorProvider>();
            var routerService = App.GetService<MainRouterService>();
            // Visitors get the player-binding guide once, and logged-in users get the
            // login-success binding once; both wait 2 seconds first. A visitor who has already
            // seen the guide falls through to the later checks.
            if (LoginHelper.IsVisitor())
            {
                if (!userBehavior.HasShownCloudMusicLoginGuide)
                {
                    await Task.Delay(2000);
                    await routerService.BindingMusicPlayer();
                    userBehavior.HasShownCloudMusicLoginGuide = true;
                    // Also marks the visitor as having set a wallpaper, which skips the visitor
                    // login prompt further down on later applies.
                    userBehavior.HasSetWallpaperUseVisitor = true;
                    return;
                }
            }
            else if (LoginHelper.IsLogin() && !userBehavior.HasGuidedCloudMusicLoginFromWallpaper)
            {
                await Task.Delay(2000);
                App.GetService<MainWindow>().ActivateMainWindow();
                MusicPlayerLauncher.BindingLoginSuccess();
                userBehavior.HasGuidedCloudMusicLoginFromWallpaper = true;
                return;
            }
        }

        // The auto-start prompt is considered only for real applies. CheckAutoStartDialog itself
        // returns None for automatic ones.
        if (!preview)
        {
            var banType = CheckAutoStartDialog(auto);
            if (banType != AutoStartBannedStatus.None)
            {
                ShowAutoStartDialogOnly(banType);
                return;
            }
        }

        // Visitor login is offered once per behaviour record, and not for automatic or fromUU
        // applies. The flag is set before the login flow starts.
        if (!App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasSetWallpaperUseVisitor
            && LoginHelper.IsVisitor()
            && !auto
            && !fromUU)
        {
            App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasSetWallpaperUseVisitor = true;
            LoginHelper.CheckAndTriggerLoginAsync(GeneralConst.LOGIN_SCENE_MANUAL_SET_WALLPAPER);
            return;
        }

        // Because of short-circuit order, the hardware probe runs only while the warning has not
        // been shown. Automatic applies and previews still run the probe but never get the dialog.
        if (!App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasShownDeviceRequirement
            && !DoCheckDeviceRequirementHtmlMem()
            && !auto
            && !preview)
        {
            // 设置壁纸生效时，检测设备性能
            App.GetService<IUserBehaviorReader, UserBehaviorProvider>()
                .HasShownDeviceRequirement = true;
            var content =
                App.GetService<LogicSettingService>().GetString(LogicSettingService.FIELD_NAME_PUBLIC_INFO,
                    "device_tips");
            if (content.IsNullOrEmpty()) content = GeneralConst.DEVIDE_TIPS;

            var dialogConfig = WebDialogConfig.FromConfigStr(content);
            var result = await App.GetService<MainWindow>().ShowWebConfirmDialogAsync(
                "提醒",
                dialogConfig.WebContent,
                "去优化",
                GeneralConst.BTN_TEXT_CANCEL,
                null,
                dialogConfig.Width, dialogConfig.Height
            );
            if (result == ContentDialogResult.Primary)
            {
                // The primary button switches the full-screen pause rule to MediumScreenPause
                // through the settings view model.
                App.GetService<AppSettingsViewModel>().AppFullscreenPause = AppRulesEnum.MediumScreenPause;
            }

            return;
        }

        // firstRun ends up true only when the album guide was not yet shown and the service
        // reports that the applied wallpaper uses an album cover. In every other case the
        // first-set branch is tried.
        var firstRun = !App.GetService<IUserBehaviorReader, UserBehaviorProvider>()
            .HasShownWallpaperUseAlbum;
        if (firstRun)
        {
            firstRun = await ShowAlbumUseGuide(finalAppliedInfo);
        }

        // The album dialog also needs a non-preview apply, and its flag is set before the dialog
        // is shown.
        if (firstRun && !preview)
        {
            App.GetService<IUserBehaviorReader, UserBehaviorProvider>()
                .HasShownWallpaperUseAlbum = true;

            var outstr =
                App.GetService<LogicSettingService>().GetString(
                    LogicSettingService.FIELD_NAME_PUBLIC_INFO,
                    "wallpaper_use_album_guide");
            if (outstr.IsNullOrEmpty())
                outstr = GeneralConst.FIRST_USE_ALBUM_GUIDE_TIPS;

            var dialogConfig = WebDialogConfig.FromConfigStr(outstr);
            await App.GetService<MainWindow>().ShowWebConfirmDialogAsync(
                "设置成功, 第一步已完成～",
                dialogConfig.WebContent,
                null,
                GeneralConst.BTN_TEXT_CONFIRM,
                null,
                dialogConfig.Width,
                dialogConfig.Height);
        }
        else if (!App.GetService<IUserBehaviorReader, UserBehaviorProvider>()
                     .HasShownWallpaperFirstSet && !auto && !preview)
        {
            // The first-set dialog appears once, for manual non-preview applies. Its primary
            // button opens app settings at the first-set item.
            App.GetService<IUserBehaviorReader, UserBehaviorProvider>()
                .HasShownWallpaperFirstSet = true;

            var content =
                App.GetService<LogicSettingService>().GetString(
                    LogicSettingService.FIELD_NAME_PUBLIC_INFO,
                    "wallpaper_first_set");

            if (content.IsNullOrEmpty())
                content = GeneralConst.FIRST_SET_WALLPAPER_TIPS;

            var dialogConfig = WebDialogConfig.FromConfigStr(content);
            var result = await App.GetService<MainWindow>().ShowWebConfirmDialogAsync(
                "设置成功, 第一步已完成～",
                dialogConfig.WebContent,
                "去设置",
                GeneralConst.BTN_TEXT_CONFIRM,
                null,
                dialogConfig.Width, dialogConfig.Height
            );
            if (result == ContentDialogResult.Primary)
            {
                App.GetService<MainWindow>().GotoAppSettingsPage(new()
                {
                    {
                        PageNavigationHelper.KEY_TAB_SCROLL_TO_SELECTED_ITEM,
                        AppSettingsController.FirstSetWallpaperKey
                    }
                });
            }
        }
    }

    /// <summary>
    /// Applies a packaged wallpaper. It claims the shared status, asks for confirmation when the
    /// same id is already shown on another screen, gets the extracted file, applies it through
    /// SetNormalWallpaper as non-native, and then runs the success steps. An exception is logged
    /// and the method returns whatever result it held by then, which can be null.
    /// </summary>
    private static async Task<ApplyResult?> DoSetPackageWallpaperAsync(string id, WallpaperType format,
        string filePath, bool preview, bool propertyConfiguable,
        Dictionary<string, object> extArgs,
        bool showProperty = false, bool auto = false, bool fromUU = false)
    {
        ApplyResult? resultGot = null;
        // Stays true unless this call was refused, so the finally block resets only a status that
        // this call set.
        var resetStatus = true;
        try
        {
            Log.Information("壁纸打包设置操作开始");
            Log.Debug("壁纸打包设置 id {RequestedWallpaperId}", id);

            if (!CheckCurrentStatus())
            {
                Log.Information("壁纸任务操作中被忽略");
                resetStatus = false;
                return ApplyResult.MakeInformation(ErrorCode.CanNotStartSetWallpapler);
            }

            _currentStatus = preview ? WallpaperSetStatus.SetPreviewInProgress : WallpaperSetStatus.SetWallpaperInProgress;

            var usedWallpapers = new List<ApplyedInformation>();
            // The list of wallpapers in use comes from a pooled pipe connection with a 2 second
            // limit. A missing client or an empty list skips the duplicate check.
            var client = await App.GetService<RpcClientPool>().ConnectToAsync<IWallpaperRpcService>(
                Common.Rpc.Constants.WallpaperServiceNamePipeName
            );
            if (client != null)
            {
                var wallpapers = await client.GetUsedWallpapers()
                    .WithTimeoutAsync(TimeSpan.FromSeconds(2), null);
                if (!wallpapers.IsNullOrEmpty())
                {
                    usedWallpapers.InsertRange(0, wallpapers);
                }
            }

            // Only the first entry with this id matters. On a multi-screen per-screen layout the
            // user is asked to confirm, and a Secondary answer ends the call with
            // OperationCancelled.
            foreach (var usedWallpaper in usedWallpapers)
            {
                if (usedWallpaper.ApplyedId != id)
                {
                    continue;
                }

                if (App.GetService<IDisplayService>().IsMultiScreen()
                    && App.GetService<IUserSettingsService>().Settings.WallpaperArrangement == WallpaperArrangement.PerScreen)
                {
                    var confirmResult = await App.GetService<MainWindow>().ShowMessageDialogAsync(
                        "壁纸已在使用中",
                        "该壁纸已在其他屏幕上使用，是否继续应用？",
                        true, GeneralConst.BTN_TEXT_CANCEL, false, null, "继续应用", 540);
                    if (confirmResult == ContentDialogResult.Secondary)
                    {
                        return ApplyResult.MakeInformation(ErrorCode.OperationCancelled);
                    }
                }

                break;
            }

            // Scene format is rejected here, after the status was claimed; the finally block still
            // resets it.
            if (format == WallpaperType.Scene)
            {
                ToastsHelper.ShowMainError("壁纸格式有误");
                return ApplyResult.MakeInformation(ErrorCode.Failed);
            }

            if (!auto)
            {
                ToastsHelper.ShowMainInfo("正在应用壁纸…");
            }

            var (failed, filePathGot) = await GetPackageFileAsync(id, filePath, preview, extArgs);
            if (failed != null)
            {
                return failed;
            }

            Log.Debug("[Retry] Decrypt File OK {RequestedWallpaperId}", id);

            // Package files are always sent as non-native and never as coming from the editor.
            resultGot = await SetNormalWallpaper(id, format, filePathGot, preview, extArgs,
                false, false);
            if (!resultGot.Success)
            {
                // Cancellation and ApplyExternalException get no toast. A retryable error on the
                // first attempt, without EXT_IS_RETRY, is only logged so that the retry wrapper
                // can try again. Otherwise the toast shows the error message and level, or the
                // generic text at Info level when the message is empty.
                if (resultGot.ErrorType != ErrorCode.OperationCancelled &&
                    resultGot.ErrorType != ErrorCode.ApplyExternalException)
                {
                    if (resultGot.ErrorType.NeedRetry() && !extArgs.ContainsKey(SetWallpaperExt.EXT_IS_RETRY))
                    {
                        Log.Information("Info[{Code}] will retry in next call", (int)resultGot.ErrorType);
                    }
                    else
                    {
                        ToastsHelper.ShowApplyError(resultGot.ErrMsg.IsNullOrEmpty()
                                ? GeneralConst.STR_SET_FAILED
                                : resultGot.ErrMsg,
                            resultGot.ErrMsg.IsNullOrEmpty() ? ApplyErrorLevel.Info : (ApplyErrorLevel)resultGot.ErrorLevel);
                    }
                }

                return resultGot;
            }

            Log.Debug("[Retry] SetWallpaper ok {RequestedWallpaperId}", id);

            // JMRecordWallpaper is called only for logged-in, non-preview applies, and its task is
            // not awaited.
            if (LoginHelper.IsLogin() && !preview)
            {
                Log.Warning("当前设置了一个静态壁纸");

                App.GetService<EngineClient>().JMRecordWallpaper(id);
            }
            else
            {
                Log.Warning("当前正在预览壁纸");
            }

            // A failure of the flush or of the PPT-mode check is only logged; the apply still
            // counts as successful.
            try
            {
                // 等待系统桌面更新完成
                NativeMethods.DwmFlush();

                Log.Information("已通知桌面刷新壁纸");
                WindowHelper.CheckPPTModeAndModify();
            }
            catch (Exception)
            {
                Log.Error("无法通过DwmFlush backup方案");
            }

            // The property window opens for non-preview applies of a configurable format when the
            // package allows it and the user has never configured properties, has
            // AlwaysShowProperties on, or the caller set showProperty.
            if (!preview && format.CanSetPropertiesWallpaperType() && propertyConfiguable
                && (!App.GetService<IUserBehaviorReader>().HasConfigWallpaperProperty
                    || App.GetService<IUserSettingsService>().Settings.AlwaysShowProperties
                    || showProperty))
            {
                await WallpaperPropertyHelper.TryShowPropertyConfigWindow(
                    resultGot.Applyed!, false, false, auto);
            }

            // With screen saver sync on, the same extracted file is also set as the screen saver.
            // If that fails, its result is returned and the success steps and toast are skipped,
            // although the wallpaper stays applied.
            if (!preview && App.GetService<IUserSettingsService>().Settings.ScreenSaverAutoWallpaper)
            {
                var screenSaverResult = await SetScreenSaver(id, format, filePathGot);
                if (!screenSaverResult.Success)
                {
                    ToastsHelper.ShowApplyError(screenSaverResult.ErrMsg.IsNullOrEmpty()
                            ? GeneralConst.STR_SET_FAILED
                            : screenSaverResult.ErrMsg,
                        screenSaverResult.ErrMsg.IsNullOrEmpty() ? ApplyErrorLevel.Info : (ApplyErrorLevel)screenSaverResult.ErrorLevel);
                    return screenSaverResult;
                }
            }

            // skipWallpaperInfo is false here, so ApplyWallpaperPostActions fetches the wallpaper
            // details for the game, HTML and music checks.
            SetWallpaperSuccessResult(resultGot.Applyed, preview, auto, fromUU, false);

            // The sync wording is used when screen saver or lock screen sync is on, and also for
            // every preview.
            if (App.GetService<IUserSettingsService>().Settings.ScreenSaverAutoWallpaper
                ||
                App.GetService<IUserSettingsService>().Settings.LockScreenAutoWallpaper
                || preview)
            {
                ToastsHelper.ShowMainSuccess("成功同步其他壁纸相关设置");
            }
            else
            {
                ToastsHelper.ShowMainSuccess("操作成功");
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "SetPackageWallpaper failed");
        }
        finally
        {
            if (resetStatus)
            {
                _currentStatus = WallpaperSetStatus.Idle;
            }
        }

        return resultGot;
    }

    /// <summary>
    /// Applies a file that needs no extraction, sending it as native. Scene format is rejected
    /// before the status is claimed, so that early return leaves the status untouched.
    /// </summary>
    private static async Task<ApplyResult?> DoSetNormalWallpaperAsync(string id, WallpaperType format,
        string filePath, bool preview, Dictionary<string, object> extArgs, bool fromEditor = false)
    {
        if (format == WallpaperType.Scene)
        {
            ToastsHelper.ShowMainError("壁纸格式有误");
            return ApplyResult.MakeInformation(ErrorCode.Failed);
        }

        ApplyResult? result = null;
        var resetStatus = true;
        try
        {
            if (!CheckCurrentStatus())
            {
                resetStatus = false;
                return ApplyResult.MakeInformation(ErrorCode.CanNotStartSetWallpapler);
            }

            _currentStatus = preview ? WallpaperSetStatus.SetPreviewInProgress : WallpaperSetStatus.SetWallpaperInProgress;

            result = await SetNormalWallpaper(id, format, filePath, preview, extArgs, true, fromEditor);
            if (!result.Success)
            {
                if (result.ErrorType != ErrorCode.OperationCancelled &&
                    result.ErrorType != ErrorCode.ApplyExternalException)
                {
                    if (result.ErrorType.NeedRetry() && !extArgs.ContainsKey(SetWallpaperExt.EXT_IS_RETRY))
                    {
                        Log.Information("Info[{Code}] will retry in next call", (int)result.ErrorType);
                    }
                    else
                    {
                        ToastsHelper.ShowApplyError(result.ErrMsg.IsNullOrEmpty()
                                ? GeneralConst.STR_SET_FAILED
                                : result.ErrMsg,
                            result.ErrMsg.IsNullOrEmpty() ? ApplyErrorLevel.Info : (ApplyErrorLevel)result.ErrorLevel);
                    }
                }

                return result;
            }

            if (LoginHelper.IsLogin() && !preview)
            {
                Log.Information("当前设置了一个静态壁纸 {RequestedWallpaperId}", id);
                App.GetService<EngineClient>().JMRecordWallpaper(id);
            }
            else
            {
                Log.Warning("当前正在预览壁纸");
            }

            try
            {
                // 等待系统桌面更新完成
                NativeMethods.DwmFlush();

                Log.Information("已通知桌面刷新壁纸");
                WindowHelper.CheckPPTModeAndModify();
            }
            catch (Exception)
            {
                Log.Error("无法通过DwmFlush backup方案");
            }

            // Only editor applies open the property window here, without the user-behaviour
            // conditions used for packages.
            if (!preview && fromEditor && format.CanSetPropertiesWallpaperType())
            {
                await WallpaperPropertyHelper.TryShowPropertyConfigWindow(
                    result.Applyed!, preview, fromEditor, false);
            }

            if (!preview && App.GetService<IUserSettingsService>().Settings.ScreenSaverAutoWallpaper)
            {
                var screenSaverResult = await SetScreenSaver(id, format, filePath);
                if (!screenSaverResult.Success)
                {
                    ToastsHelper.ShowApplyError(screenSaverResult.ErrMsg.IsNullOrEmpty()
                            ? GeneralConst.STR_SET_FAILED
                            : screenSaverResult.ErrMsg,
                        screenSaverResult.ErrMsg.IsNullOrEmpty() ? ApplyErrorLevel.Info : (ApplyErrorLevel)screenSaverResult.ErrorLevel);
                    return screenSaverResult;
                }
            }

            // skipWallpaperInfo is true, so no wallpaper details are fetched and the game, HTML
            // and music steps never run for normal applies.
            SetWallpaperSuccessResult(result.Applyed, preview, false, false, true);

            if (App.GetService<IUserSettingsService>().Settings.ScreenSaverAutoWallpaper
                ||
                App.GetService<IUserSettingsService>().Settings.LockScreenAutoWallpaper
                || preview)
            {
                ToastsHelper.ShowMainSuccess("成功同步其他壁纸相关设置");
            }
            else
            {
                ToastsHelper.ShowMainSuccess("操作成功");
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "SetNormalWallpaper failed");
        }
        finally
        {
            if (resetStatus)
            {
                _currentStatus = WallpaperSetStatus.Idle;
            }
        }

        return result;
    }

    /// <summary>
    /// Shows the preview window for the time left, then runs ApplyWallpaperPostActions. The notice
    /// dialog runs first and its duration is subtracted from the preview length: with the default
    /// 45 and a notice that took 5 seconds, the window gets 40. With no time left the window is not
    /// opened.
    /// </summary>
    private static async Task SetWallpaperSuccessResult(ApplyedInformation? finalAppliedInfo, bool preview,
        bool auto = false, bool fromUU = false, bool skipWallpaperInfo = false)
    {
        var stopwatch = new System.Diagnostics.Stopwatch();
        stopwatch.Start();
        await ShowTencentCompetitiveDialog();
        stopwatch.Stop();

        var elapsedSeconds = stopwatch.Elapsed.Seconds;
        var remainSeconds = App.GetService<LogicSettingService>()
            .GetInt(LogicSettingService.FIELD_NAME_GENERAL, "preview_seconds", 45) - elapsedSeconds;
        if (preview && remainSeconds > 0)
        {
            App.GetService<MainWindow>().ShowPreviewWindow(finalAppliedInfo, remainSeconds);
        }

        await ApplyWallpaperPostActions(finalAppliedInfo, preview, auto, fromUU, skipWallpaperInfo);
    }

    /// <summary>
    /// Sends one apply or preview request to the wallpaper service. For scene formats it first
    /// checks the engine player and may stop with a version error, hand the request to the upgrade
    /// view model, or ask the user to continue despite render problems. Without a service reply,
    /// the result is WallpaperServiceNotStart, SetWallpaperTimeout or SetWallpaperFailed.
    /// </summary>
    private static async Task<ApplyResult> SetNormalWallpaper(string id, WallpaperType format,
        string filePath,
        bool preview, Dictionary<string, object> extArgs, bool isNative,
        bool fromEditor = false)
    {
        ErrorCode errorCode = default;
        try
        {
            var client = await App.GetService<WallpaperServiceClient>().GetClient();

            if (client != null)
            {
                if (format.IsSceneWallpaperType())
                {
                    // A null reply matches none of the statuses below, so the apply goes ahead
                    // without the render check.
                    var playerVersionInfo = await client.CheckEnginePlayerVersion().WithTimeoutAsync(
                        TimeSpan.FromSeconds(10), null);
                    Log.Information("CheckEnginePlayerVersion result is null {IsNull}", playerVersionInfo == null);
                    // Incompatible ends the call and shows the player's message as an error toast.
                    if (playerVersionInfo?.Status == CheckEnginePlayerVersionResp.EnginePlayerStatus.Incompatible)
                    {
                        ToastsHelper.ShowMainError(playerVersionInfo.ErrorMsg);
                        return ApplyResult.MakeInformation(ErrorCode.IncompatibleEnginePlayerVersion,
                            playerVersionInfo.ErrorMsg);
                    }

                    // Outdated also ends the call. The primary button only opens the upgrade help
                    // link.
                    if (playerVersionInfo?.Status == CheckEnginePlayerVersionResp.EnginePlayerStatus.Outdated)
                    {
                        var upgradeResult = await App.GetService<MainWindow>().ShowMessageDialogAsync(
                            "希望更新封装器吗？",
                            "当前壁纸封装器版本较旧，建议更新以获得更好的体验",
                            true, GeneralConst.BTN_TEXT_CANCEL, false, null, GeneralConst.BTN_TEXT_UPGRADE, 480);
                        if (upgradeResult == ContentDialogResult.Primary)
                        {
                            _ = Windows.System.Launcher.LaunchUriAsync(new Uri(GeneralConst.EnginePlayerUpgradeHelpUrl));
                        }

                        return ApplyResult.MakeInformation(ErrorCode.IncompatibleEnginePlayerVersion,
                            playerVersionInfo.ErrorMsg);
                    }

                    // NeedUpgrade stores the whole request in the upgrade view model and turns on
                    // its tips. ApplyExternalException tells both callers not to show a toast.
                    if (playerVersionInfo?.Status == CheckEnginePlayerVersionResp.EnginePlayerStatus.NeedUpgrade)
                    {
                        var upgradeViewModel = App.GetService<EnginePlayerUpgradeViewModel>();
                        upgradeViewModel.ShowTips = true;
                        var nativeWallpaperInfo = new NativeWallpaperInfo();
                        nativeWallpaperInfo.WallpaperId = id;
                        nativeWallpaperInfo.FilePath = filePath;
                        nativeWallpaperInfo.IsPreview = preview;
                        nativeWallpaperInfo.IsNative = isNative;
                        nativeWallpaperInfo.Format = format;
                        nativeWallpaperInfo.FromEditor = fromEditor;
                        upgradeViewModel.SetWallpaperId(nativeWallpaperInfo);
                        return ApplyResult.MakeInformation(ErrorCode.ApplyExternalException);
                    }

                    // The flag first holds whether the player reported OK; only then is render
                    // availability checked, and the flag becomes its inverse. For example, status
                    // OK with no usable renderer gives true and shows the warning. The primary
                    // button continues, and any other result cancels.
                    var renderUnavailable =
                        playerVersionInfo?.Status == CheckEnginePlayerVersionResp.EnginePlayerStatus.OK;
                    if (renderUnavailable)
                    {
                        renderUnavailable = !await IsEngineRenderAvailable();
                    }

                    if (renderUnavailable)
                    {
                        var cloudDesc = App.GetService<LogicSettingService>().GetString(
                            LogicSettingService.FIELD_NAME_PUBLIC_INFO,
                            "engine_render_demote_tips");
                        if (cloudDesc.IsNullOrEmpty())
                            cloudDesc = GeneralConst.ENGINE_RENDER_DEMOTE_TIPS; // 默认值

                        var dialogConfig = WebDialogConfig.FromConfigStr(cloudDesc);
                        var result = await App.GetService<MainWindow>().ShowWebConfirmDialogAsync(
                            "壁纸引擎兼容性警告",
                            dialogConfig.WebContent,
                            GeneralConst.BTN_TEXT_CONTINUE,
                            GeneralConst.BTN_TEXT_CANCEL,
                            null,
                            dialogConfig.Width, dialogConfig.Height
                        );
                        if (result != ContentDialogResult.Primary)
                        {
                            return ApplyResult.MakeInformation(ErrorCode.OperationCancelled);
                        }
                    }
                }
                else
                {
                    // Non-scene formats clear any pending upgrade request and hide its tips.
                    var upgradeViewModel = App.GetService<EnginePlayerUpgradeViewModel>();
                    upgradeViewModel.ShowTips = false;
                    upgradeViewModel.ClearWallpaperId();
                }

                if (preview)
                {
                    Log.Information("Set Native Wallpaper ID:{RequestedWallpaperId}", id);
                    // The preview length comes from preview_seconds (default 45) and is passed as
                    // the repeat count. The call must finish within 180 seconds; otherwise
                    // Task.WaitAsync throws TimeoutException, which maps to SetWallpaperTimeout.
                    var repeatCount = App.GetService<LogicSettingService>()
                        .GetInt(LogicSettingService.FIELD_NAME_GENERAL, "preview_seconds", 45);
                    var result = await client.SetWallpaperPreviewAsync(id, format, filePath,
                        WallpaperHelper.EncryptTokenStr(),
                        repeatCount,
                        extArgs).WaitAsync(TimeSpan.FromSeconds(180));

                    Log.Information("SetNativeWallpaper ID:{RequestedWallpaperId} Result {Cod}", id,
                        result.ErrCode);

                    // The service's numeric error code is cast directly to ErrorCode.
                    return ApplyResult.MakeInformation((ErrorCode)result.ErrCode, result.ApplyedWallpaper);
                }
                else
                {
                    Log.Information("Set Non Native Wallpaper id: {RequestedWallpaperId}", id);
                    // Same 180 second limit as the preview call. isNative is passed through only
                    // on this path.
                    var result = await client.SetWallpaperAsync(id, format, filePath,
                        WallpaperHelper.EncryptTokenStr(),
                        isNative,
                        extArgs).WaitAsync(TimeSpan.FromSeconds(180));
                    Log.Information("SetWallpaper id:{RequestedWallpaperId} result {Cod}", id,
                        result.ErrCode);
                    if (result.Success)
                    {
                        // The desktop's HTML wallpaper record (CheckCarouselStatus): this id if it
                        // is one, else none.
                        await App.GetService<ILocalSettingsService>().SaveSettingAsync(Common.Constants.HtmlWallpaperApplyCacheKey,
                            new DesktopHtmlWallpaperApplyDto { WallpaperId = format.IsWebWallpaperType() ? id : null });
                    }
                    return ApplyResult.MakeInformation((ErrorCode)result.ErrCode, result.ApplyedWallpaper);
                }
            }

            // Reached only when no client was returned.
            Log.Error("Rpc client {Client} is not available", "IWallpaperRpcService");
            errorCode = ErrorCode.WallpaperServiceNotStart;
        }
        catch (TimeoutException)
        {
            // Thrown by WaitAsync when the service takes longer than 180 seconds.
            errorCode = ErrorCode.SetWallpaperTimeout;
        }
        catch (Exception e)
        {
            errorCode = ErrorCode.SetWallpaperFailed;
            Log.Error(GeneralConst.CHECK_ENGINE_RENDER_TIPS);
            Log.Error(e, "Failed to set wallpaper");
        }

        Log.Error("Set wallpaper failed");
        return ApplyResult.MakeInformation(errorCode);
    }

    /// <summary>
    /// Asks the service, within 2 seconds, whether the applied wallpaper uses an album cover. An
    /// empty window field, no client or an exception gives false. The answer decides whether
    /// ApplyWallpaperPostActions shows the album dialog.
    /// </summary>
    private static async Task<bool> ShowAlbumUseGuide(ApplyedInformation? applyedWallpaper)
    {
        var useAlbumCover = false;
        if (applyedWallpaper.Window.IsNullOrEmpty())
        {
            return useAlbumCover;
        }

        try
        {
            var client = await App.GetService<WallpaperServiceClient>().GetClient();
            if (client != null)
            {
                useAlbumCover = await client.IsUseAlbumCover(applyedWallpaper)
                    .WithTimeoutAsync(TimeSpan.FromSeconds(2), false);
            }
            else
            {
                Log.Error("Rpc client {Client} is not available", "IWallpaperRpcService");
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "ShowAlbumUseGuide failed");
        }

        return useAlbumCover;
    }
}

/*
 * Handles the wallpaper player's calls to the scene engine and related server lookups: checking
 * the GPU's Vulkan driver against a server-configured minimum, fetching wallpaper keys, restarting
 * the player process, and forwarding audio, file-cleanup, save and close requests. Each engine
 * request gets an RPC proxy from the shared RpcClientPool over the scene engine pipe, bounds the
 * call with a timeout, and returns false when the proxy is null or an exception is caught. The
 * audio and cleanup requests first wait for the engine player to report ready. The Vulkan check
 * writes its verdict to ISVULKAN_SUPPORT, the registry and hasCheckedSupportVulkan, which the rest
 * of the partial class shares.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Extensions;
using Common.Helpers;
using Common.Interface;
using Common.Models;
using Common.Net;
using Common.Rpc.Interfaces;
using Common.Services;
using Common.Utils;
using Serilog;
using WallpaperRender.Interface;
using static Common.Utils.IpcIdentifiers;

namespace ElbeLix.Services;

public partial class WallpaperPlayerService : IWallpaperPlayerDelegate
{
    /// <summary>
    /// Queries the driver's Vulkan support, reads the minimum version from the server's customize
    /// settings, and clears ISVULKAN_SUPPORT when the GPU has no device ID or an older driver.
    /// </summary>
    private async Task CheckSupporVulkanVersion()
    {
        VulkanUtils.VulkanVersion vulkanVersion = new VulkanUtils.VulkanVersion();
        var renderApi = await VulkanUtils.GetSupportRenderApiVersion();
        // Returning here skips the finally block, so neither the registry flag nor
        // hasCheckedSupportVulkan is updated on this path.
        if (renderApi == null) {
            Log.Error(Strings.ERR_OBTAIN_SUPPORT_VULKAN_VERSION_FAILED);
            return;
        }
        try
        {
            RegistryHelper.SetConfigRegistryValue(Strings.CONFIGKEY_VULKAN_API_VER, VulkanUtils.VulkanApiVersion);
            // An empty device ID is treated as no Vulkan-capable GPU: the failure is posted to the
            // server and tracked, and the finally block still stores false and marks the check
            // done.
            if (renderApi.VulkanVersion.DeviceID.IsNullOrEmpty())
            {
                Log.Error(Strings.ERR_CURRENT_GPU_NOT_SUPPORT_VULKAN);
                ISVULKAN_SUPPORT = false;
                App.GetService<ElbeLix.Net.EngineClient>().PostClientErrorAsync(10011,Strings.ERR_CURRENT_GPU_NOT_SUPPORT_VULKAN, renderApi.JsonStringify(),Strings.EMPTY,Strings.EMPTY);
                Dictionary<string, object> propeties = new Dictionary<string, object>();
                propeties[Strings.ERR_MSG] = Strings.ERR_UNSUPPORT_GPU;
                App.GetService<SensorsReporter>().Track(Strings.SENSORS_CHECKGPUSUPPORT,propeties);
                return;
            }
            // The settings are a nested dictionary; only the Vulkan version entry under the engine
            // key is read. If the request fails or the entry is absent, the required version keeps
            // whatever new VulkanVersion() holds.
            var engineSettingsResult = await App.GetService<ElbeLix.Net.EngineClient>().GetCustomizeSettings(Strings.SETTINGS_ENGINE_KEY);
            
            if (engineSettingsResult.IsSuccess)
            {
                foreach (var kvp in engineSettingsResult.Data)
                {
                    if (kvp.Key == Strings.SETTINGS_ENGINE_KEY)
                    {
                        foreach (var innerKvp in kvp.Value)
                        {
                            if (innerKvp.Key == Strings.SETTINGS_ENGINE_VULKAN_VERSION)
                            {
                                string[] parts = innerKvp.Value.Split(Strings.VECTOR_SPLITCHAR, StringSplitOptions.None);
                                // Fewer than three parts leaves the required version unchanged;
                                // parts after the third are ignored.
                                if (parts.Length >= 3)
                                {
                                    vulkanVersion.Major = (uint)parts[0].SafeInt();
                                    vulkanVersion.Minor = (uint)parts[1].SafeInt();
                                    vulkanVersion.Patch = (uint)parts[2].SafeInt();
                                }
                            }
                        }
                    }
                }
            }
            
            var driverVersion = renderApi.VulkanVersion;
            // Compares major, then minor, then patch, so a driver equal to the minimum passes.
            // Example: driver 1.3.250 against required 1.3.200 has equal major and minor and 250
            // >= 200, so it returns with support left as is.
            if (driverVersion.Major > vulkanVersion.Major || 
                (driverVersion.Major == vulkanVersion.Major && driverVersion.Minor > vulkanVersion.Minor) || 
                (driverVersion.Major == vulkanVersion.Major && driverVersion.Minor == vulkanVersion.Minor && driverVersion.Patch >= vulkanVersion.Patch ))
            {
                return;
            }
            // Reached only when the driver is older than the required version.
            ISVULKAN_SUPPORT = false;
            App.GetService<ElbeLix.Net.EngineClient>().PostClientErrorAsync(10011,Strings.ERR_VULKAN_VER_LESS,renderApi.JsonStringify(),Strings.EMPTY,Strings.EMPTY);
            Log.Error(Strings.ERR_DRIVE_VULKAN_VER_LESS_FORMAT, renderApi.JsonStringify());
            Dictionary<string, object> errPropeties = new Dictionary<string, object>();
            errPropeties[Strings.ERR_MSG] = driverVersion.JsonStringify();
            App.GetService<SensorsReporter>().Track(Strings.SENSORS_CHECKGPUSUPPORT,errPropeties);
        }
        catch (Exception ex)
        {
            Log.Error(ex, Strings.ERR_CHECK_GPU_UNSUPPORT);
        }
        finally
        {
            // Runs after the early returns inside try and after caught exceptions, so the stored
            // flag always matches ISVULKAN_SUPPORT once the capability query has succeeded.
            RegistryHelper.SetConfigRegistryValue(Strings.ISUNSUPPORT, ISVULKAN_SUPPORT);
            hasCheckedSupportVulkan = true;
        }
    }

    private async Task<string> GetDecryptKey(string wallpaperId)
    {
        var resp = await App.GetService<ElbeLix.Net.EngineClient>().GetEncryptKey(wallpaperId, false, PackageUtils.GetEnginePlayerVersion(), false);
        if (!resp.IsSuccess)
        {
            Log.Error(Strings.ERR_GET_ENCRYPT_KEY, resp.ErrMsg);
            // An empty string signals that no key could be obtained.
            return Strings.EMPTY;
        }
        return resp.Data.EncryptKey;
    }

    /// <summary>
    /// Returns true on client or network errors; otherwise true only when the server returned a
    /// non-empty key. A server-side failure with null data gives false.
    /// </summary>
    private async Task<bool> WaitForKnock(string wallpaperId)
    {
        var resp = await App.GetService<Net.EngineClient>().GetEncryptKey(wallpaperId, false, PackageUtils.GetEnginePlayerVersion(), false);
        if (!resp.IsSuccess && resp.ErrCode.IsClientOrNetworkError())
            return true;
        return resp.Data != null && !resp.Data.EncryptKey.IsNullOrEmpty();
    }

    private async Task DoCloseWallpaper()
    {
        // Acquiring and releasing at once waits for any in-progress process start to finish before
        // _processId is checked.
        await _semaphoreSlimForStartProcess.WaitAsync();
        _semaphoreSlimForStartProcess.Release();
        if (_processId == null)
        {
            ResetToken();
            Log.Information(Strings.MSG_CLOSE_WALLPAPERPLAYER);
            // With no running process, the token is reset and a new player process start is
            // attempted.
            await InternalTryStartWallpaperPlayerProcess();
        }
        else
        {
            Log.Warning(Strings.MSG_WALLPAPERCOUNT_IGNORE_CLOSE);
        }
    }

    private async Task<bool> EnableTargetWPAudio(string wallpaperId, bool isEnable)
    {
        Log.Information("Enable wallpaper audio");
        var errCode = await WaitEnginePlayerReady();
        if (errCode != ErrorCode.EC_SUCCESS)
            return false;
        try
        {
            var service = await App.GetService<Common.Rpc.RpcClientPool>()
                .ConnectToAsync<ISceneEngineRpcService>(SENGINE_SERVICE_PIPENAME);
            if (service != null)
            {
                // The engine must answer within two seconds.
                return await service.EnableAudio(wallpaperId, isEnable).WithTimeoutAsync(TimeSpan.FromSeconds(2.0));
            }
        }
        catch (Exception e)
        {
            Log.Error(e, Strings.ERR_EXCEP_ENABLE_WP_AUDIO, wallpaperId);
        }
        return false;
    }

    private async Task<bool> DeleteUselessFile(string targetFile, bool checkDepenDir)
    {
        Log.Information("Delete useless file");
        var errCode = await WaitEnginePlayerReady();
        if (errCode != ErrorCode.EC_SUCCESS)
            return false;
        try
        {
            var service = await App.GetService<Common.Rpc.RpcClientPool>()
                .ConnectToAsync<ISceneEngineRpcService>(SENGINE_SERVICE_PIPENAME);
            if (service != null)
            {
                // File cleanup gets a longer 20-second limit than the other engine calls.
                return await service.DeleteUselessFile(targetFile, checkDepenDir).WithTimeoutAsync(TimeSpan.FromSeconds(20.0)); ;
            }
        }
        catch (Exception e)
        {
            Log.Error(e, Strings.ERR_EXCEP_DEL_USERLESS_FILE, targetFile);
        }
        return false;
    }

    /// <summary>
    /// 保存壁纸引擎里配置的属性
    /// </summary>
    public async Task<bool> SaveUserProperties(string strId)
    {
        try
        {
            var service = await App.GetService<Common.Rpc.RpcClientPool>().ConnectToAsync<ISceneEngineRpcService>(Common.Utils.IpcIdentifiers.SENGINE_SERVICE_PIPENAME);
            if (service != null)
            {
                // 清理特效数据
                if (_previewEffectsCache.ContainsKey(strId))
                {
                    // Only this wallpaper's preview effects are dropped, but the whole view
                    // effects cache is cleared below.
                    _previewEffectsCache.Remove(strId);
                }
                _viewEffectsCache.Clear();
                Serilog.Log.Information("保存UserProperties: {strId}", strId);
                await service.SaveUserProperties(strId).WithTimeoutAsync(TimeSpan.FromSeconds(2));
                Serilog.Log.Information($"保存UserProperties完成");
                // The save call's result is discarded; the returned value is whether the engine
                // closed the wallpaper after saving.
                return await service.CloseWallpaper(strId).WithTimeoutAsync(TimeSpan.FromSeconds(2));
            }
        }
        catch (Exception e)
        {
            Serilog.Log.Error(e, Strings.ERR_EXCEP_SAVE_USERPROPERTIES, strId);
        }
        return false;
    }

    private async Task<string> GetSystemUser()
    {
        // A logged-in user's ID comes first, then a visitor's ID. If neither applies, the user ID
        // is still returned as the fallback.
        if (App.GetService<IUserTokenReader, Common.UI.Services.UserTokenReaderImpl>().IsLogin())
            return App.GetService<IUserTokenReader, Common.UI.Services.UserTokenReaderImpl>().GetUserId();
        if (App.GetService<IUserTokenReader, Common.UI.Services.UserTokenReaderImpl>().IsVisitor())
            return App.GetService<IUserTokenReader, Common.UI.Services.UserTokenReaderImpl>().GetVisitorId();
        return App.GetService<IUserTokenReader, Common.UI.Services.UserTokenReaderImpl>().GetUserId();
    }
}

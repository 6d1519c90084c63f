/*
 * Connects the wallpaper player service to an external scene engine over RPC and manages starting
 * the engine player. The query methods share one pattern. They wait for WaitEnginePlayerReady, get
 * an ISceneEngineRpcService client from the RpcClientPool under RpcConstants.EventKVRofScene, then
 * make one call bounded to two seconds. A non-Success wait, a null client or an exception turns
 * into false. The other methods fetch a wallpaper token from EngineClient, report slow RPC
 * timings, ask the scene engine to flush its log, and decide whether the engine player should be
 * installed, left alone or started.
 */
using System.Collections.Concurrent;
using Common;
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Rpc;
using Common.Rpc.Interfaces;
using Common.Rpc.Models;
using Common.Utils;
using ElbeLix.Net;
using Serilog;
using WallpaperRender;
using WallpaperRender.Interface;

namespace ElbeLix.Services
{
    /// <summary>
    /// wallpaper player service
    /// </summary>
    public partial class WallpaperPlayerService : IWallpaperPlayerDelegate
    {
        /// <summary>
        /// Passes appId, uid and version (default 1) straight to EngineClient and returns the token
        /// from the response data on success.
        /// </summary>
        private async Task<string> GetWallpaperToken(string appId, string uid, int version = 1)
        {
            var response = await App.GetService<EngineClient>().GetWallpaperToken(appId, uid, version);
            if (!response.IsSuccess)
            {
                Log.Error("GetWallpaperToken failed, errMsg: {ErrMsg}", response.ErrMsg);
                // An empty string is the failure signal, so callers must treat an empty token as
                // "no token" rather than expect an exception.
                return "";
            }

            return response.Data.Token;
        }
        
        /// <summary>
        /// set UI Ready
        /// </summary>
        private async Task<bool> SetSceneEngineReady(string extras)
        {
            Log.Information("SetUIReady enter, extras:{Extras}", extras);

            //wait engine player ready
            var result = await WaitEnginePlayerReady();
            // Any code other than Success stops here, before any RPC connection is attempted.
            if (result != ErrorCode.Success)
            {
                Log.Warning("WaitEnginePlayerReady failed,errorCode:{Result}, extra={Extras}", result, extras);
                return false;
            }
            
            Log.Information("WaitEnginePlayerReady success");
            
            try
            {
                //get szc rpc client
                var sceneEngineRpcClient =
                    await App.GetService<RpcClientPool>()
                        .ConnectToAsync<ISceneEngineRpcService>(
                            RpcConstants.EventKVRofScene);
                // A null client and a not-ready player both yield false, so callers cannot tell
                // the two cases apart from the result.
                if (sceneEngineRpcClient == null)
                {
                    Log.Warning("SceneEngineRpcClient is null, extras:{Extras}", extras);
                    return false;
                }

                // The value returned is the scene engine's IsContainsCloudMusic answer for extras.
                // The two-second bound keeps this caller from waiting on an unresponsive engine
                // process.
                var ret = await sceneEngineRpcClient.IsContainsCloudMusic(extras).WithTimeoutAsync(TimeSpan.FromSeconds(2));
                Log.Information("IsContainsCloudMusic result:{result},extra={Extra}", ret, extras);
                return ret;
            }
            catch (Exception exception)
            {
                Log.Error(exception, "SetUIReady error, extras:{Extras}", extras);
            }

            // Reached only after the catch block has logged an exception.
            return false;
        }

        /// <summary>
        /// check whether the scene engine UI is ready
        /// </summary>
        private async Task<bool> IsSceneEngineUiReady(string extras)
        {
            Log.Information("IsUiReady enter");
            //wait engine player ready
            var result = await WaitEnginePlayerReady();
            if (result != ErrorCode.Success)
            {
                return false;
            }
            try
            {
                //get szc rpc client
                var sceneEngineRpcClient =
                    await App.GetService<RpcClientPool>()
                        .ConnectToAsync<ISceneEngineRpcService>(
                            RpcConstants.EventKVRofScene);
                if (sceneEngineRpcClient == null)
                {
                    return false;
                }
                // Passes through the scene engine's IsUiReady answer. Timeouts and RPC errors land
                // in the catch and become false.
                return await sceneEngineRpcClient.IsUiReady(extras).WithTimeoutAsync(TimeSpan.FromSeconds(2));
            }
            catch (Exception exception)
            {
                Log.Error(exception, "IsUiReady error, extras:{Extras}", extras);
            }

            return false;
        }

        /// <summary>
        /// check whether the scene uses the album cover
        /// </summary>
        private async Task<bool> SetSceneEngineReadyWCS(string extras)
        {
            Log.Information("SetUIReady enter");
            //wait engine player ready
            var result = await WaitEnginePlayerReady();
            if (result != ErrorCode.Success)
            {
                return false;
            }
            try
            {
                //get szc rpc client
                var sceneEngineRpcClient =
                    await App.GetService<RpcClientPool>()
                        .ConnectToAsync<ISceneEngineRpcService>(
                            RpcConstants.EventKVRofScene);
                if (sceneEngineRpcClient == null)
                {
                    return false;
                }
                // The result is the scene engine's IsUseAlbumCover answer for extras, not a
                // readiness flag.
                return await sceneEngineRpcClient.IsUseAlbumCover(extras).WithTimeoutAsync(TimeSpan.FromSeconds(2));
              
            }
            catch (Exception exception)
            {
                Log.Error(exception, "SetUIReadyWCS error, extras:{Extras}", extras);
            }

            return false;
        }

        private async Task CheckRpcSentryExpection(long spendTime)
        {
            // Below 30000 (in the caller's units of spendTime) nothing is reported. For example,
            // 29999 returns at once, while 30000 posts a report.
            if (spendTime < 30000)
            {
                return;
            }
            try
            {

                // Posts client error 10022 under the engine.rpc category, with a JSON body holding
                // spend_time and the current AppVersion.
                await App.GetService<EngineClient>().PostClientErrorAsync(10022, "engine.rpc", new Dictionary<string, object>() {{ "spend_time", spendTime }}.JsonStringify(), "", AppVersion);

            }
            catch (Exception exception)
            {
                // Reporting failures are logged and swallowed so a failed report never propagates
                // to the RPC caller that measured the time.
                Log.Error(exception, "CheckRpcSentryExpection error:{exception.Message}");
            }
        }

        private async Task FlushPlayerLog()
        {
            // Checks the existing connection first, so flushing the log never opens a new
            // connection just for logging.
            if (!App.GetService<RpcClientPool>().CheckRpcConnection(RpcConstants.EventKVRofScene))
            {
                Log.Warning("sceneEngineRpcClient is null");
            }
            else
            {
                Log.Information("fe_app_rpc_log");
            
                try
                {
                    var sceneEngineRpcClient = await App.GetService<RpcClientPool>().ConnectToAsync<ISceneEngineRpcService>(RpcConstants.EventKVRofScene);
                    Log.Information("start fe_app_rpc_log");
                    // WaitAsync bounds the flush to two seconds and throws TimeoutException when
                    // it expires, which the first catch handles separately from other errors.
                    var ok = await sceneEngineRpcClient?.FlushLog().WaitAsync(TimeSpan.FromSeconds(2));
                    Log.Information("fe_app_rpc_log {Result}", ok);
                    
                }
                catch (TimeoutException e)
                {
                    Log.Error(e, "fe_app_rpc_log Timeout");
                }
                catch (Exception exception)
                {
                    Log.Error(exception, "FlushPlayerSceneTargetAppLog error:{exception.Message}");
                }
            }
        }

        /// <summary>
        /// check the engine player and start it
        /// </summary>
        private async Task CheckAndStartEnginePlayerAsync()
        {
            Log.Information("CheckAndStartEnginePlayer enter");
            // Existence is checked first. A missing player triggers installation and this call
            // returns without starting anything.
            if (!App.GetService<EnginePlayerUpgradeService>().CheckEnginePlayerExist())
            {
                Log.Warning("engine player does not exist");
                InstallEnginePlayer();
                return;
            }

            // Any value stored under EnginePlayerDisabled, whatever its content, blocks the start.
            // Only a missing value lets it continue.
            if (RegistryHelper.GetAppRegistryValue("EnginePlayerDisabled") != null)
            {
                Log.Warning("engine player start is disabled");
                return;
            }

            // The version check runs only when CheckOnceFlagOnOverwriteInstall returns true. An
            // Upgrading status skips the start so the upgrade is not interrupted, and any other
            // status falls through to start.
            if (RegistryHelper.CheckOnceFlagOnOverwriteInstall())
            {
                var versionResp = await App.GetService<EnginePlayerUpgradeService>().CheckEnginePlayerVersion();
                if (versionResp.Status == CheckEnginePlayerVersionResp.EnginePlayerStatus.Upgrading)
                {
                    Log.Information("engine player is upgrading");
                    return;
                }

                Log.Information("engine player version checked");
            }

            Log.Information("start engine player");
            // Reached only when the player exists, is not disabled, and is not reported as
            // upgrading.
            StartEnginePlayer();
        }

        /// <summary>
        /// resume or pause the scene
        /// </summary>
        private async Task<bool> ResumeOrPauseSceneEngine(string extras, bool resume)
        {
            Log.Information("ResumeOrPause enter");
            //wait engine player ready
            var result = await WaitEnginePlayerReady();
            if (result != ErrorCode.Success)
            {
                return false;
            }
            try
            {
                //get szc rpc client
                var sceneEngineRpcClient =
                    await App.GetService<RpcClientPool>()
                        .ConnectToAsync<ISceneEngineRpcService>(
                            RpcConstants.EventKVRofScene);
                if (sceneEngineRpcClient == null)
                {
                    return false;
                }
                // The resume flag goes to the scene engine unchanged, true to resume and false to
                // pause. The engine's boolean reply is returned as is.
                return await sceneEngineRpcClient.ResumeOrPause(extras, resume).WithTimeoutAsync(TimeSpan.FromSeconds(2));
            }
            catch (Exception exception)
            {
                Log.Error(exception, "ResumeOrPause error, extras:{Extras}", extras);
            }

            return false;
        }
        
    }
}

/*
 * Replies come in three shapes. EngineRpcResp, where Code 0 means success and Data carries the
 * result, answers opening, frame capture and PlayerNotify; bool answers single actions and checks;
 * and string answers the game id and version queries.
 */
using Common.Rpc.Models;
using Newtonsoft.Json.Linq;

namespace Common.Rpc.Interfaces;

/// <summary>
/// RPC contract of the external scene engine player; the engine serves it, ElbeLix and PrideNo
/// call it.
/// </summary>
public interface ISceneEngineRpcService
{
    Task<EngineRpcResp> OpenWallpaper(string wid, string wpPath, string token, Dictionary<string, object> props);

    Task<bool> CloseWallpaper(string id);

    Task<bool> SaveUserProperties(string id);

    Task<bool> EnableAudio(string wallpaperId, bool isEnable);

    Task<bool> DeleteUselessFile(string targetFile, bool checkDepenDir);

    Task<bool> IsContainsCloudMusic(string extras);

    Task<bool> IsUiReady(string extras);

    Task<bool> IsDataReady(string extras);

    Task<bool> IsUseAlbumCover(string extras);

    Task<bool> ResumeOrPause(string extras, bool resume);

    Task<bool> FlushLog();

    Task<string> GetWallpaperGameId(string filePath);

    Task<string> GetEngineVersionInfo();

    Task SetUserEngineConfig(string key, int fps);

    Task<EngineRpcResp> CaptureEngineFrame(string pkgUrl, string currentPkgUrl, string captureMode);

    /// <summary>
    /// Takes a Newtonsoft JObject, so the payload is free-form JSON rather than a fixed type.
    /// </summary>
    Task<EngineRpcResp> PlayerNotify(string name, JObject data);

    /// <summary>
    /// A recording is started for a length given in whole seconds, and stopping it takes a
    /// recording id string, not the result path.
    /// </summary>
    Task<bool> StartScreenRecording(string resultPath, int recordDurationSec);

    Task<bool> StopScreenRecording(string recordingId);
}

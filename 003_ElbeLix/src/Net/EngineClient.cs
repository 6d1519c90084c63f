/*
 * Wraps engine HTTP endpoints as typed async calls: each method builds a JSON body, posts it to a
 * path from ProjectConst and returns the ApiResponse produced by the inherited SendAsync. Most
 * bodies carry the device id, read from the token reader at call time rather than cached. The
 * methods share no mutable state, so they can be called in any order.
 */
using Common.Consts;
using Common.Models;
using Common.Net;
using Common.Utils;
using Newtonsoft.Json.Linq;
using ProjectConst = ElbeLix.Net.ProjectConst;

namespace ElbeLix.Net;

public partial class EngineClient : BaseClient
{
    /// <summary>
    /// Also passed to the base constructor; kept here so methods can read the device id for request
    /// bodies.
    /// </summary>
    private readonly Common.Interface.IUserTokenReader _userTokenReader;

    public EngineClient(IHttpClientFactory httpClientFactory, Common.Interface.IUserTokenReader userTokenReader, string host,
        HandleApiResponse errorHandler)
        : base(httpClientFactory, userTokenReader, host, errorHandler)
    {
        _userTokenReader = userTokenReader;
    }

    /// <summary>
    /// The format value is nested under "extra". With the default, an empty string is sent rather
    /// than the key being left out.
    /// </summary>
    public async Task<ApiResponse<UploadTokensResp>> PostUploadTokens(string scene, string format = "")
    {
        return await SendAsync<UploadTokensResp>(new HttpRequestMessage(HttpMethod.Post, ProjectConst.PostUploadToken).WithJsonContent(
            new Dictionary<string, object>
            {
                ["scene"] = scene,
                ["extra"] = new Dictionary<string, object>
                {
                    ["format"] = format,
                }
            }));
    }

    /// <summary>
    /// Sends the same body as PostUploadTokens plus "deviceId", but to the V1 endpoint.
    /// </summary>
    public async Task<ApiResponse<UploadTokensResp>> PostUploadTokensV1(string scene, string format = "")
    {
        return await SendAsync<UploadTokensResp>(new HttpRequestMessage(HttpMethod.Post, ProjectConst.V1_PostUploadTokens).WithJsonContent(
            new Dictionary<string, object>
            {
                ["deviceId"] = _userTokenReader.GetDeviceId(),
                ["scene"] = scene,
                ["extra"] = new Dictionary<string, object>
                {
                    ["format"] = format,
                }
            }));
    }

    /// <summary>
    /// Both times are converted with TimeUtils.TimeStampInS before sending. This overload adds
    /// "accountId" next to the device id.
    /// </summary>
    public async Task<ApiResponse<object>> UploadedLog(string userId,
        DateTime start,
        DateTime end,
        string url, string ext)
    {
        return await SendAsync<object>(new HttpRequestMessage(HttpMethod.Post, ProjectConst.PostUploaded).WithJsonContent(
            new Dictionary<string, object>
            {
                ["accountId"] = userId,
                ["deviceId"] = _userTokenReader.GetDeviceId(),
                ["from"] = TimeUtils.TimeStampInS(start),
                ["to"] = TimeUtils.TimeStampInS(end),
                ["url"] = url,
                ["ext"] = ext
            }));
    }

    /// 客户端上传log
    public async Task<ApiResponse<object>> UploadedLog(
        DateTime start,
        DateTime end,
        string url, string ext)
    {
        // Posts to the same endpoint as the other overload with the same keys, minus "accountId".
        return await SendAsync<object>(new HttpRequestMessage(HttpMethod.Post, ProjectConst.PostUploaded).WithJsonContent(
            new Dictionary<string, object>
            {
                ["deviceId"] = _userTokenReader.GetDeviceId(),
                ["from"] = TimeUtils.TimeStampInS(start),
                ["to"] = TimeUtils.TimeStampInS(end),
                ["url"] = url,
                ["ext"] = ext
            }));
    }

    /// <summary>
    /// 触发日志上传
    /// </summary>
    public async Task<ApiResponse<object>> TriggerUploadLogs(
        DateTime start,
        DateTime end)
    {
        // No device id is sent here; "fromClient" is always true for requests made through this
        // method.
        return await SendAsync<object>(new HttpRequestMessage(HttpMethod.Post, ProjectConst.PostLogsUpload).WithJsonContent(
            new Dictionary<string, object>
            {
                ["from"] = TimeUtils.TimeStampInS(start),
                ["to"] = TimeUtils.TimeStampInS(end),
                ["fromClient"] = true
            }));
    }

    /// <summary>
    /// 客户端上报异常
    /// </summary>
    public async Task PostClientErrorAsync(int errorCode, string msg = "", string data = "", string extra = "type: backend")
    {
        // Message, data and extra are grouped into one nested object under the outer "extra" key.
        // With all defaults this is {"msg":"","data":"","extra":"type: backend"}.
        var errorData = new JObject();
        errorData["msg"] = msg;
        errorData["data"] = data;
        errorData["extra"] = extra;

        // This is the only path in the class passed through AutoApi. The ApiResponse is awaited
        // but discarded, so callers only see completion.
        await SendAsync<object>(new HttpRequestMessage(HttpMethod.Post, AutoApi(ProjectConst.PostError)).WithJsonContent(
            new Dictionary<string, object>
            {
                ["errorCode"] = errorCode,
                ["deviceId"] = _userTokenReader.GetDeviceId(),
                ["extra"] = errorData
            }));
    }

    /// <summary>
    /// 更新用户配置
    /// </summary>
    public async Task<ApiResponse<VisitorSettingResp>> UpdateVisitorSetting(Dictionary<string, object> setting)
    {
        // The caller's dictionary becomes the PATCH body unchanged; no device id or other keys are
        // added.
        return await SendAsync<VisitorSettingResp>(new HttpRequestMessage(HttpMethod.Patch, ProjectConst.PatchSetting).WithJsonContent(
            setting));
    }

    /// <summary>
    /// 上报启动成功
    /// </summary>
    public async Task<ApiResponse<object>> PostOpenWallpaper()
    {
        // Device id and channel are read first, then sent together as the body.
        var deviceId = _userTokenReader.GetDeviceId();
        var channel = ProjectConst.Channel;
        return await SendAsync<object>(new HttpRequestMessage(HttpMethod.Post, ProjectConst.PostOpenWallpaper).WithJsonContent(
            new Dictionary<string, object>
            {
                ["deviceId"] = deviceId,
                ["channel"] = channel,
            }));
    }
}

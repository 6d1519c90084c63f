using Common.Helpers;
using Common.Models;
using Common.Net;
using Common.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElbeLix.Net;

/// <summary>
/// The server-process requests beyond the upload, log and error reports: upgrade checks, logic
/// settings, wallpaper keys and tokens, engine player configuration, Steam CM servers, the share
/// activity and the used-wallpaper report.
/// </summary>
public partial class EngineClient
{
    /// <summary>
    /// 客户端上报异常, with the link to an uploaded log (<paramref name="url"/>) beside the message and
    /// data; otherwise as the four-argument form.
    /// </summary>
    public async Task PostClientErrorAsync(int errorCode, string msg, string data, string url, string extra)
    {
        var errorData = new JObject();
        errorData["msg"] = msg;
        errorData["data"] = data;
        errorData["url"] = url;
        errorData["extra"] = extra;

        await SendAsync<object>(new HttpRequestMessage(HttpMethod.Post, AutoApi(ProjectConst.PostError)).WithJsonContent(
            new Dictionary<string, object>
            {
                ["errorCode"] = errorCode,
                ["deviceId"] = _userTokenReader.GetDeviceId(),
                ["extra"] = errorData
            }));
    }

    /// <summary>
    /// Upgrade information of the package configured under <paramref name="key"/>, for this
    /// version and channel.
    /// </summary>
    public Task<ApiResponse<CheckUpgradeResp>> CheckUpgrade(string key)
    {
        var url = UriHelper.ConstructUrlGetParams(AutoApi(ProjectConst.CheckUpgrade), new Dictionary<string, object>
        {
            { "key", key },
            { nameof(PackageUtils.VersionCode), PackageUtils.VersionCode },
            { nameof(PackageUtils.AppChannel), PackageUtils.AppChannel },
        });
        return SendAsync<CheckUpgradeResp>(new HttpRequestMessage(HttpMethod.Get, url));
    }

    /// <summary>
    /// Upgrade information of a plugin package at its installed version code.
    /// </summary>
    public Task<ApiResponse<CheckUpgradeResp>> CheckPluginUpgrade(string packageName, int versionCode)
    {
        var url = UriHelper.ConstructUrlGetParams(AutoApi(ProjectConst.CheckPluginUpgrade), new Dictionary<string, object>
        {
            { "packageName", packageName },
            { "versionCode", versionCode },
            { nameof(PackageUtils.AppChannel), PackageUtils.AppChannel },
        });
        return SendAsync<CheckUpgradeResp>(new HttpRequestMessage(HttpMethod.Get, url));
    }

    /// <summary>
    /// The logic settings of the given groups: group → key → value. Each group is one "group="
    /// pair of the query.
    /// </summary>
    public Task<ApiResponse<Dictionary<string, Dictionary<string, string>>>> GetCustomizeSettings(params string[] groups)
    {
        var query = string.Join("&", groups.Select(x => "group=" + x));
        var request = new HttpRequestMessage(HttpMethod.Get, ProjectConst.GetCustomizeSettings + "?" + query);
        return SendAsync<Dictionary<string, Dictionary<string, string>>>(request);
    }

    /// <summary>
    /// The decryption key of a wallpaper for this engine player version.
    /// </summary>
    public Task<ApiResponse<EcryptkeyResp>> GetEncryptKey(string id, bool preview, string playerVersion, bool onlyCheckVersion = false)
    {
        var req = new Dictionary<string, object>
        {
            { "player_version", playerVersion },
        };
        if (onlyCheckVersion)
        {
            req.Add("only_check_player_version", true);
        }
        if (preview)
        {
            req.Add("preview", "true");
        }
        var url = UriHelper.ConstructUrlGetParams(ProjectConst.EncryptionKey.Replace(":id", id), req);
        return SendAsync<EcryptkeyResp>(new HttpRequestMessage(HttpMethod.Get, url));
    }

    /// <summary>
    /// Render settings for this GPU (name, Vulkan and DirectX versions, device type and id, DX12
    /// support).
    /// </summary>
    public Task<ApiResponse<EnginePlayerConfigsResp>> GetEnginePlayerConfigs(object deviceName, object vulkanApiVersion,
        object deviceType, object deviceId, object directXApiVersion, object supportDx12)
    {
        return SendAsync<EnginePlayerConfigsResp>(new HttpRequestMessage(HttpMethod.Post, ProjectConst.EnginePlayerConfigs).WithJsonContent(
            new Dictionary<string, object>
            {
                ["deviceName"] = deviceName,
                ["vulkanApiVersion"] = vulkanApiVersion,
                ["deviceType"] = deviceType,
                ["deviceId"] = deviceId,
                ["directXApiVersion"] = directXApiVersion,
                ["supportDX12"] = supportDx12,
                ["playerVersion"] = PackageUtils.GetEnginePlayerVersion(),
            }));
    }

    /// <summary>
    /// The engine player package for this client: version, download link and MD5.
    /// </summary>
    public Task<ApiResponse<GetEnginePlayerResp>> GetEnginePlayerAsync()
    {
        return SendAsync<GetEnginePlayerResp>(new HttpRequestMessage(HttpMethod.Get, ProjectConst.EnginePlayer));
    }

    /// <summary>
    /// The Steam CM server list; the servers are in the payload's "result" array.
    /// </summary>
    public Task<ApiResponse<JObject>> GetSteamCmServersAsync()
    {
        return SendAsync<JObject>(new HttpRequestMessage(HttpMethod.Get, ProjectConst.SteamCmServers));
    }

    /// <summary>
    /// A play token for a wallpaper on this device.
    /// </summary>
    public Task<ApiResponse<WallpaperTokenResp>> GetWallpaperToken(string id, string deviceId, int type)
    {
        return SendAsync<WallpaperTokenResp>(new HttpRequestMessage(HttpMethod.Post, ProjectConst.WallpaperToken.Replace(":id", id)).WithJsonContent(
            new Dictionary<string, object>
            {
                ["deviceId"] = deviceId,
                ["type"] = type,
            }));
    }

    /// <summary>
    /// Whether the share activity is running now; false when the request fails.
    /// </summary>
    public async Task<bool> IsShareActivityOnlineAsync()
    {
        var response = await SendAsync<ShareActivityResp>(new HttpRequestMessage(HttpMethod.Get, ProjectConst.ShareActivity));
        return response.IsSuccess && response.Data != null && response.Data.Online;
    }

    /// <summary>
    /// Reports the ids of the wallpapers in use on this device.
    /// </summary>
    public Task<ApiResponse<object>> SetWallpapersAsync(List<string> ids)
    {
        return SendAsync<object>(new HttpRequestMessage(HttpMethod.Post, ProjectConst.Wallpapers).WithJsonContent(
            new Dictionary<string, object>
            {
                ["deviceId"] = _userTokenReader.GetDeviceId(),
                ["ids"] = ids,
            }));
    }

    /// <summary>
    /// The user's account of a game; a failure means it is not bound.
    /// </summary>
    public Task<ApiResponse<object>> GetGameUserInfoAsync(string gameId)
    {
        return SendAsync<object>(new HttpRequestMessage(HttpMethod.Get, ProjectConst.GameUserInfo.Replace(":id", gameId)));
    }

    /// <summary>
    /// Reports that the user opened a game's profile privacy setting.
    /// </summary>
    public Task<ApiResponse<object>> PostGameProfileSettingEventAsync(string appId)
    {
        return SendAsync<object>(new HttpRequestMessage(HttpMethod.Post, ProjectConst.GameProfileSettingEvent).WithJsonContent(
            new Dictionary<string, object>
            {
                ["appId"] = appId,
            }));
    }
}

/// <summary>
/// Upload destination and token for one file upload.
/// </summary>
public class UploadTokensResp
{
    [JsonProperty("upload_url")]
    public string UploadUrl;

    [JsonProperty("upload_token")]
    public string UploadToken;
}

/// <summary>
/// A wallpaper play token.
/// </summary>
public class WallpaperTokenResp
{
    [JsonProperty("token")]
    public string Token;
}

/// <summary>
/// Whether the share activity is online.
/// </summary>
public class ShareActivityResp
{
    [JsonProperty("online")]
    public bool Online;
}

/// <summary>
/// The visitor's push switches after a settings update.
/// </summary>
public class VisitorSettingResp
{
    [JsonProperty("enable_wallpaper_push")]
    public bool EnableWallpaperPush;

    [JsonProperty("enable_activity_push")]
    public bool EnableAcitivityPush;

    public VisitorSettingResp(bool enableWallpaperPush, bool enableActivityPush)
    {
        EnableWallpaperPush = enableWallpaperPush;
        EnableAcitivityPush = enableActivityPush;
    }
}

/*
 * Turns each server endpoint into a request builder on the partial EngineClient. Each method makes
 * an HttpRequestMessage whose path is its own method name, taken with nameof. Some paths first go
 * through AutoApi, VisitorApi or AutoVisitorApi. The method then adds a query string or a JSON
 * body and passes the request to the shared SendAsync<T>, which yields an ApiResponse<T>. Renaming
 * a method therefore changes the endpoint it calls, and the methods that await SendAsync without
 * returning its result give callers only completion or an exception.
 */
using Common.Net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Common.Models;
using PrideNo.Models;
using PrideNo.Services;
using Common.Services;
using Common;
using Common.Helpers;
using Common.Utils;
using Newtonsoft.Json.Linq;
using Common.Extensions;
using Newtonsoft.Json;

namespace PrideNo.Net
{
    public partial class EngineClient : BaseClient
    {
        /// <summary>
        /// 获取机器有效证明
        /// </summary>
        /// <returns></returns>
        public Task<ApiResponse<GetFpTicketResp>> GetFpTicket()
        {
            // The path is the bare method name with none of the Api helpers applied, so the
            // request goes to whatever that name resolves to relative to the client's address.
            var request = new HttpRequestMessage(HttpMethod.Get, nameof(GetFpTicket));
            return SendAsync<GetFpTicketResp>(request);
        }

        /// <summary>
        /// 检查升级
        /// </summary>
        public Task<ApiResponse<CheckUpgradeResp>> CheckUpgrade()
        {
            // AutoApi builds the base URL here, and the package values are added as a query string
            // afterwards rather than being put into the name.
            string url = AutoApi(nameof(CheckUpgrade));
            // QueryString
            var parameters = new Dictionary<string, object>
            {
                {nameof(PackageUtils.VersionCode), PackageUtils.VersionCode},
                {nameof(PackageUtils.UpgradePackageName), PackageUtils.UpgradePackageName},
                {nameof(PackageUtils.AppChannel), PackageUtils.AppChannel},

            };
            // The parameter keys come from nameof, so the server receives exactly VersionCode,
            // UpgradePackageName and AppChannel as query names.
            url = UriHelper.ConstructUrlGetParams(url, parameters);
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            return SendAsync<CheckUpgradeResp>(request);
        }

        /// <summary>
        /// 获取所有的自定义设置(需要已登录)
        /// </summary>
        /// <param name="groups"></param>
        /// <returns></returns>
        public Task<ApiResponse<Dictionary<string, Dictionary<string, string>>>> GetCustomizeSettings(string[] groups)
        {
            // Each group becomes a repeated pair, so {"a","b"} gives "group=a&group=b". An empty
            // array leaves the path ending in a bare "?", and a null array makes Select throw
            // before any request is built.
            var query = string.Join("&", groups.Select(x => "group=" + x));
             
            var request = new HttpRequestMessage(HttpMethod.Get, nameof(GetCustomizeSettings) + "?" + query);
            return SendAsync<Dictionary<string, Dictionary<string, string>>>(request);
        }

        public Task<ApiResponse<CreateWallpaperResp>> CreateWallpaper(CreateWallpaperReq req)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, nameof(CreateWallpaper));
            // The whole request object is serialized as the JSON body by the WithJsonContent
            // extension.
            request.WithJsonContent(req);
            return SendAsync<CreateWallpaperResp>(request);
        }

        public Task<ApiResponse<object>> DeleteWallpaper(string msg_id)
        {
            // msg_id is interpolated straight into the query string, with no helper applied to the
            // path.
            var request = new HttpRequestMessage(HttpMethod.Delete, nameof(DeleteWallpaper) + $"?msg_id={msg_id}");
            return SendAsync<object>(request);
        }

        /// <summary>
        /// 清除掉所有消息
        /// </summary>
        /// <returns></returns>
        public Task<ApiResponse<object>> DeleteAllWallpapers(string userId)
        {
            // VisitorApi receives the path with the user_id query already attached, so the helper
            // sees the full path and query string.
            var request = new HttpRequestMessage(HttpMethod.Delete, VisitorApi(nameof(DeleteAllWallpapers) + $"?user_id={userId}"));
            return SendAsync<object>(request);
        }

        /// <summary>
        /// 获取资源位
        /// </summary>
        public Task<ApiResponse<BannersResp>> GetBanners(string position, string channel)
        {
            // string.Format runs on the string returned by AutoVisitorApi, so the {0} and {1}
            // placeholders must still be in that result. position fills {0} and channel fills {1}.
            var request = new HttpRequestMessage(HttpMethod.Get, string.Format(AutoVisitorApi(nameof(GetBanners) + "?position={0}&channel={1}"), position, channel));
            return SendAsync<BannersResp>(request);
        }

        /// <summary>
        /// 上报客户端使用的GDP设置
        /// </summary>
        public async Task ReportUsedGdpSetting(AssertValue<string> id)
        { 
            var request = new HttpRequestMessage(HttpMethod.Post, AutoVisitorApi(nameof(ReportUsedGdpSetting)));
            // The body is an anonymous object with one property, id, holding the
            // AssertValue<string>. Its JSON shape depends on how that type serializes.
            request.WithJsonContent(new {id});

            // The response is awaited and dropped, so the caller learns nothing about the server's
            // answer.
            await SendAsync<object>(request);
        }


        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="deviceName"></param>
        /// <returns></returns>
        public Task<ApiResponse<VisitorInfoResp>> VisitorLogin(string deviceId, string deviceName)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, AutoVisitorApi(nameof(VisitorLogin)));
            // The snake_case keys are written out by hand instead of coming from a model type.
            request.WithJsonContent(new Dictionary<string, object>
            {
                {"device_id", deviceId},
                {"device_name", deviceName},
            });
            return SendAsync<VisitorInfoResp>(request);
        }

        /// <summary>
        /// 获取访客Setting设置
        /// </summary>
        public Task<ApiResponse<VisitorSettingResp>> GetVisitorSetting()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, AutoVisitorApi(nameof(GetVisitorSetting)));
            return SendAsync<VisitorSettingResp>(request);
        }

        public Task<ApiResponse<VisitorSettingResp>> UpdateVisitorSetting(Dictionary<string, object> setting)
        {
            var request = new HttpRequestMessage(HttpMethod.Put, AutoVisitorApi(nameof(UpdateVisitorSetting)));
            // The dictionary is sent as-is as the PUT body, and the reply is parsed as the same
            // settings type that GetVisitorSetting returns.
            request.WithJsonContent(setting);
            return SendAsync<VisitorSettingResp>(request);
        }

        public Task<ApiResponse<AutoWallpaperResp>> AutoWallpaper()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, nameof(AutoWallpaper));
            return SendAsync<AutoWallpaperResp>(request);
        }

        public async Task OpenUI()
        {
            var request = new HttpRequestMessage(HttpMethod.Post, nameof(OpenUI));
            // Like ReportUsedGdpSetting, this only awaits the call and does not hand the
            // ApiResponse to the caller.
            await SendAsync<object>(request);
        }
        public Task<ApiResponse<LoginByUUTokenResp>> LoginByUUToken(string uutoken, string source)
        {
            // source goes into the query string, while the token travels in the body under the key
            // "token".
            var request = new HttpRequestMessage(HttpMethod.Post, $"{nameof(LoginByUUToken)}?source={source}");
            request.WithJsonContent(new { token = uutoken });
            return SendAsync<LoginByUUTokenResp>(request);
        }

        public Task<ApiResponse<LoginByOnceTokenResp>> LoginByOnceToken(string onceToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, $"{nameof(LoginByOnceToken)}");
            // The body is a single once_token field, and the path carries no query.
            request.WithJsonContent(new { once_token = onceToken });
            return SendAsync<LoginByOnceTokenResp>(request);
        }

        public Task<ApiResponse<CheckOnceTokenResp>> CheckOnceToken(string onceToken)
        {
            // This is the same WithJsonContent extension called in static form, and it produces a
            // {"once_token": ...} body.
            var request = HttpRequestMessageExtensions.WithJsonContent(new HttpRequestMessage(HttpMethod.Post, nameof(CheckOnceToken)), new Dictionary<string, object> { { "once_token", onceToken } });
            return SendAsync<CheckOnceTokenResp>(request);
        }

        
        /// <summary>
        /// 获取游戏用户信息
        /// </summary>
        public Task<ApiResponse<JObject>> GetGameUserInfoAsync(string gameId)
        {
            // game_id is part of the string passed to AutoApi, and the reply is kept as an untyped
            // JObject for callers to read.
            var request = new HttpRequestMessage(HttpMethod.Get, AutoApi(nameof(GetGameUserInfoAsync) + $"?game_id={gameId}"));
            return SendAsync<JObject>(request);
        }

        /// <summary>
        /// 获取CTCode
        /// </summary>
        public async Task<ApiResponse<List<CtCode>>> GetCtCodesAsync()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, nameof(GetCtCodesAsync));
            // The response is awaited and returned unchanged, with no further processing.
            var resp = await SendAsync<List<CtCode>>(request);
            return resp;
        }

        #region 日志接口

        public Task<ApiResponse<object>> TriggerUploadLogs(DateTime start, DateTime end)
        {
            // Both bounds are formatted to whole seconds from the DateTime values as given. No
            // time-zone conversion is done, so the Kind of each value does not appear in the text.
            var parameters = new Dictionary<string, object>
            {
                {"start", start.ToString("yyyy-MM-dd HH:mm:ss")},
                {"end", end.ToString("yyyy-MM-dd HH:mm:ss")},
            };
            // ConstructUrlGetParams appends start and end to the AutoApi URL, and the whole
            // request is sent as a GET.
            var url = UriHelper.ConstructUrlGetParams(AutoApi(nameof(TriggerUploadLogs)), parameters);
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            return SendAsync<object>(request);
        }

        public Task<ApiResponse<object>> UploadedLog(string userId, DateTime start, DateTime end, string url, string ext)
        {
            var req = new HttpRequestMessage(HttpMethod.Post, nameof(UploadedLog));
            // The time bounds use the same text format as TriggerUploadLogs. The other fields are
            // sent under snake_case names.
            req.WithJsonContent(new
            {
                user_id = userId,
                ext = ext,
                url = url,
                start = start.ToString("yyyy-MM-dd HH:mm:ss"),
                end = end.ToString("yyyy-MM-dd HH:mm:ss"),
            });

            return SendAsync<object>(req);
        }

        public async Task<ApiResponse<object>> UploadedLog(DateTime start, DateTime end, string url, string ext)
        {
            // Uses the user id currently held by Auth at the moment of the call; if no one is
            // logged in, whatever userTokenReader.GetUserId() holds is sent as is.
            return await UploadedLog(userTokenReader.GetUserId(), start, end, url, ext);
        }


        /// <summary>
        /// 上报客户端运行时错误
        /// </summary>
        public async Task PostClientErrorAsync(int errorCode, string msg = "", string data = "", string extra = "type: manual")
        {
            var request = new HttpRequestMessage(HttpMethod.Post, nameof(PostClientErrorAsync));
            // Unless the caller passes its own values, msg and data are empty strings and extra is
            // "type: manual".
            object req = new { error_code = errorCode, msg = msg, data = data, extra = extra };
            request.WithJsonContent(req);
            // The reply is discarded, so a failed report reaches the caller only if SendAsync
            // throws.
            await SendAsync<object>(request);
        }


        #endregion
    }
}

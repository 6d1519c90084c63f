/*
 * Adds wallpaper search and update, the visitor setting, activity and visitor log reports, and a
 * visitor lookup to EngineClient. Each method builds one HttpRequestMessage and hands it to
 * SendAsync, which returns the typed ApiResponse. The search puts its values in the URL, while the
 * others attach a JSON body through WithJsonContent. The log methods convert their two DateTime
 * arguments with TimeUtils.TimeStampInS and read the device id from userTokenReader on each call,
 * so the class keeps no state between calls.
 */
using Common.Extensions;
using Common.Models;
using Common.Net;
using Common.Utils;
using PrideNo.Models;
using System.Net.Http;

namespace PrideNo.Net
{
    public partial class EngineClient : BaseClient
    {
            /// <summary>
            ///     搜索壁纸
            /// </summary>
            /// <param name="query">搜索关键字</param>
            /// <param name="page">页码</param>
            /// <param name="perPage">每页数量</param>
            /// <returns></returns>
            public async Task<ApiResponse<WallpaperSearchResp>> SearchWallpaper(string query, int page, int perPage)
            {
                // The query is escaped, so spaces, '&' or '#' in it stay part of the search text;
                // page and perPage go through as given.
                var request = new HttpRequestMessage(HttpMethod.Get, AutoApi($"wallpapers/search/multi?query={Uri.EscapeDataString(query ?? string.Empty)}&page={page}&per_page={perPage}"));
                return await SendAsync<WallpaperSearchResp>(request);
            }

            /// <summary>
            ///     访客登录
            /// </summary>
            /// <param name="args">访客ID和公告阅读时间</param>
            /// <returns></returns>
            public async Task<ApiResponse<VisitorSettingResp>> SubmitVisitorSetting(Dictionary<string, object> args)
            {
                // The caller's dictionary becomes the PATCH body unchanged, so its keys must
                // already use the field names the server expects.
                var request = new HttpRequestMessage(HttpMethod.Patch, ApiPath.VisitorSetting)
                    .WithJsonContent(args);
                return await SendAsync<VisitorSettingResp>(request);
            }

            /// <summary>
            ///     更新壁纸详情
            /// </summary>
            /// <param name="id">壁纸笔记Id</param>
            /// <param name="args">更新内容</param>
            /// <returns></returns>
            public async Task<ApiResponse<WallpaperInfo>> UpdateWallpaperDetail(string id, Dictionary<string, object> args)
            {
                // Unlike SearchWallpaper, this path is not passed through AutoApi, and id is
                // inserted as given.
                var request = new HttpRequestMessage(HttpMethod.Patch, $"wallpapers/{id}")
                    .WithJsonContent(args);
                // The reply is decoded as the updated WallpaperInfo.
                return await SendAsync<WallpaperInfo>(request);
            }

            /// <summary>
            ///     上报activity-logs
            /// </summary>
            /// <param name="currentTime">当前时间</param>
            /// <param name="time">上个行为时间</param>
            /// <returns></returns>
            public async Task<ApiResponse<object>> PostActivityLog(DateTime currentTime, DateTime time)
            {
                // currentTime is written to last_time and time to from_time, both converted by
                // TimeStampInS. is_rest is always sent as true.
                var request = new HttpRequestMessage(HttpMethod.Post, ApiPath.ActivityLogs)
                    .WithJsonContent(new Dictionary<string, object>
                    {
                    { "last_time", TimeUtils.TimeStampInS(currentTime) },
                    { "from_time", TimeUtils.TimeStampInS(time) },
                    { "is_rest", true }
                    });
                // The body is decoded as object, so callers get no typed payload back, only the
                // ApiResponse around it.
                return await SendAsync<object>(request);
            }

            /// <summary>
            ///     上报visitor-logs
            /// </summary>
            /// <param name="currentTime">当前时间</param>
            /// <param name="time">上个行为时间</param>
            /// <param name="type">上报类型</param>
            /// <param name="moduleName">模块名称</param>
            /// <param name="reportType">上报子类型</param>
            /// <returns></returns>
            public async Task<ApiResponse<object>> PostVisitorLog(string type, DateTime currentTime, DateTime time, string moduleName, string reportType)
            {
                // Builds the same body as the shorter overload plus a type field. The device id is
                // fetched from userTokenReader on every call rather than passed in.
                var request = new HttpRequestMessage(HttpMethod.Post, ApiPath.VisitorLogs)
                    .WithJsonContent(new Dictionary<string, object>
                    {
                    { "type", type },
                    { "device_id", userTokenReader.GetDeviceId() },
                    { "last_time", TimeUtils.TimeStampInS(currentTime) },
                    { "from_time", TimeUtils.TimeStampInS(time) },
                    { "module_name",  moduleName},
                    { "report_type",  reportType}
                    });
                return await SendAsync<object>(request);
            }

            /// <summary>
            ///     上报visitor-logs
            /// </summary>
            /// <param name="currentTime">当前时间</param>
            /// <param name="time">上个行为时间</param>
            /// <param name="moduleName">模块名称</param>
            /// <param name="reportType">上报子类型</param>
            /// <returns></returns>
            public async Task<ApiResponse<object>> PostVisitorLog(DateTime currentTime, DateTime time, string moduleName, string reportType)
            {
                // This overload leaves the type key out entirely, so the server receives no type
                // field at all rather than a null value.
                var request = new HttpRequestMessage(HttpMethod.Post, ApiPath.VisitorLogs)
                    .WithJsonContent(new Dictionary<string, object>
                    {
                    { "device_id", userTokenReader.GetDeviceId() },
                    { "last_time", TimeUtils.TimeStampInS(currentTime) },
                    { "from_time", TimeUtils.TimeStampInS(time) },
                    { "module_name",  moduleName},
                    { "report_type",  reportType}
                    });
                return await SendAsync<object>(request);
            }

            /// <summary>
            ///     根据未自动认证的笔记ID获取笔记信息
            /// </summary>
            /// <param name="deviceId">设备ID</param>
            /// <param name="notAutoAuthResIds">未自动认证的笔记ID</param>
            /// <returns></returns>
            public async Task<ApiResponse<VisitorInfoResp>> QueryByNotAutoAuthResIds(string deviceId, string notAutoAuthResIds)
            {
                // Unlike the log methods, this one takes the device id from the caller. The ids
                // travel as a single string exactly as the caller passed it.
                var request = new HttpRequestMessage(HttpMethod.Post, ApiPath.VisitorsQuery)
                    .WithJsonContent(new Dictionary<string, object>
                    {
                    { "device_id", deviceId },
                    { "not_auto_auth_res_ids", notAutoAuthResIds },
                    });

                var resp = await SendAsync<VisitorInfoResp>(request);
                return resp;
            }
    }
}

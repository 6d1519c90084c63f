/*
 * Adds wallpaper market queries and login and logout calls to the engine client, each building one
 * HttpRequestMessage and handing it to the base SendAsync, which returns a typed ApiResponse.
 * Categories, filters and recommendations get their URL from AutoVisitorApi, while search, live
 * stream, detail and the UU-token login use AutoApi. The other login and logout calls use bare
 * paths. Login bodies are sent as JSON dictionaries, and the once-token and UU-token logins both
 * read the device id from userTokenReader at call time. Recommendations and detail pass an extra
 * count to SendAsync (3 and 2), and the other calls use its default.
 */
using PrideNo.Models;
using Common.Net;
using Common.Models;
using Common.Helpers;
using Common.Extensions;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Common.Services;
using System.Collections.Concurrent;

namespace PrideNo.Net
{
    /// <summary>
    /// 引擎后端客户端 (Wallpaper API)
    /// 用于瀑布流/壁纸相关请求
    /// </summary>
    public partial class EngineClient : BaseClient
    {
        /// <summary>
        /// 获取壁纸分类列表 (用于瀑布流标签，不包含"快速发现")
        /// </summary>
        public async Task<ApiResponse<WallpaperCategoriesResp>> GetWallpaperCategoriesAsync()
        {
            var req = new HttpRequestMessage(HttpMethod.Get, AutoVisitorApi("/v5/market/wallpaper/categories"));
            return await SendAsync<WallpaperCategoriesResp>(req);
        }

        /// <summary>
        /// 获取可用的筛选条件列表
        /// </summary>
        public async Task<ApiResponse<WallpaperFiltersResp>> GetWallpaperFiltersAsync()
        {
            var req = new HttpRequestMessage(HttpMethod.Get, AutoVisitorApi("/v5/market/wallpaper/filters"));
            return await SendAsync<WallpaperFiltersResp>(req);
        }

        /// <summary>
        /// 获取推荐壁纸 (用于"快速发现"页面)
        /// </summary>
        public async Task<ApiResponse<WallpaperRecommendationsResp>> GetWallpaperRecommendationsAsync(
            string? recommendationType,
            int count,
            int shuffleSeed,
            Dictionary<string, object> queryParams = null)
        {
            var url = AutoVisitorApi("/v5/market/wallpaper/recommendations");
            
            // A null or empty dictionary is replaced with a new one. Otherwise the caller's own
            // dictionary is written into, so the three keys below stay in it after the call.
            if (queryParams.IsNullOrEmpty())
            {
                queryParams = new Dictionary<string, object>();
            }

            // These assignments overwrite any caller entries with the same names, so the explicit
            // arguments always take precedence over queryParams.
            queryParams["recommendationType"] = recommendationType;
            queryParams["count"] = count;
            queryParams["shuffleSeed"] = shuffleSeed;
            
            // The URL is built only after the three fixed keys are added, so one call produces the
            // whole query string.
            url = UriHelper.ConstructUrlGetParams(url, queryParams);
            var req = new HttpRequestMessage(HttpMethod.Get, url);
            return await SendAsync<WallpaperRecommendationsResp>(req, 3);
        }

        /// <summary>
        /// 搜索壁纸
        /// </summary>
        public async Task<ApiResponse<WallpaperSearchResp>> SearchWallpapersAsync(string q, int pageNum = 1, int pageSize = 20)
        {
            // The query is escaped and a null query becomes an empty string, so a search for "a&b"
            // is sent as q=a%26b and cannot split into extra parameters. The page values go in
            // unchanged.
            var req = new HttpRequestMessage(HttpMethod.Get, AutoApi(
                $"/v5/market/wallpaper/search?q={Uri.EscapeDataString(q ?? string.Empty)}&pageNum={pageNum}&pageSize={pageSize}"));
            
            return await SendAsync<WallpaperSearchResp>(req);
        }
        
        /// <summary>
        /// 获取瀑布流壁纸数据
        /// </summary>
        public async Task<ApiResponse<WallpaperSearchResp>> GetWallpaperLiveStreamAsync(int pageNum = 1, int pageSize = 20)
        {
            var req = new HttpRequestMessage(HttpMethod.Get, AutoApi(
                $"/v5/market/wallpaper/live_stream?pageNum={pageNum}&pageSize={pageSize}"));
            
            return await SendAsync<WallpaperSearchResp>(req);
        }
        
        /// <summary>
        /// 获取壁纸详情
        /// </summary>
        public async Task<ApiResponse<WallpaperInfo>> GetWallpaperAsync(string id, string source = "waterfall")
        {
            // Every detail request carries recordImpression=true together with the source, which
            // defaults to "waterfall".
            var req = new HttpRequestMessage(HttpMethod.Get, AutoApi(
                $"/v5/market/wallpaper/{id}?recordImpression=true&source={source}"));
            
            return await SendAsync<WallpaperInfo>(req, 2);
        }

        public async Task<ApiResponse<JimuLoginResp>> LoginCodeJimuAsync(string code)
        {
            // The path here is passed as it is, not through AutoApi like the wallpaper calls. The
            // body holds only the code.
            var req = new HttpRequestMessage(HttpMethod.Post, "/jimu/login").WithJsonContent(
            new Dictionary<string, object>
            {
                {
                    "code", code
                },
            });
            return await SendAsync<JimuLoginResp>(req);
        }

        public async Task<ApiResponse<object>> OutLoginAsync(string token)
        {
            // The token to end is sent in the JSON body rather than taken from the client.
            var req = new HttpRequestMessage(HttpMethod.Post, "/users/logout").WithJsonContent(
            new Dictionary<string, object>
            {
                {
                    "token", token
                },
            });
            return await SendAsync<object>(req);
        }

        public async Task<ApiResponse<LoginByOnceTokenResp>> LoginOnceTokenAsync(string onceToken)
        {
            // The device id is paired with the once token in the same body.
            var req = new HttpRequestMessage(HttpMethod.Post, "/v4/user/auth/login-by-token").WithJsonContent(
                new Dictionary<string, object>
                {
                    { "deviceId", userTokenReader.GetDeviceId() },
                    { "onceToken", onceToken },
                });
            return await SendAsync<LoginByOnceTokenResp>(req);
        }

        public async Task<ApiResponse<LoginByUUTokenResp>> LoginUUAsync(string uu = null,
            string deviceType = DeviceChannel.INTERNAL)
        {
            // A null or empty uu is replaced by a fixed placeholder before the request is built,
            // so the body always contains a uuToken value.
            if (uu.IsNullOrEmpty())
            { 
                uu = "DEFAULT_UU_TOKEN";
            }
            // deviceType defaults to DeviceChannel.INTERNAL and is sent next to the device id and
            // token.
            var req = new HttpRequestMessage(HttpMethod.Post, AutoApi("/v5/user/device-auth/login-by-uu-token")).WithJsonContent(
                new Dictionary<string, object>
                {
                    { "deviceId", userTokenReader.GetDeviceId() },
                    { "uuToken", uu },
                    {  "deviceType", deviceType },
                });
            return await SendAsync<LoginByUUTokenResp>(req);
        }

        public async Task<ApiResponse<object>> LogoutAsync() {
            // This DELETE carries no body or token of its own, unlike OutLoginAsync, which posts
            // the token it is given.
            var req = new HttpRequestMessage(HttpMethod.Delete, "/v5/user/device-auth/logout");
            return await SendAsync<object>(req);
        }
    }
}

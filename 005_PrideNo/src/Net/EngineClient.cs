/*
 * Wraps the server's REST API as one typed async method per call: each method builds a URL from
 * the stored host and a path constant, adds query values or a body dictionary, and hands it to the
 * inherited Get, Post, Put, Patch or Delete helper, returning that helper's ApiResponse unchanged.
 * The constructor captures the device id and sets the resolution through the base class before any
 * request is made. The account and login calls pass an extra null argument and
 * Constants.ClientType_EngineClient. From GetUserPaymentInfo on, the calls use shorter helper
 * overloads.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using Common.Interface;
using Common.Net;
using Serilog;
using System.Threading.Tasks;
using System;
using Windows.System;
using PrideNo.Models;
using static Common.Net.BaseClient;
using Common.Models;
using PrideNo.Helpers;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Newtonsoft.Json;

namespace PrideNo.Net
{
    public partial class EngineClient : BaseClient
    {
        /// <summary>
        /// Read once in the constructor and later sent only in the PostVerifyToken body;
        /// GetLoginDeviceLimit takes its device id as a parameter instead of using this field.
        /// </summary>
        private string _DeviceId;
        /// <summary>
        /// The same reader is also handed to the base constructor.
        /// </summary>
        IUserTokenReader userTokenReader;
        public EngineClient(IHttpClientFactory httpClientFactory, IUserTokenReader userTokenReader, string host, HandleApiResponse errorHandler)
            : base(httpClientFactory, userTokenReader, host, errorHandler)
        {
            Log.Information("EngineClient cstr");
            this.userTokenReader = userTokenReader;
            // Every method except ReivewServerUploadTokens builds its URL by putting this host
            // value in front of a path constant.
            this.host = host;
            // Because the string is copied here, a device id that the reader returns differently
            // later is not seen by this client until a new instance is built.
            _DeviceId = userTokenReader.GetDeviceId();
            UpdateResolution(null); // 构造函数中初始化Resolution
        }

        /// <summary>
        /// Only null triggers the fallback: with a 1920 by 1080 display, null becomes "1920x1080",
        /// while an empty or any other string goes to the base class exactly as given.
        /// </summary>
        public void UpdateResolution(string resolution)
        {
            base.UpdateResolution(resolution ??
                        $"{DeviceInfoHelper.DisplayWidth}x{DeviceInfoHelper.DisplayHeight}");
        }

        // 获取支持的运营商列表
        public async Task<ApiResponse<List<CtCode>>> GetCtCodes()
        {
            // Like the other account calls down to PatchUsersMe, this passes null plus the engine
            // client type to the base helper.
            var url = $"{host}{Constants.CtCodesPath}";
            var ret = await Get<List<CtCode>>(url, null, Constants.ClientType_EngineClient);
            return ret;
        }

        // 检查手机号是否已注册
        public async Task<ApiResponse<object>> GetPhoneHasRegistered(string code, string phoneNumber)
        {
            // Both values are placed into the query string exactly as passed.
            var url = $"{host}{Constants.PhonesHasRegisteredPath}?code={code}&phone_number={phoneNumber}";
            var ret = await Get<object>(url, null, Constants.ClientType_EngineClient);
            return ret;
        }
        public async Task<ApiResponse<Dictionary<string, object>>> GetLoginDeviceLimit(string code, string phoneNumber, string deviceId)
        {
            var url = $"{host}{Constants.LoginDeviceLimitPath}?code={code}&phone_number={phoneNumber}&device_id={deviceId}";
            var ret = await Get<Dictionary<string, object>>(url, null, Constants.ClientType_EngineClient);
            return ret;
        }

        // 发送验证码
        public async Task<ApiResponse<PhoneCaptchasResp>> PostPhoneCaptchas(string code, string phoneNumber)
        {
            var url = $"{host}{Constants.PhonesCaptchasPath}";
            // The two values travel in the request body under the keys code and phone_number, not
            // in the URL.
            var req = new Dictionary<string, object>
            {
                { "code", code },
                { "phone_number", phoneNumber },
            };
            var ret = await Post<PhoneCaptchasResp>(url, req, null, Constants.ClientType_EngineClient);
            return ret;
        }

        // 通过手机号验证码创建Token
        public async Task<ApiResponse<TokenInfoResp>> PostVerifyToken(string ctCode, string phoneNumber, string captcha, Dictionary<string, object> deviceInfo)
        {
            var url = $"{host}{Constants.TokenPath}";
            // The body mixes the caller's values with the stored device id, and deviceInfo is
            // nested as one dictionary value under device_info.
            var req = new Dictionary<string, object>
            {
                { "code", ctCode },
                { "phone_number", phoneNumber },
                { "captcha", captcha },
                { "device_id", _DeviceId },
                { "device_info", deviceInfo }
            };
            var rsp = await Post<TokenInfoResp>(url, req, null, Constants.ClientType_EngineClient);
            return rsp;
        }

        public async Task<ApiResponse<MeUserInfoResp>> GetUsersMe()
        {
            var url = $"{host}{Constants.UsersMePath}";
            var rsp = await Get<MeUserInfoResp>(url, null, Constants.ClientType_EngineClient);
            return rsp;
        }

        public async Task<ApiResponse<object>> LogoutToken()
        {
            // This is the same TokenPath that PostVerifyToken posts to; only the HTTP method
            // separates logging out from creating the token.
            var url = $"{host}{Constants.TokenPath}";
            var ret = await Delete<object>(url, null, Constants.ClientType_EngineClient);
            return ret;
        }

        public async Task<ApiResponse<object>> PatchUsersMe(Dictionary<string, object> dict)
        {
            var url = $"{host}{Constants.UsersMePath}";
            // The caller's dictionary is the whole PATCH body, so it decides which profile fields
            // are sent.
            var ret = await Patch<object>(url, dict, null, Constants.ClientType_EngineClient);
            return ret;
        }

        public async Task<ApiResponse<PaymentInfoResp>> GetUserPaymentInfo()
        {
            var url = $"{host}{Constants.PaymentUsersInfoPath}";
            // From here on, calls use the helper overloads without the null argument and the
            // client type.
            var ret = await Get<PaymentInfoResp>(url);
            return ret;
        }

        public async Task<ApiResponse<UsersProfile>> GetUsersProfile(string userId)
        {
            // Every ":id" in the path constant is replaced with userId; the same substitution is
            // used for the wallpapers, productions, harmonization and encryption paths below.
            var url = $"{host}{Constants.UsersIdPath.Replace(":id", userId)}";
            var ret = await Get<UsersProfile>(url);
            return ret;
        }

        public async Task<ApiResponse<WallpaperSearchResp>> GetUsersWallpers(string userId, int page, int pageSize)
        {
            var url = $"{host}{Constants.UsersWallpapersPath.Replace(":id", userId)}?page={page}&page_size={pageSize}";
            var ret = await Get<WallpaperSearchResp>(url);
            return ret;
        }

        public async Task<ApiResponse<HotSearchsResp>> GetHotSearchs()
        {
            var url = $"{host}{Constants.GetHotSearchsPath}";
            var ret = await Get<HotSearchsResp>(url);
            return ret;
        }

        public async Task<ApiResponse<UserSearchResp>> GetUsersBySearch(string keyword, int page, int pageSize)
        {
            // A null keyword becomes empty, and the keyword is percent-encoded, so "blue sky" is
            // sent as "blue%20sky"; page and pageSize are passed through unchecked.
            var url = $"{host}{Constants.GetUsersSearchPath}?keyword={Uri.EscapeDataString(keyword ?? string.Empty)}&page={page}&page_size={pageSize}";

            var ret = await Get<UserSearchResp>(url);
            return ret;
        }

        public async Task<ApiResponse<WallpaperSearchResp>> GetWallpapersBySearch(string keyword, int page, int pageSize)
        {
            var url = $"{host}{Constants.GetWallpapersSearchPath}?keyword={Uri.EscapeDataString(keyword ?? string.Empty)}&page={page}&page_size={pageSize}";

            var ret = await Get<WallpaperSearchResp>(url);
            return ret;
        }

        public async Task<ApiResponse<WallpaperSearchResp>> SearchWallpapersByTag(string keyword, int page, int pageSize)
        {
            // This uses the same endpoint as GetWallpapersBySearch but adds type=tag and pins the
            // search to the default category id.
            var url = $"{host}{Constants.GetWallpapersSearchPath}?type=tag&keyword={Uri.EscapeDataString(keyword ?? string.Empty)}&category_id={Constants.WallpaperDefaultCategoryId}&page={page}&page_size={pageSize}";

            var ret = await Get<WallpaperSearchResp>(url);
            return ret;
        }

        public async Task<ApiResponse<WallpaperSearchResp>> GetWallpapersSearchRecommendations(int page, int pageSize)
        {
            // Recommendations are always requested for the default category; callers control only
            // paging.
            var url = $"{host}{Constants.WallpapersSearchRecommendationsPath}" +
                $"?category_id={Constants.WallpaperDefaultCategoryId}&page={page}&page_size={pageSize}";

            var ret = await Get<WallpaperSearchResp>(url);
            return ret;
        }

        /// <summary>
        /// The filename is not a parameter: it is read from the static WallpaperEdit.Filename, so
        /// that value must be set before this call. Scene and format are added only when they are
        /// not blank.
        /// </summary>
        public async Task<ApiResponse<UploadTokensResp>> PostUploadTokens(string scene, string format = "")
        {
            var url = $"{host}{Constants.UploadTokensPath}";
            var req = new Dictionary<string, object>()
            {
                { "filename", WallpaperEdit.Filename }
            };
            if (!String.IsNullOrWhiteSpace(scene))
            {
                req.Add("scene", scene);
            }
            if (!String.IsNullOrWhiteSpace(format))
            {
                req.Add("format", format);
            }

            var ret = await Post<UploadTokensResp>(url, req);
            return ret;
        }

        /// <summary>
        /// Identical to PostUploadTokens except for the v1 path constant.
        /// </summary>
        public async Task<ApiResponse<UploadTokensResp>> PostUploadTokensV1(string scene, string format = "")
        {
            var url = $"{host}{Constants.UploadTokensPath_v1}";
            var req = new Dictionary<string, object>()
            {
                { "filename", WallpaperEdit.Filename }
            };
            if (!string.IsNullOrWhiteSpace(scene))
            {
                req.Add("scene", scene);
            }
            if (!string.IsNullOrWhiteSpace(format))
            {
                req.Add("format", format);
            }

            var ret = await Post<UploadTokensResp>(url, req);
            return ret;
        }

        public async Task<ApiResponse<HarmonizationTaskResp>> PostHarmonizationTask(string wallpaperId, string fgUrl, string bgUrl)
        {
            var url = $"{host}{Constants.HarmonizationPath}";
            // Only the id and the two URLs vary; format HEVC and the image-harmonization type are
            // fixed for every task.
            var req = new Dictionary<string, object>()
            {
                { "wallpaper_id", wallpaperId },
                { "fg_url", fgUrl },
                { "bg_url", bgUrl },
                { "format", "HEVC" },
                { "type", "image-harmonization" },
            };
            var ret = await Post<HarmonizationTaskResp>(url, req);
            return ret;
        }

        public async Task<ApiResponse<HarmonizationCurrentTaskResp>> GetCurrentHarmonizationTask()
        {
            var url = $"{host}{Constants.HarmonizationCurrentTaskPath}";
            var ret = await Get<HarmonizationCurrentTaskResp>(url);
            return ret;
        }

        public async Task<ApiResponse<HarmonizationTaskResp>> GetHarmonizationTaskByWallpaper(string wallpaperId)
        {
            // Looks up the harmonization task of one wallpaper by substituting its id into the
            // path.
            var url = $"{host}{Constants.HarmonizationTaskByWallpaperIdPath.Replace(":id", wallpaperId)}";
            var ret = await Get<HarmonizationTaskResp>(url);
            return ret;
        }

        public async Task<ApiResponse<HarmonizationTaskResp>> ResetHarmonizationTask(string wallpaperId)
        {
            // Reset reuses the by-wallpaper path with "/reset" appended and sends a PUT with no
            // body argument.
            var url = $"{host}{Constants.HarmonizationTaskByWallpaperIdPath.Replace(":id", wallpaperId)}/reset";
            var ret = await Put<HarmonizationTaskResp>(url);
            return ret;
        }

        public async Task<ApiResponse<WallpaperCategoriesResp>> GetWallpaperCategories()
        {
            var url = $"{host}{Constants.WallpaperCategoriesPath}";
            var ret = await Get<WallpaperCategoriesResp>(url);
            return ret;
        }

        public async Task<ApiResponse<WallpaperRecommendationsResp>> GetWallpaperRecommendations(string categoryId, int page, int pageSize, Dictionary<string, object> exArgs)
        {
            // Category and paging are put in the URL, while exArgs goes to Get unchanged as its
            // second argument.
            var url = $"{host}{Constants.WallpaperRecommendationsPath}?category_id={categoryId}&page={page}&page_size={pageSize}";
            var req = exArgs;
            var ret = await Get<WallpaperRecommendationsResp>(url, req);
            return ret;
        }

        public async Task<ApiResponse<object>> ReportViewedWallpapers(string categoryId, List<string> idList)
        {
            // The category goes in the query string and the id list in the POST body under the
            // capitalised key Ids.
            var url = $"{host}{Constants.WallpapersReportViewedPath}?category_id={categoryId}";
            var req = new Dictionary<string, object>
            {
                { "Ids", idList }
            };
            var ret = await Post<object>(url, req);
            return ret;
        }

        public async Task<ApiResponse<RanksResp>> GetRanks()
        {
            var url = $"{host}{Constants.WallpapersRanksPath}";
            var ret = await Get<RanksResp>(url);
            return ret;
        }

        public async Task<ApiResponse<ResourcesResp>> GetTotalResources(string categoryId)
        {
            var url = $"{host}{Constants.ResourcesPath}";
            // Unlike the other category-scoped calls, the category id is handed to Get as a
            // dictionary instead of being written into the URL.
            var req = new Dictionary<string, object>
            {
                { "category_id", categoryId }
            };
            var ret = await Get<ResourcesResp>(url, req);
            return ret;
        }

        public async Task<ApiResponse<WallpaperFiltersResp>> GetWallpaperFilters()
        {
            var url = $"{host}{Constants.WallpaperFiltersPath}";
            var ret = await Get<WallpaperFiltersResp>(url);
            return ret;
        }

        public async Task<ApiResponse<WallpaperInfo>> GetWallpaper(string id)
        {
            // Fetches a single wallpaper by appending its id as a path segment.
            var url = $"{host}{Constants.WallpapersPath}/{id}";
            var ret = await Get<WallpaperInfo>(url);
            return ret;
        }

        public async Task<ApiResponse<WallpaperInfo>> GetWallpaper(string id, string scene)
        {
            // Same as the one-argument overload, except that a non-blank scene is added as the
            // only query parameter.
            var url = $"{host}{Constants.WallpapersPath}/{id}";
            if (!String.IsNullOrWhiteSpace(scene))
            {
                url += $"?scene={scene}";
            }
            var ret = await Get<WallpaperInfo>(url);
            return ret;
        }

        public async Task<ApiResponse<ProductionsResp>> GetUserProductions(string userId)
        {
            var url = $"{host}{Constants.UsersProductionsPath.Replace(":id", userId)}";
            var ret = await Get<ProductionsResp>(url);
            return ret;
        }

        /// <summary>
        /// Paging is always sent, and each filter is appended only when not blank. For example,
        /// page 1, pageSize 20, status "x" and blank formats and order give
        /// "?page=1&amp;page_size=20&amp;status=x". The formats argument is sent under the key
        /// format.
        /// </summary>
        public async Task<ApiResponse<ProductionsResp>> GetMineProductions(int page, int pageSize, string status, string formats, string order)
        {
            var url = $"{host}{Constants.MineProductionsPath}";
            url += $"?page={page}&page_size={pageSize}";
            if (!string.IsNullOrWhiteSpace(status))
            {
                url += $"&status={status}";
            }
            if (!string.IsNullOrWhiteSpace(formats)) {
                url += $"&format={formats}";
            }
            if (!string.IsNullOrWhiteSpace(order))
            {
                url += $"&order={order}";
            }
            var ret = await Get<ProductionsResp>(url);
            return ret;
        }

        public async Task<ApiResponse<ProductionsResp>> GetMyWallpapers(int page, int pageSize)
        {
            // Same paging query as GetMineProductions, but with no filters and on a different
            // path.
            var url = $"{host}{Constants.MyWallpaperPath}";
            url += $"?page={page}&page_size={pageSize}";
            var ret = await Get<ProductionsResp>(url);
            return ret;
        }

        public async Task<ApiResponse<object>> DeleteMyWallpapers(string id)
        {
            // Deletion targets the general WallpapersPath with the id appended, not
            // MyWallpaperPath, which only serves the listing.
            var url = $"{host}{Constants.WallpapersPath}/{id}";
            var ret = await Delete<object>(url);
            return ret;
        }

        public async Task<ApiResponse<object>> DeleteMyProduction(string id)
        {
            // DELETE and PATCH share ProductionPath plus id; the PATCH below returns the updated
            // item as WallpaperInfo.
            var url = $"{host}{Constants.ProductionPath}/{id}";
            var ret = await Delete<object>(url);
            return ret;
        }

        public async Task<ApiResponse<WallpaperInfo>> UpdateProductionInfo(string id, Dictionary<string, object> dict)
        {
            var url = $"{host}{Constants.ProductionPath}/{id}";
            var ret = await Patch<WallpaperInfo>(url, dict);
            return ret;
        }

        public async Task<ApiResponse<EcryptkeyResp>> GetEncryptKey(string id, bool preview, string playerVersion, bool onlyCheckVersion = false)
        {
            // player_version is always sent; the two flags are added only when true. The
            // version-check flag is a bool while preview is the string "true".
            var url = $"{host}{Constants.EncryptionKeyPath.Replace(":id", id)}";
            var req = new Dictionary<string, object>()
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
            var ret = await Get<EcryptkeyResp>(url, req);
            return ret;
        }

        public async Task<ApiResponse<UploadTokensResp>> ReivewServerUploadTokens()
        {
            // This is the only URL built on Constants.ReviewServerHost rather than host, and it
            // uses GET on the same path constant that PostUploadTokens posts to.
            var url = $"{Constants.ReviewServerHost}{Constants.UploadTokensPath}";
            var ret = await Get<UploadTokensResp>(url);
            return ret;
        }

        public async Task<ApiResponse<Dictionary<string, object>>> GetFeedbackAppToken()
        {
            var url = $"{host}{Constants.FeedbackAppTokenPath}";
            // A POST with no body argument; the result is an untyped dictionary.
            var ret = await Post<Dictionary<string, object>>(url);
            return ret;
        }

        public async Task<ApiResponse<JimuLoginResp>> JMLoginPage(string src)
        {
            var url = $"{host}{Constants.JimuLoginPath}";
            // src is handed to Get inside a dictionary rather than being written into the URL.
            var req = new Dictionary<string, object>
            {
                { "src", src },
            };
            var ret = await Get<JimuLoginResp>(url, req);
            return ret;
        }

        public async Task<ApiResponse<object>> JMRecordWallpaper(string id)
        {
            // The route is the wallpaper's path plus id followed by the JimuWallpaperPath segment;
            // the response is left untyped.
            var url = $"{host}{Constants.WallpapersPath}/{id}/{Constants.JimuWallpaperPath}";
            var ret = await Get<object>(url);
            return ret;
        }

    }
}

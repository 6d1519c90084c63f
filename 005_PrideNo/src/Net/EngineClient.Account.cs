/*
 * Wraps the account, agent-configuration and visitor-store HTTP calls of EngineClient. Each method
 * builds an HttpRequestMessage, attaches a JSON body built from a dictionary keyed by Keys
 * constants where one is needed, and passes it to SendAsync, returning the typed ApiResponse.
 * Paths come from ApiPaths, used as-is, or rewritten through AutoApi or VisitorApi. Several bodies
 * carry the device id from the user token reader. The methods keep no state of their own between
 * calls.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using Common.Interface;
using Common.Models;
using Common.Net;
using PrideNo.Models;
using PrideNo.Services;
using System.Threading.Tasks;

namespace PrideNo.Net
{
    public partial class EngineClient : BaseClient
    {
        #region 账号鉴权

        /// <summary>
        /// 初始化访客账号（应用启动时调用）
        /// </summary>
        public async Task VisitorInit()
        {
            // The device id is resolved through the service locator here, while the later methods
            // read it from the userTokenReader field. Both values end up under the same device_id
            // key.
            var deviceId = App.GetService<IUserTokenReader, UserTokenProvider>().GetDeviceId();
            var appVersion = ClientBuildInfo.AppVersion;
            // The ApiResponse returned by SendAsync is discarded, so callers only await completion
            // and never see the server's reply.
            await SendAsync<object>(new HttpRequestMessage(HttpMethod.Post, ApiPaths.VISITOR_INIT)
                .WithJsonContent(new Dictionary<string, object>
                {
                    [Keys.device_id] = deviceId,
                    [Keys.app_version] = appVersion
                }));
        }

        /// <summary>
        /// 获取登录注册短信验证码
        /// </summary>
        public async Task<ApiResponse<PhoneCaptchasResp>> PhoneCaptchas(string phoneCode, string phoneNumber)
        {
            // Country code and number travel as path segments with no body. For example, 86 and
            // 13800000000 give PHONE_CAPTCHAS/86/13800000000.
            var xx = await SendAsync<PhoneCaptchasResp>(new HttpRequestMessage(HttpMethod.Post,
                $"{ApiPaths.PHONE_CAPTCHAS}/{phoneCode}/{phoneNumber}"));
            return xx;
        }

        /// <summary>
        /// 统一登录注册（手机号/姓名/邮箱/账号 + 验证码）
        /// </summary>
        public async Task<ApiResponse<TokenInfoResp>> Login(string targetField, string targetValue, string captcha,
            Dictionary<string, object> extraData)
        {
            // grant_type is fixed to the password constant and conversion is always true.
            // target_field tells the server which kind of identifier targetValue holds. extraData
            // is nested unchanged under extra_data.
            return await SendAsync<TokenInfoResp>(new HttpRequestMessage(HttpMethod.Post, ApiPaths.LOGIN)
                .WithJsonContent(new Dictionary<string, object>
                {
                    [Keys.grant_type] = Keys.password,
                    [Keys.target_field] = targetField,
                    [Keys.target_value] = targetValue,
                    [Keys.code] = captcha,
                    [Keys.conversion] = true,
                    [Keys.extra_data] = extraData
                }));
        }

        /// <summary>
        /// 获取 Token5（账号服务 Token）
        /// </summary>
        public async Task<ApiResponse<UploadTokensResp>> GetToken5()
        {
            // This is a GET with no body, so the only request-specific input is the device header
            // added next.
            var request = new HttpRequestMessage(HttpMethod.Get, ApiPaths.SESSION_TOKEN);
            request.Headers.TryAddWithoutValidation(Keys.X_Device_ID, "YOUR_HEADER_VALUE");
            var xx = await SendAsync<UploadTokensResp>(request);
            return xx;
        }

        /// <summary>
        /// 交换手机号 Token
        /// </summary>
        public async Task<ApiResponse<UploadTokensResp>> ExchangePhoneToken(string phoneNumber, string token)
        {
            // The token is nested one level down, giving a body of the form {phone_number,
            // options: {token}}.
            var xx = await SendAsync<UploadTokensResp>(new HttpRequestMessage(HttpMethod.Post, ApiPaths.PHONE_TOKEN)
                .WithJsonContent(new Dictionary<string, object>()
                {
                    [Keys.phone_number] = phoneNumber,
                    [Keys.options] = new Dictionary<string, object>()
                    {
                        [Keys.token] = token,
                    }
                }));

            return xx;
        }

        /// <summary>
        /// 交换 token5
        /// </summary>
        public async Task<ApiResponse<UploadTokensResp>> SessionToken5(string phoneNumber, string token)
        {
            // The body has the same shape as in ExchangePhoneToken plus device_id, and it is
            // posted to the SESSION_TOKEN5 path instead.
            var xx = await SendAsync<UploadTokensResp>(new HttpRequestMessage(HttpMethod.Post, ApiPaths.SESSION_TOKEN5)
                .WithJsonContent(new Dictionary<string, object>()
                {
                    [Keys.device_id] = userTokenReader.GetDeviceId(),
                    [Keys.phone_number] = phoneNumber,
                    [Keys.options] = new Dictionary<string, object>()
                    {
                        [Keys.token] = token,
                    }
                }));

            return xx;
        }

        public async Task<ApiResponse<object>> ProvideUserInfo(Dictionary<string, object> profile)
        {
            // The caller's dictionary becomes the whole PATCH body, so only the keys it contains
            // are sent.
            return await SendAsync<object>(new HttpRequestMessage(HttpMethod.Patch, ApiPaths.USER_PROFILE)
                .WithJsonContent(profile));
        }


        #endregion

        #region 调和剂

        public async Task OpenHarnessMcp(int wallpaperId, string wallpaperTitle, string wallpaperDescription,
            string htmlContent)
        {
            // The wallpaper id goes under local_wallpaper_id as an int. Title, description and
            // HTML are grouped inside options, with the HTML stored under a second, nested options
            // key.
            await SendAsync<object>(new HttpRequestMessage(HttpMethod.Post, AutoApi(ApiPaths.HARNESS_MCP))
                .WithJsonContent(new Dictionary<string, object>()
                {
                    [Keys.local_wallpaper_id] = wallpaperId,
                    [Keys.device_id] = userTokenReader.GetDeviceId(),
                    [Keys.options] = new Dictionary<string, object>()
                    {
                        [Keys.title] = wallpaperTitle,
                        [Keys.description] = wallpaperDescription,
                        [Keys.options] = htmlContent
                    }
                }));
        }

        /// <summary>
        /// 配置注入
        /// </summary>
        public async Task<ApiResponse<HarmonizationTaskResp>> HarnesInjecting(string wallpaperId, string command,
            string model)
        {
            // Here the wallpaper id is a string sent as user_wallpaper_id, and the command becomes
            // user_request.
            var resp = await SendAsync<HarmonizationTaskResp>(new HttpRequestMessage(HttpMethod.Post,
                AutoApi(ApiPaths.CONFIG_INJECT))
                .WithJsonContent(new Dictionary<string, object>()
                {
                    [Keys.user_wallpaper_id] = wallpaperId,
                    [Keys.user_request] = command,
                    [Keys.model_selection] = model
                }));
            return resp;
        }

        /// <summary>
        /// 获取最新对话记录
        /// </summary>
        public async Task<ApiResponse<HarmonizationTaskResp>> GetLatestConversation(string wallpaperId)
        {
            // The wallpaper id is placed in the path between COPY_WALLPAPER and the fixed
            // conversations/latest suffix. The request carries no body.
            var resp = await SendAsync<HarmonizationTaskResp>(new HttpRequestMessage(HttpMethod.Post,
                AutoApi($"{ApiPaths.COPY_WALLPAPER}/{wallpaperId}/conversations/latest")));
            return resp;
        }
        #endregion

        #region 访客服务
        

        /// <summary>
        /// 获取访客壁纸搜索
        /// </summary>
        public async Task<ApiResponse<WallpaperSearchResp>> VisitorStoreSearch(string searchContent, int page,int definition)
        {
            // The definition argument is sent as the limit field, next to the page number and the
            // query text.
            var resp = await SendAsync<WallpaperSearchResp>(new HttpRequestMessage(HttpMethod.Post,
                AutoApi(ApiPaths.STORE_SEARCH)
                ).WithJsonContent(new Dictionary<string, object>()
            {
                [Keys.query] = searchContent,
                [Keys.page] = page,
                [Keys.limit] = definition
            }));
            return resp;
        }

        /// <summary>
        /// 获取访客壁纸
        /// </summary>
        public async Task<ApiResponse<object>> GetVisitorWallpaper(List<string> ids, string publisherId)
        {
            // publisherId is stored under wallpaper_id and the id list under library.
            var wallpapers = new Dictionary<string, object>()
            {
                [Keys.wallpaper_id] = publisherId,
                [Keys.library] = ids
            };
            // Wrapping the entry in a one-element array makes apply_library serialize as a JSON
            // array holding a single object.
            var newData = new Dictionary<string, object>[1];
            newData[0] = wallpapers;
            // This call routes its path through VisitorApi rather than AutoApi, unlike the other
            // store and agent calls.
            var resp = await SendAsync<object>(new HttpRequestMessage(HttpMethod.Post,
                VisitorApi(ApiPaths.VISITOR_STORE))
                .WithJsonContent(new Dictionary<string, object>()
            {
                [Keys.apply_library] = newData
            }));
            return resp;
        }

        #endregion
    }
}

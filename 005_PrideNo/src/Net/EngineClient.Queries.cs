/*
 * Builds GET requests for engine API endpoints and passes each one to the inherited SendAsync,
 * returning the typed ApiResponse it produces. Every URL comes from an Api constant, a path joined
 * with a uid, or a route passed through the AutoApi or AutoVisitorApi wrappers. The methods are
 * independent of one another, so they can be called in any order.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Common.Net;
using PrideNo.Models;

namespace PrideNo.Net;

/// <summary>
/// 引擎客户端，继承自BaseClient
/// </summary>
public partial class EngineClient : BaseClient
{
    /// <summary>
    /// 获取热门壁纸信息
    /// </summary>
    /// <returns>排行榜响应数据</returns>
    public async Task<ApiResponse<RanksResp>> GetPopularWallpapersAsync()
    {
        var request = new HttpRequestMessage(HttpMethod.Get, Api.GetPopularWallpapers);
        return await SendAsync<RanksResp>(request);
    }
    
    public async Task<ApiResponse<ProductionsResp>> GetProductionsByUidAsync(string uid)
    {
        // Nothing is inserted between the parts, so any path separators must already be in
        // Api_Users and Api_Productions; for uid "42" the URL is Api_Users + "42" +
        // Api_Productions.
        var request = new HttpRequestMessage(HttpMethod.Get, Api.Api_Users + uid + Api.Api_Productions);
        return await SendAsync<ProductionsResp>(request);
    }

    public async Task<ApiResponse<object>> GetPaymentPageAsync(string ip, string coinPackage)
    {
        // The query starts with "?", so AlipayApi must not already carry a query string. The body
        // is read as plain object, not bound to a model.
        var request = new HttpRequestMessage(HttpMethod.Get, Api.AlipayApi + $"?IP={ip}&CoinPackage={coinPackage}");
        var response = await SendAsync<object>(request);
        return response;
    }
    
    public async Task<ApiResponse<Common.Models.PaymentInfoResp>> GetPaymentInfoAsync()
    {
        var request = new HttpRequestMessage(HttpMethod.Get,Api.GetPaymentInfo);
        var response = await SendAsync<Common.Models.PaymentInfoResp>(request);
        return response;
    }
    
    
    public async Task<ApiResponse<PrideNo.Models.UserSearchResp>> GetSearchUsersAsync(string keyword, int page, int pageSize)
    {
        // Page and pageSize are written as given; for example, page 2 and pageSize 20 produce
        // "?Keyword=…&Page=2&PageSize=20".
        var request = new HttpRequestMessage(HttpMethod.Get, $"{Api.SearchUsers}?Keyword={keyword}&Page={page}&PageSize={pageSize}");
        return await SendAsync<PrideNo.Models.UserSearchResp>(request);
    }
    public async Task<ApiResponse<Common.Models.MeUserInfoResp>> GetMeUserAsync()
    {
        var request = new HttpRequestMessage(HttpMethod.Get,Api.GetMeUser);
        return await SendAsync<Common.Models.MeUserInfoResp>(request);
    }
    
    public async Task<ApiResponse<PrideNo.Models.UsersProfile>> GetUserProfileAsync(string uid)
    {
        var request = new HttpRequestMessage(HttpMethod.Get,Api.Api_Users + uid + Api.Api_Profile);
        return await SendAsync<PrideNo.Models.UsersProfile>(request);
    }

    public async Task<ApiResponse<WallpaperSearchResp>> GetSearchWallpapersAsync(string keyword, int page, int pageSize)
    {
        // The route is a literal string rather than an Api constant, and AutoApi turns it into the
        // final URL.
        var request =
            new HttpRequestMessage(HttpMethod.Get,AutoApi($"api/Wallpapers/search?Keyword={keyword}&Page={page}&PageSize={pageSize}"));              
        return await SendAsync<WallpaperSearchResp>(request);
    }
    /// <summary>
    /// 获取壁纸资源项目
    /// </summary>
    /// <param name="uid">目标壁纸ID</param>
    /// <returns>壁纸资源API响应</returns>
    /// <remarks>
    /// 请求方法：Get
    /// 资源路径：从API配置读取（Api.GetResources）
    /// 重试策略：配置3次重试
    /// </remarks>
    public async Task<ApiResponse<ResourcesResp>> GetResourcesAsync(string uid)
    {
        // AutoVisitorApi is applied to the template first, and string.Format then fills the uid
        // into the template's placeholder.
        var request = new HttpRequestMessage(HttpMethod.Get, string.Format(AutoVisitorApi(Api.GetResources),uid));
        return await SendAsync<ResourcesResp>(request,3);
    }
    
    
    
    /// <summary>
    /// 获取全局配置信息
    /// </summary>
    /// <returns>包含游客设置配置的API响应</returns>
    public async Task<ApiResponse<Common.Models.VisitorSettingResp>> GetVisitorSettingAsync()
    {
        var request = new HttpRequestMessage(HttpMethod.Get, Api.VisitorSetting);
        return await SendAsync<Common.Models.VisitorSettingResp>(request);
    }

    /// <summary>
    /// 获取指定元素编辑信息
    /// </summary>
    public async Task<ApiResponse<WallpaperInfo>> GetElementInfoAsync(string uid)
    {
        // The uid is appended directly to GetElementInfo before AutoApi wraps the combined path.
        var request = new HttpRequestMessage(HttpMethod.Get, AutoApi($"{Api.GetElementInfo}{uid}"));
        return await SendAsync<WallpaperInfo>(request);
    }
    
}

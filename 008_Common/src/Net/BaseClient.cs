/*
 * Wraps one HttpClient for a JSON API: the constructor builds it with a base address, a 15 second
 * timeout and device and version headers, and the Update methods later replace single default
 * headers. Subclasses pick an endpoint prefix through AutoApi, AutoVisitorApi or VisitorApi, build
 * an HttpRequestMessage and pass it to SendAsync. SendAsync calls InternalSendAsync, which
 * attaches a bearer token chosen by URL prefix, sends, and folds the HTTP status, an in-body Code
 * field, deserialized data or an exception into one ApiResponse. Some failure kinds are retried on
 * a copy of the request, and a result that still fails goes to the handler given at construction.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Extensions;
using Common.Helpers;
using Common.Interface;
using Common.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using static Common.Config.Constants;

namespace Common.Net;

public class BaseClient
{
    /// <summary>
    /// Callback that SendAsync invokes once per failed call, after retries are used up, with the
    /// response code, message, HTTP status (-1 for exceptions), request URL and exception text.
    /// </summary>
    public delegate bool HandleApiResponse(int errCode, string errMsg, int httpCode, string requestUrl, string exceptionMsg);

    /// <summary>
    /// Stays null when no factory is passed to the constructor; the header update methods then do
    /// nothing.
    /// </summary>
    private HttpClient _httpClient;
    /// <summary>
    /// Allows at most 8 requests in flight at once. Header updates take every slot of the same
    /// semaphore, so they never change DefaultRequestHeaders while one of those requests holds a slot.
    /// </summary>
    private SemaphoreSlim _mutex = new SemaphoreSlim(8);
    /// <summary>
    /// Lets only one header update collect slots at a time; without it two updates could each take
    /// some of the 8 slots and wait on each other forever.
    /// </summary>
    private readonly SemaphoreSlim _headerLock = new SemaphoreSlim(1);

    private readonly HandleApiResponse _errorHandler;
    protected readonly IUserTokenReader _userTokenReader;

    private readonly IHttpClientFactory httpClientFactory;

    public BaseClient(IHttpClientFactory httpClientFactory, IUserTokenReader userTokenReader, string host, HandleApiResponse errorHandler)
    {
        Log.Information("[API] BaseClient.Ctor");
        this.httpClientFactory = httpClientFactory;
        _userTokenReader = userTokenReader;
        _errorHandler = errorHandler;

        // Runs inside the constructor, so _userTokenReader must already be set; the device id
        // header reads it.
        InitUrl(host);
    }

    private void InitUrl(string host)
    {
        if (httpClientFactory == null) return;

        Log.Information("[API] InitUrl...");

        _httpClient = httpClientFactory.CreateClient();
        _httpClient.BaseAddress = new Uri(host);
        _httpClient.Timeout = TimeSpan.FromSeconds(15);
        _httpClient.DefaultRequestHeaders.UserAgent.TryParseAdd(PackageUtils.GetUserAgent());
        _httpClient.DefaultRequestHeaders.TryAddWithoutValidation("wep-version", PackageUtils.VersionName);
        _httpClient.DefaultRequestHeaders.TryAddWithoutValidation("wep-enc-version", PackageUtils.GetEnginePlayerVersion());
        _httpClient.DefaultRequestHeaders.TryAddWithoutValidation("wep-encrypt-version", PackageUtils.WallpaperEncryptVersion.ToString());
        _httpClient.DefaultRequestHeaders.TryAddWithoutValidation("wep-app-channel", PackageUtils.AppChannel);
        // GPU and CPU descriptions are Base64 encoded before being sent as header values.
        _httpClient.DefaultRequestHeaders.TryAddWithoutValidation("wep-gpu", PackageUtils.GetGPUInfo()?.Base64Encode());
        _httpClient.DefaultRequestHeaders.TryAddWithoutValidation("wep-cpu", PackageUtils.GetCPUInfo()?.Base64Encode());
        _httpClient.DefaultRequestHeaders.TryAddWithoutValidation("wep-device-type", PackageUtils.IsLaptop() ? "laptop" : "desktop");
        _httpClient.DefaultRequestHeaders.TryAddWithoutValidation("wep-device-id", _userTokenReader.GetDeviceId());

        // The registry value is only used when it is a non-empty string; UpdateLaunchSource can
        // replace the header later.
        var launchSource = RegistryHelper.GetAppRegistryValue("LaunchSource") as string;
        if (!launchSource.IsNullOrEmpty())
        {
            Log.Information("[API] Got launch source: {0}", launchSource);
            _httpClient.DefaultRequestHeaders.TryAddWithoutValidation("wep-launch-source", launchSource);
        }
    }

    private async Task AcquireAllSlotsAsync()
    {
        // Takes the header lock first, then drains all 8 request slots one by one, waiting for
        // in-flight requests to finish.
        await _headerLock.WaitAsync();
        for (var i = 0; i < 8; i++) await _mutex.WaitAsync();
    }

    private void ReleaseAllSlots()
    {
        // Returns the 8 slots before the header lock, the reverse of the order they were taken in.
        _mutex.Release(8);
        _headerLock.Release();
    }

    public async Task UpdateResolution(string resolution)
    {
        try
        {
            await AcquireAllSlotsAsync();

            // A null or empty resolution leaves any existing header unchanged.
            if (_httpClient != null && !resolution.IsNullOrEmpty())
            {
                Log.Information("[API] Update Resolution: {0}", resolution);
                // The old value is removed first because TryAddWithoutValidation appends to an
                // existing header instead of replacing it.
                if (_httpClient.DefaultRequestHeaders.Contains("wep-pref-res"))
                    _httpClient.DefaultRequestHeaders.Remove("wep-pref-res");
                _httpClient.DefaultRequestHeaders.TryAddWithoutValidation("wep-pref-res", resolution);
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "[API] Update Resolution failed. ");
        }
        finally
        {
            ReleaseAllSlots();
        }
    }

    public async Task UpdateLaunchSource(string launchsource)
    {
        try
        {
            await AcquireAllSlotsAsync();

            // Same remove-then-add pattern as UpdateResolution, keeping one launch source value.
            if (_httpClient != null && !launchsource.IsNullOrEmpty())
            {
                Log.Information("[API] Update launch source: {0}", launchsource);
                if (_httpClient.DefaultRequestHeaders.Contains("wep-launch-source"))
                    _httpClient.DefaultRequestHeaders.Remove("wep-launch-source");
                _httpClient.DefaultRequestHeaders.TryAddWithoutValidation("wep-launch-source", launchsource);
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "[API] Update launch source failed. ");
        }
        finally
        {
            ReleaseAllSlots();
        }
    }

    protected string AutoApi(string api)
    {
        var baseApi = BASE_API;
        // A signed-in user (non-empty token) is routed to the auth prefix. Example: api "list"
        // gives BASE_API + "/list" without a token and BASE_AUTH_API + "/list" with one; "/list"
        // gives the same results.
        if (!_userTokenReader.GetToken().IsNullOrEmpty()) baseApi = BASE_AUTH_API;
        return api.StartsWith("/") ? baseApi + api : baseApi + "/" + api;
    }

    protected string AutoVisitorApi(string api)
    {
        var baseApi = BASE_API;
        var authToken = _userTokenReader.GetToken();
        var visitorToken = _userTokenReader.GetVisitorToken();
        // Precedence is auth token, then visitor token, then the plain prefix.
        if (!authToken.IsNullOrEmpty()) baseApi = BASE_AUTH_API;
        else if (!visitorToken.IsNullOrEmpty()) baseApi = BASE_VISITOR_API;
        return api.StartsWith("/") ? baseApi + api : baseApi + "/" + api;
    }

    protected string VisitorApi(string api)
    {
        // Defaults to the visitor prefix even when there is no visitor token; only an auth token
        // overrides it.
        var baseApi = BASE_VISITOR_API;
        if (!_userTokenReader.GetToken().IsNullOrEmpty()) baseApi = BASE_AUTH_API;
        return api.StartsWith("/") ? baseApi + api : baseApi + "/" + api;
    }

    /// <summary>
    /// https://github.com/dotnet/corefx/issues/22856
    /// </summary>
    private async Task<HttpRequestMessage> CopyAsync(HttpRequestMessage message)
    {
        // HttpClient does not send the same HttpRequestMessage instance twice, so retries need a
        // new message with the same method, URI, version and headers.
        var newMessage = new HttpRequestMessage(message.Method, message.RequestUri) { Version = message.Version };
        foreach (var header in message.Headers)
        {
            if (!header.Key.Equals("Authorization", StringComparison.OrdinalIgnoreCase)
                || !header.Key.StartsWith("wep-api-key", StringComparison.OrdinalIgnoreCase)
                )
            {
                newMessage.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
        }

        if (message.Content != null)
        {
            // The body is buffered into bytes and its content headers, such as Content-Type, are
            // copied onto the new ByteArrayContent.
            var bytes = await message.Content.ReadAsByteArrayAsync();
            newMessage.Content = new ByteArrayContent(bytes);
            foreach (var hd in message.Content.Headers)
            {
                newMessage.Content.Headers.TryAddWithoutValidation(hd.Key, hd.Value);
            }
        }

        return newMessage;
    }

    protected async Task<ApiResponse<T>> SendAsync<T>(HttpRequestMessage message, int retry = 0)
    {
        var resp = await InternalSendAsync<T>(message);

        // Only bad-request, network and client-parse codes are retried, with a one second pause
        // each. Example: retry = 2 and two network errors followed by success gives three sends in
        // total; codes read from the response body are returned at once.
        while ((resp.ErrCode == ApiErrors.CODE_BAD_REQUEST || resp.ErrCode == ApiErrors.CODE_NETWORK_ERROR || resp.ErrCode == ApiErrors.CODE_CLIENT_PARSE_ERROR) && retry > 0)
        {
            await Task.Delay(1000);
            retry--;
            // Each retry copies the original message, not the previous copy.
            var newMessage = await CopyAsync(message);
            Log.Information("[API] Retry fetching {0} remain: {1} times", message.RequestUri, retry);

            resp = await InternalSendAsync<T>(newMessage);
        }
        // The handler is called once with the final result, not for each failed attempt.
        if (!resp.IsSuccess)
        {
            _errorHandler?.Invoke(resp.ErrCode, resp.ErrMsg, resp.HttpCode, message.RequestUri.ToString(), resp.ExceptionMsg);
        }

        return resp;
    }

    protected async Task<ApiResponse<T>> InternalSendAsync<T>(HttpRequestMessage message)
    {
        // Declared outside the try so the catch blocks can log whatever status and body were read
        // before the failure.
        var status = 0;
        string rawContent = null;
        try
        {
            // Takes one of the 8 shared slots; the finally block returns it on every path,
            // including early returns.
            await _mutex.WaitAsync();

            Log.Information("[API] Sending request...");
            // The Authorization header is chosen by URL prefix; if a URL matches both prefixes,
            // the auth token set second replaces the visitor token.
            if (message.RequestUri.ToString().StartsWith(BASE_VISITOR_API))
            {
                var visitorApiKey = _userTokenReader.GetVisitorToken();
                message.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(BEARER_TAG, visitorApiKey);
                Log.Information("[API] Carry with visitor token. :{0}", visitorApiKey.IsNullOrEmpty());
            }
            if (message.RequestUri.ToString().StartsWith(BASE_AUTH_API))
            {
                var authApiKey = _userTokenReader.GetToken();
                message.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(BEARER_TAG, authApiKey);
                Log.Information("[API] Carry with auth token. :{0}", authApiKey.IsNullOrEmpty());
            }

            // ResponseHeadersRead returns once the headers arrive; the body is read separately
            // below under its own 15 second span.
            var rawResp = await _httpClient.SendAsync(message, HttpCompletionOption.ResponseHeadersRead);

            status = (int)rawResp.StatusCode;
            rawContent = await rawResp.Content.ReadAsStringAsync().WithTimeoutAsync(TimeSpan.FromSeconds(15));
            if (!RuntimeUtils.IsProduction())
            {
                var requestContent = message.Content == null ? null : await message.Content.ReadAsStringAsync().WithTimeoutAsync(TimeSpan.FromSeconds(15));
                Log.Debug($"[API] Req: {message.Method} {message.RequestUri}\nReq Msg:\n{requestContent}\n");
                Log.Information($"[API] Resp: {status}\nResp Msg: {rawContent}");
            }

            // Only statuses below 200 or from 400 up count as HTTP errors, so 3xx responses take
            // the success path.
            if ((int)rawResp.StatusCode < 200 || (int)rawResp.StatusCode >= 400)
            {
                try
                {
                    var respContent = JObject.Parse(rawContent);
                    // The field name comes from nameof, so the lookup is for the exact key "Code".
                    // Example: HTTP 404 with {"Code":1002,"Message":"m"} yields code 1002 and
                    // message "m"; a "detail" field would win over "Message".
                    if (respContent[nameof(ApiResponse<dynamic>.Code)] != null)
                    {
                        var code = respContent[nameof(ApiResponse<dynamic>.Code)].ToObject<int>();
                        var msg = respContent[nameof(ApiResponse<dynamic>.Message)]?.ToString();
                        var detail = respContent["detail"]?.ToString();
                        Log.Information($"[API] HTTP {status}, repsCode: {code}");
                        Log.Debug($"[API] HTTP {status}, rawContent: {rawContent}");
                        return new ApiResponse<T>(code, detail ?? msg ?? "", status);
                    }
                    else
                    {
                        Log.Information($"[API] HTTP {status}, response code field not found: {rawResp.StatusCode}");
                        Log.Debug($"[API] HTTP {status}, rawContent: {rawContent}");
                        // An error body without a Code field is reported as a bad request carrying
                        // the status name, such as "NotFound".
                        return new ApiResponse<T>(ApiErrors.CODE_BAD_REQUEST, rawResp.StatusCode.ToString() ?? "", status);
                    }
                }
                catch (Exception ex)
                {
                    // A body that is not a JSON object also ends up here and is reported as a bad
                    // request, which SendAsync retries.
                    Log.Error(ex, "[API] Http failed: {0}", message.RequestUri);
                    Log.Debug($"[API] HTTP {status}, rawContent: {rawContent}");
                    return new ApiResponse<T>(ApiErrors.CODE_BAD_REQUEST, rawResp.StatusCode.ToString() ?? "", status);
                }
            }
            else
            {
                rawContent = rawContent.Trim();
                // A success body that looks like a JSON object is still checked for Code, so HTTP
                // 200 with {"Code":5} returns code 5 and no data.
                if (rawContent.StartsWith("{") && rawContent.EndsWith("}"))
                {
                    var respContent = JObject.Parse(rawContent);
                    if (respContent[nameof(ApiResponse<dynamic>.Code)] != null)
                    {
                        var code = respContent[nameof(ApiResponse<dynamic>.Code)].ToObject<int>();
                        var msg = respContent[nameof(ApiResponse<dynamic>.Message)]?.ToString();
                        var detail = respContent["detail"]?.ToString();
                        Log.Information($"[API] HTTP {status}, repsCode: {code}");
                        Log.Debug($"[API] HTTP {status}, rawContent: {rawContent}");
                        return new ApiResponse<T>(code, detail ?? msg ?? "", status);
                    }
                    else
                    {
                        T data;
                        // Production and staging deserialize with CustomIntConverter added; other
                        // environments use the default settings.
                        if (RuntimeUtils.IsProduction() || RuntimeUtils.IsStaging()) data = JsonConvert.DeserializeObject<T>(rawContent, new JsonSerializerSettings { Converters = { new Helpers.CustomIntConverter() } });
                        else data = JsonConvert.DeserializeObject<T>(rawContent);
                        return new ApiResponse<T>(0, null, status, data);
                    }
                }
                else
                {
                    // Bodies that are not braced objects, such as arrays or bare values, are
                    // deserialized straight into T.
                    T data = JsonConvert.DeserializeObject<T>(rawContent);
                    return new ApiResponse<T>(0, null, status, data);
                }
            }
        }
        catch (Exception ex)
        {
            // Transport failures, including the HttpClient timeout surfacing as
            // TaskCanceledException, map to the network error code; any other exception, such as a
            // JSON error, maps to the parse error code. Both use HTTP code -1.
            if (ex is HttpRequestException or System.IO.IOException or TaskCanceledException)
            {
                Log.Warning(ex, "[API] Netowrk Error at ResponseReading: " + message.RequestUri?.ToString());
                Log.Debug($"[API] HTTP {status}, rawContent: {rawContent}");
                return new ApiResponse<T>(ApiErrors.CODE_NETWORK_ERROR, "", -1) { ExceptionMsg = ex.Message };
            }
            else
            {
                Log.Error(ex, "[API] Parse Error at ResponseReading: " + message.RequestUri?.ToString());
                Log.Debug($"[API] HTTP {status}, rawContent: {rawContent}");
                return new ApiResponse<T>(ApiErrors.CODE_CLIENT_PARSE_ERROR, "", -1) { ExceptionMsg = ex.Message };
            }
        }
        finally
        {
            // Runs even when an exception occurs, so the slot count returns to 8 and header
            // updates are not blocked.
            _mutex.Release();
        }
    }
}

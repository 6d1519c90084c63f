/*
 * Collects the string values that the requests are built from: server paths, relative request
 * paths, query keys and pieces, and JSON field and header names, each grouped by the part of
 * EngineClient that uses it. Callers join these pieces themselves, so leading and trailing slashes
 * decide how a full path comes out. Paths holding ":id" must have that segment replaced before
 * sending, and Api.GetResources must go through string.Format. Only ReviewServerHost and
 * WallpaperEdit.Filename are not compile-time constants; the property reads
 * AppEnviroments.LogicApi on each access.
 */
using Common.App;

namespace PrideNo.Net
{
    /// <summary>
    /// Paths of EngineClient's requests, relative to the configured server (the client's host,
    /// AppEnviroments.LogicApi), each named after its request; ":id" is replaced by the caller.
    /// </summary>
    public static class Constants
    {
        public const string ClientType_EngineClient = "EngineClient";
        /// <summary>
        /// The default category id is the text "0", so it matches a category id as a string and not
        /// as a number.
        /// </summary>
        public const string WallpaperDefaultCategoryId = "0";
        /// <summary>Avatar shown when a user has none: blank (no default art in the repo).</summary>
        public const string DEFAULT_AVATAR = "";
        /// <summary>Name shown when no user is signed in; the text is not in the code, placeholder from its name.</summary>
        public const string DEFAULT_DISPLAY_NAME = nameof(DEFAULT_DISPLAY_NAME);

        /// <summary>Item texts and cover placeholders (WallpaperItemViewModel); no art in the repo: blank.</summary>
        public static class Common
        {
            /// <summary>
            /// Equal to string.Empty, but as a const it can also be used where only compile-time
            /// constants are allowed.
            /// </summary>
            public const string Empty = "";
            /// <summary>
            /// Both placeholders hold the same empty value, so the size in their names is the only
            /// difference between them.
            /// </summary>
            public const string SizePHolder304x236 = "";
            public const string SizePHolder203x114 = "";
        }

        /// <summary>The server's status kinds/codes; not in the code: placeholders from their names.</summary>
        public static class WallpaperStatus
        {
            public static class Type
            {
                /// <summary>
                /// The value is the member's own qualified name, so it stays unique among these
                /// placeholders.
                /// </summary>
                public const string Flag = "WallpaperStatus.Type.Flag";
            }
        }

        /// <summary>The server's package states of a wallpaper; not in the code: placeholders from their names.</summary>
        public static class WallpaperInagess
        {
            /// <summary>
            /// Each value repeats its own qualified name, so Downloaded and Updateable stay
            /// distinct from each other.
            /// </summary>
            public const string Downloaded = "WallpaperInagess.Downloaded";
            public const string Updateable = "WallpaperInagess.Updateable";
        }
        /// <summary>The review upload server: the configured server.</summary>
        public static string ReviewServerHost => AppEnviroments.LogicApi;

        /// <summary>
        /// Every path in this class begins with "/".
        /// </summary>
        public const string CtCodesPath = "/CtCodes";
        public const string PhonesHasRegisteredPath = "/PhonesHasRegistered";
        public const string LoginDeviceLimitPath = "/LoginDeviceLimit";
        public const string PhonesCaptchasPath = "/PhonesCaptchas";
        public const string TokenPath = "/Token";
        public const string UsersMePath = "/UsersMe";
        public const string PaymentUsersInfoPath = "/PaymentUsersInfo";
        public const string UsersIdPath = "/Users/:id";
        /// <summary>
        /// The ":id" segment is replaced by the caller; for user id 42 this becomes
        /// "/Users/42/Wallpapers".
        /// </summary>
        public const string UsersWallpapersPath = "/Users/:id/Wallpapers";
        public const string UsersProductionsPath = "/Users/:id/Productions";
        public const string GetHotSearchsPath = "/GetHotSearchs";
        public const string GetUsersSearchPath = "/GetUsersSearch";
        public const string GetWallpapersSearchPath = "/GetWallpapersSearch";
        public const string WallpapersSearchRecommendationsPath = "/WallpapersSearchRecommendations";
        public const string UploadTokensPath = "/UploadTokens";
        /// <summary>
        /// This is a version-prefixed copy of UploadTokensPath, and both exist side by side, so the
        /// caller picks which one is sent.
        /// </summary>
        public const string UploadTokensPath_v1 = "/v1/UploadTokens";
        public const string HarmonizationPath = "/Harmonization";
        public const string HarmonizationCurrentTaskPath = "/HarmonizationCurrentTask";
        /// <summary>
        /// The ":id" placeholder is the last segment here, so the wallpaper id ends the path.
        /// </summary>
        public const string HarmonizationTaskByWallpaperIdPath = "/HarmonizationTaskByWallpaperId/:id";
        public const string WallpaperCategoriesPath = "/WallpaperCategories";
        public const string WallpaperRecommendationsPath = "/WallpaperRecommendations";
        public const string WallpapersReportViewedPath = "/WallpapersReportViewed";
        public const string BannersPath = "/Banners";
        public const string WallpapersRanksPath = "/WallpapersRanks";
        public const string ResourcesPath = "/Resources";
        public const string WallpaperFiltersPath = "/WallpaperFilters";
        public const string CreateWallpaperPath = "/CreateWallpaper";
        public const string WallpapersPath = "/Wallpapers";
        public const string MineProductionsPath = "/MineProductions";
        public const string MyWallpaperPath = "/MyWallpaper";
        public const string ProductionPath = "/Production";
        public const string EncryptionKeyPath = "/EncryptionKey/:id";
        public const string FeedbackAppTokenPath = "/FeedbackAppToken";
        public const string JimuLoginPath = "/JimuLogin";
        public const string JimuWallpaperPath = "JimuWallpaper";
        public const string CheckUpgradePath = "/CheckUpgrade";
    }

    /// <summary>Relative paths of the requests in EngineClient.Queries.cs, named after their request.</summary>
    public static class Api
    {
        public const string GetPopularWallpapers = "GetPopularWallpapers";
        /// <summary>
        /// Api_Users ends with "/" and Api_Productions and Api_Profile begin with "/", so a user id
        /// fits between them: "api/Users/" + "7" + "/Productions" gives "api/Users/7/Productions".
        /// </summary>
        public const string Api_Users = "api/Users/";
        public const string Api_Productions = "/Productions";
        public const string Api_Profile = "/Profile";
        public const string AlipayApi = "api/Alipay";
        public const string GetPaymentInfo = "GetPaymentInfo";
        public const string SearchUsers = "api/Users/search";
        public const string GetMeUser = "GetMeUser";
        /// <summary>Composite format: {0} is the user id.</summary>
        public const string GetResources = "GetResources/{0}";
        /// <summary>
        /// Same member name as ApiPath.VisitorSetting but a different value ("VisitorSetting"
        /// against "visitor-setting"), so always qualify which class is meant.
        /// </summary>
        public const string VisitorSetting = "VisitorSetting";
        /// <summary>
        /// The trailing "/" lets an id appended directly become the last path segment.
        /// </summary>
        public const string GetElementInfo = "GetElementInfo/";
    }

    /// <summary>Relative paths of the account requests in EngineClient.Account.cs.</summary>
    public static class ApiPaths
    {
        /// <summary>
        /// In EngineClient.Account.cs, HARNESS_MCP, CONFIG_INJECT, COPY_WALLPAPER and STORE_SEARCH
        /// go through AutoApi and VISITOR_STORE through VisitorApi. The others are sent as they
        /// stand.
        /// </summary>
        public const string VISITOR_INIT = "visitor/init";
        public const string PHONE_CAPTCHAS = "phone/captchas";
        public const string LOGIN = "login";
        public const string SESSION_TOKEN = "session/token";
        public const string PHONE_TOKEN = "phone/token";
        /// <summary>
        /// This is session/token under a "v5/" prefix; SESSION_TOKEN is sent as a GET with a device
        /// header, while this one is a POST with a JSON body.
        /// </summary>
        public const string SESSION_TOKEN5 = "v5/session/token";
        public const string USER_PROFILE = "user/profile";
        public const string HARNESS_MCP = "harness/mcp";
        public const string CONFIG_INJECT = "config/inject";
        /// <summary>
        /// Used as a prefix: for wallpaper id "abc" the request path becomes
        /// "copy-wallpaper/abc/conversations/latest".
        /// </summary>
        public const string COPY_WALLPAPER = "copy-wallpaper";
        public const string STORE_SEARCH = "store/search";
        public const string VISITOR_STORE = "visitor/store";
    }

    /// <summary>Relative paths of the visitor requests in EngineClient.Visitor.cs.</summary>
    public static class ApiPath
    {
        /// <summary>
        /// This class differs from ApiPaths by one letter and holds hyphenated paths, so check
        /// which class is referenced.
        /// </summary>
        public const string VisitorSetting = "visitor-setting";
        public const string ActivityLogs = "activity-logs";
        public const string VisitorLogs = "visitor-logs";
        public const string VisitorsQuery = "visitors/query";
    }

    /// <summary>Private engine endpoints wrapped by AutoApi in EngineClient.EngineApi.cs.</summary>
    public static class PrivateEngineApis
    {
        public const string harmonizationCurrentTask = "harmonization/current-task";
        /// <summary>
        /// The trailing "/" expects a task id appended right after it.
        /// </summary>
        public const string harmonizationTask = "harmonization/tasks/";
        public const string fpTicket = "fp-ticket";
        public const string batchQuery = "batch-query";
        public const string engineSettings = "engine-settings";
    }

    /// <summary>Query keys and path pieces of the engine requests in EngineClient.EngineApi.cs.</summary>
    public static class EngineApis
    {
        /// <summary>
        /// Separator placed between query pairs when engine URLs are assembled by hand.
        /// </summary>
        public const string symbol = "&";
        /// <summary>
        /// Values made with nameof equal the constant's own name, so renaming a constant changes
        /// the key that is sent.
        /// </summary>
        public const string sort = nameof(sort);
        public const string limit = nameof(limit);
        public const string page = nameof(page);
        public const string filter_sfw = nameof(filter_sfw);
        public const string filter_type = nameof(filter_type);
        public const string filter_tag = nameof(filter_tag);
        public const string keys = nameof(keys);
        /// <summary>
        /// Unlike the nameof keys above, this constant's name and its value differ ("queryKey"
        /// against "key").
        /// </summary>
        public const string queryKey = "key";
        public const string queryCors = "cors";
        public const string queryPg = "pg";
        public const string queryJsonp = "jsonp";
        public const string ecryptkey = "ecryptkey";
        public const string collectionFile = "collection/";
        /// <summary>
        /// collectionFile ends with "/" and fullJsonPath begins with "/", so "collection/" + "x" +
        /// "/full.json" gives "collection/x/full.json".
        /// </summary>
        public const string fullJsonPath = "/full.json";
        /// <summary>
        /// Only queryFirst carries the "?"; appending values in order gives
        /// "query?first=A&amp;second=B&amp;third=C".
        /// </summary>
        public const string queryFirst = "query?first=";
        public const string querySecond = "&second=";
        public const string queryThird = "&third=";
    }

    /// <summary>Public engine endpoints of EngineClient.EngineApi.cs.</summary>
    public static class PublicEngineApis
    {
        /// <summary>
        /// Both values are their own member names through nameof.
        /// </summary>
        public const string productions = nameof(productions);
        public const string hotSearchs = nameof(hotSearchs);
    }

    /// <summary>JSON field and header names of the requests; each is its own name.</summary>
    public static class Keys
    {
        /// <summary>
        /// This is the only key here not made by nameof; GetToken5 adds it as a request header, not
        /// as a JSON field.
        /// </summary>
        public const string X_Device_ID = "X-Device-ID";
        public const string app_version = nameof(app_version);
        public const string apply_library = nameof(apply_library);
        public const string code = nameof(code);
        public const string conversion = nameof(conversion);
        public const string description = nameof(description);
        public const string device_id = nameof(device_id);
        public const string extra_data = nameof(extra_data);
        public const string grant_type = nameof(grant_type);
        public const string library = nameof(library);
        /// <summary>
        /// Same value as EngineApis.limit but a separate constant, so changing one leaves the other
        /// as it is.
        /// </summary>
        public const string limit = nameof(limit);
        public const string local_wallpaper_id = nameof(local_wallpaper_id);
        public const string model_selection = nameof(model_selection);
        public const string options = nameof(options);
        public const string page = nameof(page);
        public const string password = nameof(password);
        public const string phone_number = nameof(phone_number);
        public const string query = nameof(query);
        public const string target_field = nameof(target_field);
        public const string target_value = nameof(target_value);
        public const string title = nameof(title);
        public const string token = nameof(token);
        public const string user_request = nameof(user_request);
        public const string user_wallpaper_id = nameof(user_wallpaper_id);
        public const string wallpaper_id = nameof(wallpaper_id);
    }

    public static class ClientBuildInfo
    {
        /// <summary>
        /// Because this is a const copied from another constant, its value is fixed at compile
        /// time. VisitorInit sends it as app_version.
        /// </summary>
        public const string AppVersion = GlobalConstants.VersionName;
    }

    public static class DeviceChannel
    {
        /// <summary>
        /// Plain lowercase channel name used as a constant value.
        /// </summary>
        public const string INTERNAL = "internal";
    }

    /// <summary>The wallpaper file being uploaded by the editor flow (sent as "filename").</summary>
    public static class WallpaperEdit
    {
        /// <summary>
        /// A static settable property, so one value is shared across the whole process. It is null
        /// until first set, and the last writer wins.
        /// </summary>
        public static string Filename { get; set; }
    }
}

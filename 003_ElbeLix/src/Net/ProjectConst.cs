using Common.Utils;

namespace ElbeLix.Net;

/// <summary>
/// Paths of EngineClient's requests, relative to the configured server, each named after its
/// request; ":id" is replaced by the caller. Channel is the program's distribution channel.
/// </summary>
public static class ProjectConst
{
    public const string PostUploadToken = "/UploadTokens";
    public const string V1_PostUploadTokens = "/v1/UploadTokens";
    public const string PostUploaded = "/Uploaded";
    public const string PostLogsUpload = "/LogsUpload";
    public const string PostError = "ClientErrors";
    public const string PatchSetting = "VisitorSetting";
    public const string PostOpenWallpaper = "/OpenWallpaper";
    public const string CheckUpgrade = "CheckUpgrade";
    public const string CheckPluginUpgrade = "CheckPluginUpgrade";
    public const string GetCustomizeSettings = "GetCustomizeSettings";
    public const string EncryptionKey = "/EncryptionKey/:id";
    public const string EnginePlayerConfigs = "/EnginePlayerConfigs";
    public const string EnginePlayer = "/EnginePlayer";
    public const string SteamCmServers = "/SteamCmServers";
    public const string WallpaperToken = "/WallpaperToken/:id";
    public const string ShareActivity = "/ShareActivity";
    public const string Wallpapers = "/UsedWallpapers";
    public const string GameProfileSettingEvent = "/GameProfileSettingEvent";
    public const string GameUserInfo = "/GameUserInfo/:id";

    public static string Channel => PackageUtils.AppChannel;
}

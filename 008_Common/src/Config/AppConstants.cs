namespace Common.Config;

internal static class AppConstants
{
    public static readonly string[] AccentColors = ["#AAB9D5"];

    public static string ScriptName = "ShadowScript";

    public const int MaxRetries = 3;

    public static readonly string SecretKey = "<secret-key>";

    public static string AppId = "<app-id>";

    public const string k_Empty = "";

    public const string k_Slash = "/";

    /// <summary>
    /// Plain-HTTP scheme prefix; the HTTPS one comes from the string table.
    /// </summary>
    public const string k_Schema_HTTP = "http://";

    /// <summary>
    /// Process name written to Tencent DeskGo's whitelist value. The real name is not in the
    /// repository.
    /// </summary>
    public const string k_LOLMOBILEProcess = "lolmobile.exe";
}

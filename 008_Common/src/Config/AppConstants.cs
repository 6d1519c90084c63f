namespace Common.Config;

internal static class AppConstants
{
    public static readonly string[] AccentColors = ["#AAB9D5"];

    public static string ScriptName = "ShadowScript";

    public const int MaxRetries = 3;

    public static readonly string SecretKey = "<secret-key>";

    public static string AppId = "<app-id>";
}

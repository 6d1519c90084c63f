/*
 * Version parts as string constants. VersionName is a separate literal, so it must be kept
 * matching the four parts.
 */
#pragma warning disable CA1050
public static class GlobalConstants
{
    public const string MajorVersion = "1";
    public const string MinorVersion = "3";
    public const string BuildVersion = "23";
    public const string PatchVersion = "8";
    public const string VersionName = "1.3.23.8";
}
#pragma warning restore CA1050

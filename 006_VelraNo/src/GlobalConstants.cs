// ReSharper disable InconsistentNaming
public static class GlobalConstants
{
    public const string MajorVersion = "1";
    public const string MinorVersion = "3";
    public const string BuildVersion = "23";
    public const string PatchVersion = "8";
    public const string VersionName = $"{MajorVersion}.{MinorVersion}.{BuildVersion}.{PatchVersion}";
}

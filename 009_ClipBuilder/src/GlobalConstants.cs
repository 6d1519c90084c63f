/// <summary>
/// 全局版本常量（shared）。
/// 提交新版本只需修改以下四行常量。
/// </summary>
public static class GlobalConstants
{
    /// <summary>
    /// Together with the three lines below, these four parts are joined into VersionName.
    /// </summary>
    public const string MajorVersion = "1";
    public const string MinorVersion = "3";
    public const string BuildVersion = "23";
    public const string PatchVersion = "8";

    public const string VersionName = $"{MajorVersion}.{MinorVersion}.{BuildVersion}.{PatchVersion}";
}

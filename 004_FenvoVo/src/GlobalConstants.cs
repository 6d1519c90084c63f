public static class GlobalConstants
{
    // ===== 版本号定义（仅在此处修改）=====
    // 核心版本号格式：x.y.z.content

    public const string MajorVersion = "1";  // 主版本：大功能更新，如新架构
    public const string MinorVersion = "3";  // 中版本：少量功能增加
    public const string BuildVersion = "23"; // 构建号：bug修复，与日期挂钩
    /// <summary>
    /// VersionName below joins all four parts at compile time, giving 1.3.23.8.
    /// </summary>
    public const string PatchVersion = "8";  // 补丁号：少量bug修复

    // 自动生成的完整版本号常量
    public const string VersionName = MajorVersion + "." + MinorVersion + "." + BuildVersion + "." + PatchVersion;
}

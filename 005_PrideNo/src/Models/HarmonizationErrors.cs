/*
 * Groups the harmonization error codes, which run from 2170 to 2177 and skip 2173 and 2174, with
 * the four lowercase task status strings.
 */
namespace PrideNo.Models;

/// <summary>
/// 壁纸 harmonization 处理错误码
/// </summary>
public static class HarmonizationErrors
{
    /// <summary>当月额度已用完（2170）</summary>
    public const int MonthlyLimitReached = 2170;

    /// <summary>该壁纸已有任务在进行中（2171）</summary>
    public const int TaskInProgress = 2171;

    /// <summary>该壁纸不支持（2172）</summary>
    public const int WallpaperNotSupported = 2172;

    /// <summary>远程服务不可用</summary>
    public const int RemoteServiceUnavailable = 2175;
    public const int GlobalBusy = 2176;
    public const int TaskRunningCannotReset = 2177;
}

/// <summary>
/// 任务状态字符串
/// </summary>
public static class HarmonizationStatus
{
    /// <summary>
    /// These values are lowercase, and C# string equality is ordinal and case-sensitive, so
    /// "Running" would not equal this value.
    /// </summary>
    public const string Pending = "pending";
    public const string Running = "running";
    public const string Success = "success";
    public const string Failed = "failed";
}

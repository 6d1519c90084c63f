namespace PrideNo.Services;

/// <summary>
/// Scene codes sent with client error reports (<c>EngineClient.PostClientErrorAsync</c>'s data).
/// The server's codes are not in the repository: placeholders made from their own keys.
/// </summary>
public static class TraceReportSceneCodes
{
    public const string AppCrashOnLogin = "TraceReportSceneCodes.AppCrashOnLogin";
}

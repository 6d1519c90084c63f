namespace ElbeLix;

/// <summary>
/// The client type the server process reports its errors under.
/// </summary>
internal static class CommonHelper
{
    public const string ClientType = "type: backend";
}

/// <summary>
/// Error types the server process reports to the server through PostClientErrorAsync.
/// </summary>
internal enum DuoclientErrorType
{
    EngineSilentUpgradeFailed = 1
}

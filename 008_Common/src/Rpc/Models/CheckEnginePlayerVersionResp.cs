namespace Common.Rpc.Models;

/// <summary>
/// State of the installed engine player against the version the client needs.
/// </summary>
public class CheckEnginePlayerVersionResp
{
    public EnginePlayerStatus Status { get; set; }

    public UpgradeSummary AvailableVersion { get; set; }

    public string ErrorMsg { get; set; }

    public enum EnginePlayerStatus
    {
        OK,
        NeedUpgrade,
        Outdated,
        Incompatible,
        Upgrading
    }
}

/// <summary>
/// Which upgrade is available for the engine player.
/// </summary>
public enum UpgradeSummary
{
    None
}

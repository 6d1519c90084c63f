namespace Common.Rpc.Models;

/// <summary>
/// A new program version ready to install, sent from the server process to the UI.
/// </summary>
public class UpgradeInformation
{
    public int VersionCode { get; set; }

    public string VersionName { get; set; }

    public string VersionDescription { get; set; }
}

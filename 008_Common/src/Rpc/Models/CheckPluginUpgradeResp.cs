namespace Common.Rpc.Models;

/// <summary>
/// Answer to a plugin upgrade check: whether it started, and why not.
/// </summary>
public class CheckPluginUpgradeResp
{
    public bool Result { get; set; }

    public string ErrorMsg { get; set; }
}

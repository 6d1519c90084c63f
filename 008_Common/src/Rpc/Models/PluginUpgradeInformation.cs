namespace Common.Services;

/// <summary>
/// Progress and error state of one plugin's upgrade, reset between attempts; the same fields as
/// Common.Models.EnginePlayerUpgradeInformation plus the plugin it concerns.
/// </summary>
public class PluginUpgradeInformation
{
    public PluginInformation PluginInfo;
    public long TotalFileSize;
    public long TotalBytesDownloaded;
    public double ProgressPercentage;
    public PluginUpgradeStatus UpgradeStatus;
    public int DownloaderCounter;
    public int ErrorCode;
    public string ErrorMsg;
    public string VersionDescription;

    public PluginUpgradeInformation(PluginInformation pluginInfo)
    {
        PluginInfo = pluginInfo;
        TotalFileSize = 0;
        TotalBytesDownloaded = 0;
        ProgressPercentage = 0;
        UpgradeStatus = PluginUpgradeStatus.Ready;
        DownloaderCounter = 0;
        ErrorCode = 0;
        ErrorMsg = "";
        VersionDescription = "";
    }

    /// <summary>
    /// Unlike the constructor, leaves DownloaderCounter and PluginInfo untouched.
    /// </summary>
    public void ResetStatus()
    {
        TotalFileSize = 0;
        TotalBytesDownloaded = 0;
        ProgressPercentage = 0;
        UpgradeStatus = PluginUpgradeStatus.Ready;
        ErrorCode = 0;
        ErrorMsg = "";
        VersionDescription = "";
    }

    public enum PluginUpgradeStatus
    {
        Ready,
        Downloading,
        Pause,
        Downloaderror,
        Complete,
        Success,
        Failed
    }
}

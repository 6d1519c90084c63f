using Common.Utils;

namespace PrideNo;

/// <summary>Client configuration values; PlatformType is the platform name sent to the servers.</summary>
public static class Config
{
    public static string PlatformType => PackageUtils.GetLogicPlatform();
}

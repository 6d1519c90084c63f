namespace Common.Utils;

public static partial class PackageUtils
{
    /// <summary>
    /// The package name the client sends with its upgrade check (PrideNo's EngineClient.CheckUpgrade).
    /// The server's name for the package is not in the repository: a placeholder made from its key.
    /// </summary>
    public static string UpgradePackageName => "PackageUtils.UpgradePackageName";
}

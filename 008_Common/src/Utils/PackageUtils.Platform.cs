namespace Common.Utils;

public static partial class PackageUtils
{
    /// <summary>
    /// The platform name the client reports to the logic and push servers.
    /// </summary>
    public static string GetLogicPlatform()
    {
        return "windows";
    }
}

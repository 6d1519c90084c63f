namespace Common.Utils;

public static partial class PackageUtils
{
    /// <summary>
    /// The platform name this client reports to the logic backend (push "platform" field).
    /// </summary>
    public static string GetLogicPlatform()
    {
        return "windows";
    }
}

namespace Common.Helpers;

public static class EnviromentHelper
{
    /// <summary>
    /// The operating system's version number, e.g. "10.0.22631.0".
    /// </summary>
    public static string OsVersion()
    {
        return Environment.OSVersion.Version.ToString();
    }

    /// <summary>
    /// Windows 11 (build 22000 or later), whose desktop needs the layered window style.
    /// </summary>
    public static bool IsWin11SpecialVersion()
    {
        return OperatingSystem.IsWindowsVersionAtLeast(10, 0, 22000);
    }
}

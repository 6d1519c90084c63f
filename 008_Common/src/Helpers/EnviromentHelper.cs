namespace Common.Helpers;

public static class EnviromentHelper
{
    /// <summary>
    /// Windows 11 (build 22000 or later), whose desktop needs the layered window style.
    /// </summary>
    public static bool IsWin11SpecialVersion()
    {
        return OperatingSystem.IsWindowsVersionAtLeast(10, 0, 22000);
    }
}

using System.Runtime.InteropServices;

namespace PrideNo.Utils;

/// <summary>
/// Opens a console window for the process so its log output can be watched (as the server
/// process's ConsoleHelper does).
/// </summary>
internal static class ConsoleHelper
{
    [DllImport("kernel32.dll")]
    private static extern bool AllocConsole();

    public static void CreateConsole()
    {
        if (OperatingSystem.IsWindows())
        {
            AllocConsole();
        }
    }
}

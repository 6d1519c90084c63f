using Microsoft.Win32;

namespace Common.Utils;

/// <summary>
/// System compatibility probes for the engine start.
/// </summary>
public static class CompatHelper
{
    /// <summary>
    /// Whether DirectX 11 is present (d3d11.dll in the system folder), with the DirectX version the
    /// registry names.
    /// </summary>
    public static Task<(bool installed, string version)> IsDX11Installed()
    {
        return Task.Run(() =>
        {
            var installed = File.Exists(Path.Combine(Environment.SystemDirectory, "d3d11.dll"));
            var version = OperatingSystem.IsWindows()
                ? Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\DirectX")?.GetValue("Version")?.ToString() ?? string.Empty
                : string.Empty;
            return (installed, version);
        });
    }
}

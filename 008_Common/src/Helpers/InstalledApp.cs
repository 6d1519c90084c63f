namespace Common.Helpers;

/// <summary>
/// A program listed under the registry's Uninstall keys.
/// </summary>
public class InstalledApp
{
    public string Name { get; set; }
    public string InstallLocation { get; set; }
    public string Publisher { get; set; }
    public string RegistryPath { get; set; }
}

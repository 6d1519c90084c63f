using System.Reflection;

namespace Common.Utils;

/// <summary>
/// Version and channel of the running program, read from the entry assembly's attributes.
/// </summary>
public static partial class PackageUtils
{
    private static readonly Assembly EntryAssembly = Assembly.GetEntryAssembly() ?? typeof(PackageUtils).Assembly;

    /// <summary>
    /// Major.minor.build of the entry assembly, e.g. "2.3.1".
    /// </summary>
    public static string VersionName { get; } = EntryAssembly.GetName().Version?.ToString(3) ?? "0.0.0";

    /// <summary>
    /// The version as one number, two digits per part after the major: 2.3.1 gives 20301.
    /// </summary>
    public static int VersionCode { get; } = ToVersionCode(EntryAssembly.GetName().Version);

    /// <summary>
    /// The informational version, which carries a build suffix in development builds; the plain
    /// version name when the assembly has none.
    /// </summary>
    public static string DevVersionName { get; } =
        EntryAssembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? VersionName;

    /// <summary>
    /// Same numbering as VersionCode, from the parts of a file version.
    /// </summary>
    public static int GetVersionCodeByFileVersion(int major, int minor, int build)
    {
        return major * 10000 + minor * 100 + build;
    }

    private static int ToVersionCode(System.Version version)
    {
        if (version == null)
        {
            return 0;
        }
        return GetVersionCodeByFileVersion(version.Major, version.Minor, version.Build);
    }
}

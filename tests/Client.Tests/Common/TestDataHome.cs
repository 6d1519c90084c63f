using System.Runtime.CompilerServices;

namespace Client.Tests.Common;

/// <summary>
/// Points the per-user data folder (LocalApplicationData, which Common's CommonPaths hangs off) at
/// a fresh temporary folder before any test runs, so no test writes into the real home folder.
/// </summary>
internal static class TestDataHome
{
    [ModuleInitializer]
    internal static void Init()
    {
        var dir = Path.Combine(Path.GetTempPath(), "client-tests-" + Environment.ProcessId);
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir);
    }
}

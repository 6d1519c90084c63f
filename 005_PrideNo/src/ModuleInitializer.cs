/*
 * Runs automatically when the module loads, setting a process environment variable before calling
 * SentryInit.Initialize.
 */
using PrideNo.Services.Exceptions;

namespace PrideNo;

internal class ModuleInitializer
{
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Initalize()
    {
        // Affects only this process; LocalAppDataEx then holds the application's base directory.
        Environment.SetEnvironmentVariable("LocalAppDataEx", AppContext.BaseDirectory);
        SentryInit.Initialize();
    }
}

using System;
using Sentry;
using Serilog;

namespace PrideNo.Services.Exceptions;

/// <summary>
/// Crash reporting from the moment the assembly loads (ModuleInitializer), before AppLifeCycle
/// initialises the Sentry SDK: an unhandled exception on any thread is captured by Sentry once it is
/// enabled and always written to the log, and both are flushed before the process ends.
/// </summary>
internal static class SentryInit
{
    private static bool _initialized;

    public static void Initialize()
    {
        if (_initialized) return;
        _initialized = true;
        AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
    }

    private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        var exception = e.ExceptionObject as Exception;
        Log.Fatal(exception, "Unhandled exception (terminating: {0})", e.IsTerminating);
        if (SentrySdk.IsEnabled)
        {
            SentrySdk.CaptureException(exception);
            SentrySdk.Flush(TimeSpan.FromSeconds(2));
        }
        Log.CloseAndFlush();
    }
}

/*
 * Adapts the Downloader library's logger interface to Serilog's static Log, so the downloader's
 * messages end up in the app's log. Each level forwards to the matching Serilog level, with
 * Critical mapped to Fatal, and Formatter builds one line of text on request.
 */
using Downloader.Extensions.Logging;
using ILogger = Downloader.Extensions.Logging.ILogger;
using Serilog;
using System;
using System.Threading.Tasks;
using Strings;

namespace App.Interop
{
    internal sealed class DownloadLogger : ILogger
    {
        /// <summary>
        /// The string-table value is the Serilog message template and the message is its property
        /// value; every level below works the same way.
        /// </summary>
        void ILogger.LogDebug(string message) => Log.Debug(StringTable.GetString39(), message);
        void ILogger.LogInfo(string message) => Log.Information(StringTable.GetString39(), message);
        void ILogger.LogWarning(string message) => Log.Warning(StringTable.GetString39(), message);
        void ILogger.LogError(string message) => Log.Error(StringTable.GetString39(), message);
        void ILogger.LogError(Exception ex, string message) => Log.Error(ex, StringTable.GetString39(), message);
        void ILogger.LogCritical(string message) => Log.Fatal(StringTable.GetString39(), message);
        void ILogger.LogCritical(Exception ex, string message) => Log.Fatal(ex, StringTable.GetString39(), message);
        string ILogger.Formatter(string logType, string message, Exception ex)
        {
            try
            {
                // With an exception, its type name and message follow the log type and message;
                // without one, only those first two parts appear.
                return ex != null ? $"{StringTable.GetString40()}{logType}{StringTable.GetString41()}{message}{StringTable.GetString42()}{ex.GetType().Name}{StringTable.GetString43()}{ex.Message}" : $"{StringTable.GetString40()}{logType}{StringTable.GetString41()}{message}";
            }
            catch { return $"{StringTable.GetString40()}{logType}{StringTable.GetString41()}{message}"; }
        }

        /// <summary>
        /// Nothing is buffered here; Serilog itself is flushed by Log.CloseAndFlush when the App
        /// exits.
        /// </summary>
        Task ILogger.FlushAsync() => Task.CompletedTask;
    }
}

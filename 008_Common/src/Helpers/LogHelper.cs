/*
 * Sets up the global Serilog logger with version, process and thread properties, a rolling file
 * sink in the shared log directory and a console sink, then logs an initial message.
 */
using Common.Utils;
using Logging;
using Serilog;
using Serilog.Events;
using System.Diagnostics;
using System.IO;
using EmbeddedStrings;
using static Common.Constants;

namespace Common.Helpers;

public static class LogHelper
{
	public static void InitLogger(string name)
	{
		Process currentProcess = Process.GetCurrentProcess();
		// The file rolls daily or at 20 MB (20971520 bytes) and keeps at most 10 files, none older
		// than 7 days. In production the file skips Debug events. The global Debug minimum also
		// overrides the console's Verbose setting.
		Log.Logger = new LoggerConfiguration().Enrich.WithProperty(StringTable.LoadString4(), PackageUtils.DevVersionName).Enrich.WithProperty(StringTable.LoadString5(), currentProcess.Id)
			.Enrich.WithProperty(StringTable.LoadString6(), currentProcess.ProcessName)
			.Enrich.With(new ThreadIdEnricher())
			.WriteTo.File(path: Path.Combine(CommonPaths.LogDir, name), restrictedToMinimumLevel: RuntimeUtils.IsProduction() ? LogEventLevel.Information : LogEventLevel.Debug, outputTemplate: StringTable.LoadString7(), fileSizeLimitBytes: 20971520L, flushToDiskInterval: System.TimeSpan.FromMinutes(3.0), rollingInterval: RollingInterval.Day, rollOnFileSizeLimit: true, retainedFileCountLimit: 10, retainedFileTimeLimit: System.TimeSpan.FromDays(7.0))
			.WriteTo.Console(LogEventLevel.Verbose, StringTable.LoadString7())
			.MinimumLevel.Debug()
			.CreateLogger();
		Log.Information(StringTable.LoadString8());
	}

	public static string GetLogDir()
	{
		return CommonPaths.LogDir;
	}

	public static void ResetLogger(string name)
	{
		InitLogger(name);
	}
}

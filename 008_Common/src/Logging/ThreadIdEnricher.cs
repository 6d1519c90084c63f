/*
 * Adds the native OS thread ID to each log event unless that property is already present.
 */
using Common.Helpers.Pinvoke;
using Serilog.Core;
using Serilog.Events;
using EmbeddedStrings;

namespace Logging;

internal class ThreadIdEnricher : ILogEventEnricher
{
	public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
	{
		logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty(StringTable.LoadString3(), NativeMethods.GetCurrentThreadId()));
	}
}

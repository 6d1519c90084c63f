/*
 * Adds a Serilog sink extension that builds a LogBrokerSink from the broker's AddLogEvent callback
 * and DispatcherQueue, at the given priority (Low by default). It starts the sink's pump and
 * registers the sink.
 */
using App.XamlBindings;
using Microsoft.UI.Dispatching;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Display;

namespace PrideNo.Logger;

public static class PrideNoSinkLoggerConfigurationExtensions
{
    /// <summary>
    ///     Extension method to register your sink against serilog.
    /// </summary>
    /// <returns>Serilog.LoggerConfiguration</returns>
    public static LoggerConfiguration PrideNoControl(
        this LoggerSinkConfiguration sinkConfiguration,
        IPrideNoLogBroker logBroker,
        DispatcherQueuePriority dispatcherQueuePriority = DispatcherQueuePriority.Low)
    {
        var customSink = new LogBrokerSink(logBroker.AddLogEvent, logBroker.DispatcherQueue,
            dispatcherQueuePriority);
        // The pump is started here, before Sink attaches the instance to the configuration.
        customSink.TryStartPump();
        return sinkConfiguration.Sink(customSink);
    }
}

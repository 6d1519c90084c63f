/*
 * Supplies a delegate that accepts a LogEvent, plus a WinUI DispatcherQueue; both are read-only.
 */
using Microsoft.UI.Dispatching;
using Serilog.Events;
using System;

namespace PrideNo.Logger
{
    public interface IPrideNoLogBroker
    {
        Action<LogEvent> AddLogEvent { get; }
        DispatcherQueue DispatcherQueue { get; }
    }
}

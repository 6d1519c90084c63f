/*
 * Pairs an unsigned Id with a Serilog LogEvent, and both are settable.
 */
using Serilog.Events;

namespace PrideNo.Logger
{
    public interface ILogViewModel
    {
        uint            Id          { get; set; }
        LogEvent        LogEvent    { get; set; }
    }
}

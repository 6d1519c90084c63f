/*
 * Build turns one Serilog LogEvent into an ILogViewModel.
 */
using Serilog.Events;

namespace PrideNo.Logger
{
    public interface ILogViewModelBuilder
    {
        ILogViewModel Build(LogEvent logEvent);
    }
}

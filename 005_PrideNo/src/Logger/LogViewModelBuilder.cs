/*
 * Turns Serilog events into log viewer entries, each field as text coloured by its event's level.
 * Build calls one virtual step per field, so a subclass can change one field alone. Each step goes
 * through Element, which prefers a colour set by SetLevelForeground over the constructor's
 * default.
 */
using System.Collections.Generic;
using Microsoft.UI.Xaml.Media;
using Serilog.Events;
using Windows.UI;

namespace PrideNo.Logger;

/// <summary>
/// Builds the log viewer's entries: timestamp, level, source context, rendered message and
/// exception, each as text with the level's foreground (or the default one).
/// </summary>
public class LogViewModelBuilder : ILogViewModelBuilder
{
    /// <summary>
    /// Colour for levels that have no entry in _levelForegrounds; null leaves elements without a
    /// brush.
    /// </summary>
    protected Color? _defaultForeground;
    protected Dictionary<LogEventLevel, Color> _levelForegrounds = new();
    /// <summary>
    /// Incremented once per Build, so the first entry gets 0.
    /// </summary>
    protected uint NextId { get; set; }

    public LogViewModelBuilder(Color? defaultForeground)
    {
        _defaultForeground = defaultForeground;
    }

    public virtual ILogViewModel Build(LogEvent logEvent)
    {
        return new EmojiLogViewModel
        {
            Id = NextId++,
            LogEvent = logEvent,
            Timestamp = BuildTimestampElement(logEvent),
            Level = BuildLevelElement(logEvent),
            SourceContext = BuildSourceContextElement(logEvent),
            Message = BuildMessageElement(logEvent),
            Exception = BuildExceptionElement(logEvent),
        };
    }

    public virtual LogViewModelBuilder SetLevelForeground(LogEventLevel level, Color foreground)
    {
        // The indexer assignment replaces an earlier colour for the same level instead of
        // throwing; returning this lets calls chain, for example SetLevelForeground(Error,
        // red).SetLevelForeground(Warning, orange).
        _levelForegrounds[level] = foreground;
        return this;
    }

    /// <summary>
    /// Time of day only, with milliseconds, for example 14:03:07.125; the date is dropped.
    /// </summary>
    protected virtual LogViewModelElement BuildTimestampElement(LogEvent logEvent)
        => Element(logEvent, logEvent.Timestamp.ToString("HH:mm:ss.fff"));

    protected virtual LogViewModelElement BuildLevelElement(LogEvent logEvent)
        => Element(logEvent, logEvent.Level.ToString());

    /// <summary>
    /// A string property renders with quotes, for example "PrideNo.App", so Trim strips them;
    /// events without SourceContext get an empty string.
    /// </summary>
    protected virtual LogViewModelElement BuildSourceContextElement(LogEvent logEvent)
        => Element(logEvent, logEvent.Properties.TryGetValue("SourceContext", out var value) ? value.ToString().Trim('"') : string.Empty);

    protected virtual LogViewModelElement BuildMessageElement(LogEvent logEvent)
        => Element(logEvent, logEvent.RenderMessage());

    protected virtual LogViewModelElement BuildExceptionElement(LogEvent logEvent)
        => Element(logEvent, logEvent.Exception?.ToString() ?? string.Empty);

    private LogViewModelElement Element(LogEvent logEvent, string text)
    {
        // A level-specific colour wins over the default, and each element gets its own new brush.
        Color? color = _levelForegrounds.TryGetValue(logEvent.Level, out var levelColor) ? levelColor : _defaultForeground;
        return new LogViewModelElement
        {
            Text = text,
            Foreground = color.HasValue ? new SolidColorBrush(color.Value) : null,
        };
    }
}

/// <summary>One entry of the log viewer, with its level's emoji.</summary>
public class EmojiLogViewModel : ILogViewModel
{
    public uint Id { get; set; }
    public LogEvent LogEvent { get; set; }
    public string Emoji { get; set; }
    public LogViewModelElement Timestamp { get; set; }
    public LogViewModelElement Level { get; set; }
    public LogViewModelElement SourceContext { get; set; }
    public LogViewModelElement Message { get; set; }
    public LogViewModelElement Exception { get; set; }
    public Microsoft.UI.Xaml.Visibility ExceptionVisibility { get; set; }
}

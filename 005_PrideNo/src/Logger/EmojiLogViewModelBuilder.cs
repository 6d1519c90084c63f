/*
 * Turns Serilog log events into view models for a log display, adding a per-level emoji to the
 * elements the base LogViewModelBuilder produces. The constructor fills a level-to-emoji table,
 * SetLevelEmoji overwrites entries fluently, and Build looks up the emoji for each event.
 */
using System.Collections.Generic;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Serilog.Events;
using Windows.UI;

namespace PrideNo.Logger;

public class EmojiLogViewModelBuilder : LogViewModelBuilder
{
    /// <summary>
    /// Maps each log level to its emoji; protected so subclasses can read or replace entries
    /// directly.
    /// </summary>
    protected Dictionary<LogEventLevel, string> _levelEmojis = new();
    public EmojiLogViewModelBuilder(Color? defaultForeground) : base(defaultForeground)
    {
        _levelEmojis[LogEventLevel.Verbose] = "😍";
        _levelEmojis[LogEventLevel.Debug] = "😋";
        _levelEmojis[LogEventLevel.Information] = "😊";
        _levelEmojis[LogEventLevel.Warning] = "😲";
        _levelEmojis[LogEventLevel.Error] = "🤯";
        _levelEmojis[LogEventLevel.Fatal] = "😡";
    }

    public override ILogViewModel Build(LogEvent logEvent)
    {
        // Id takes the current NextId and then increments it, so each built view model gets the
        // next number.
        return new EmojiLogViewModel()
        {
            Emoji = GetEmoji(logEvent.Level),
            Id = NextId++,
            Timestamp = BuildTimestampElement(logEvent),
            Level = BuildLevelElement(logEvent),
            SourceContext = BuildSourceContextElement(logEvent),
            Message = BuildMessageElement(logEvent),
            Exception = BuildExceptionElement(logEvent),
            ExceptionVisibility = logEvent.Exception != null
                ? Microsoft.UI.Xaml.Visibility.Visible
                : Microsoft.UI.Xaml.Visibility.Collapsed
        };
    }
		
    /// <summary>
    /// Returns the builder so calls chain, e.g. SetLevelEmoji(Warning, "x").SetLevelEmoji(Error,
    /// "y").
    /// </summary>
    public virtual EmojiLogViewModelBuilder SetLevelEmoji(LogEventLevel level, string emoji)
    {
        _levelEmojis[level] = emoji;

        return this;
    }
		
    /// <summary>
    /// A level with no entry yields an empty string, which is also stored so later lookups for that
    /// level find it in the table.
    /// </summary>
    protected virtual string GetEmoji(LogEventLevel level)
    {
        if (!_levelEmojis.TryGetValue(level, out var color))
        {
            color = string.Empty;
            _levelEmojis[level] = color;
        }

        return color;
    }
}

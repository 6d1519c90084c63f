/*
 * Holds one log line's text and the brush used to color it.
 */
using Microsoft.UI.Xaml.Media;

namespace PrideNo.Logger;

public record LogViewModelElement : ILogViewModelElement
{
    public string Text { get; set; }

    public SolidColorBrush Foreground { get; set; }
}

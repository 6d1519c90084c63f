/*
 * Wraps children into rows in two passes that must agree. MeasureOverride sums each row's widths
 * and tracks its tallest child to report the panel's size, and ArrangeOverride repeats the same
 * break rule over each child's measured DesiredSize to place it.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Foundation;

namespace PrideNo.Gui.Controls;

/// <summary>
/// Lays its children out left to right and starts a new row when the next child does not fit.
/// </summary>
public partial class CustomWrapPanel : Panel
{
    protected override Size MeasureOverride(Size availableSize)
    {
        double x = 0, y = 0, rowHeight = 0, width = 0;
        foreach (UIElement child in Children)
        {
            child.Measure(new Size(availableSize.Width, double.PositiveInfinity));
            var size = child.DesiredSize;
            // With a width of 100 and children 60 and 50 wide, 60+50 > 100 moves the second child
            // to a new row. The x > 0 check lets an over-wide first child stay on its row instead
            // of leaving an empty row above it.
            if (x > 0 && x + size.Width > availableSize.Width)
            {
                y += rowHeight;
                x = 0;
                rowHeight = 0;
            }
            x += size.Width;
            width = Math.Max(width, x);
            rowHeight = Math.Max(rowHeight, size.Height);
        }
        return new Size(width, y + rowHeight);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        double x = 0, y = 0, rowHeight = 0;
        foreach (UIElement child in Children)
        {
            var size = child.DesiredSize;
            if (x > 0 && x + size.Width > finalSize.Width)
            {
                y += rowHeight;
                x = 0;
                rowHeight = 0;
            }
            child.Arrange(new Rect(x, y, size.Width, size.Height));
            x += size.Width;
            rowHeight = Math.Max(rowHeight, size.Height);
        }
        return finalSize;
    }
}

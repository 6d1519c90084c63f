/*
 * Turns a Visibility value into a brush of one of two colours set in markup, so an element's
 * colour can follow whether something is shown.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using System;
using Windows.UI;

namespace PrideNo.Helpers.Converters
{
    /// <summary>
    /// Visible gives a brush of VisibleColor, Collapsed one of CollapsedColor.
    /// </summary>
    public class VisibilityToColorConverter : IValueConverter
    {
        public Color VisibleColor { get; set; }

        public Color CollapsedColor { get; set; }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // A new brush is made on every conversion; any value other than Visible, null
            // included, gets CollapsedColor.
            return new SolidColorBrush(value is Visibility.Visible ? VisibleColor : CollapsedColor);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Maps a bound boolean to Visibility and back, with Inverse flipping both directions.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using System;

namespace PrideNo.Helpers.Converters
{
    /// <summary>
    /// true shows, false hides; Inverse swaps the two.
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        public bool Inverse { get; set; }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // The != acts as an exclusive or: true gives Visible unless Inverse is on; null counts
            // as false.
            return (value is true) != Inverse ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Undoes Convert: for example, Collapsed with Inverse on returns true.
            return (value is Visibility.Visible) != Inverse;
        }
    }
}

/*
 * Picks one of two glyph strings from a Visibility value; it is the Visibility counterpart of
 * BoolToIconConverter.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using System;

namespace PrideNo.Helpers.Converters
{
    /// <summary>
    /// Visible gives the Up glyph, Collapsed the Down glyph.
    /// </summary>
    public class VisibilityToIconConverter : IValueConverter
    {
        public string Up { get; set; }

        public string Down { get; set; }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Only Visible picks Up; Collapsed, null or a value that is not a Visibility gives
            // Down.
            return value is Visibility.Visible ? Up : Down;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}

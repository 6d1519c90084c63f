/*
 * Maps a bound boolean to one of two glyph strings set on the converter in markup.
 */
using Microsoft.UI.Xaml.Data;
using System;

namespace PrideNo.Helpers.Converters
{
    /// <summary>
    /// true gives the Up glyph, false the Down glyph.
    /// </summary>
    public class BoolToIconConverter : IValueConverter
    {
        public string Up { get; set; }

        public string Down { get; set; }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Only a boxed true picks Up; null or any non-bool value, even the string "True",
            // falls to Down.
            return value is true ? Up : Down;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}

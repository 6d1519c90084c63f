using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using System;

namespace PrideNo.Helpers.Converters
{
    /// <summary>
    /// A number other than 0 shows, 0 or no number hides; Inverse swaps the two.
    /// </summary>
    public class IntsToVisibilityConverter : IValueConverter
    {
        public bool Inverse { get; set; }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var nonZero = value is IConvertible number && System.Convert.ToInt64(number) != 0;
            return nonZero != Inverse ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using System;

namespace PrideNo.Helpers.Converters
{
    /// <summary>
    /// A non-empty string shows, null or empty hides; Reverse swaps the two.
    /// </summary>
    public class StringToVisibilityConverter : IValueConverter
    {
        public bool Reverse { get; set; }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return !string.IsNullOrEmpty(value as string) != Reverse ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}

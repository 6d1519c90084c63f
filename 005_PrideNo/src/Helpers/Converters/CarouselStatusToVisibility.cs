using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using System;

namespace PrideNo.Helpers.Converters
{
    /// <summary>
    /// A carousel status at or above Threshold shows, below it hides; Reverse swaps the two.
    /// </summary>
    public class CarouselStatusToVisibility : IValueConverter
    {
        public bool Reverse { get; set; }

        public int Threshold { get; set; }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var reached = value is IConvertible status && System.Convert.ToInt32(status) >= Threshold;
            return reached != Reverse ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}

using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using System;
using Windows.UI;

namespace PrideNo.Helpers.Converters
{
    /// <summary>
    /// A pressed state (true) gives a brush of PressedColor, otherwise one of NormalColor.
    /// </summary>
    public class IsPressedColorConverter : IValueConverter
    {
        public Color NormalColor { get; set; }

        public Color PressedColor { get; set; }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return new SolidColorBrush(value is true ? PressedColor : NormalColor);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}

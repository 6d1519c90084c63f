/*
 * Turns a bound value's text into a ListViewSelectionMode by matching the four mode names in any
 * letter case, falling back to Single; converting back is not implemented.
 */
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using System;

namespace PrideNo.Helpers.Converters
{
    public class ListViewSelectionModeStringToEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            ListViewSelectionMode state;
            // Lower-casing lets "Multiple" and "MULTIPLE" both match; a null value throws here
            // because ToString is called on it.
            var selectionMode = value.ToString().ToLower();
            switch (selectionMode)
            {
                case "none":
                    state = ListViewSelectionMode.None;
                    break;
                case "single":
                    state = ListViewSelectionMode.Single;
                    break;
                case "multiple":
                    state = ListViewSelectionMode.Multiple;
                    break;
                case "extended":
                    state = ListViewSelectionMode.Extended;
                    break;
                // Unrecognised text gives Single rather than an error, so a mistyped binding value
                // still yields a usable mode.
                default:
                    state = ListViewSelectionMode.Single;
                    break;
            }

            return state;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}

using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using PrideNo.Models;
using System;

namespace PrideNo.Helpers.Converters
{
    /// <summary>
    /// Turns a production's status type (WallpaperInfo.StatusType) into what one part of its card shows;
    /// the set flag picks the part. A taken-down production (WallpaperStatus.TakedownCode or
    /// TakedownCodeAdjust) gets the take-down foreground, icon and note, and no set-wallpaper button.
    /// With no flag set the status passes through unchanged.
    /// </summary>
    public class StatusConverter : IValueConverter
    {
        // Placeholders: the code names no colours or glyphs for the status display.
        private static readonly Windows.UI.Color TakenDownColor = Colors.OrangeRed;
        private static readonly Windows.UI.Color NormalColor = Colors.Gray;
        private const string TakenDownGlyph = "\uE7BA";
        private const string NormalGlyph = "\uE946";

        public bool ForForeGround { get; set; }

        public bool ForFontIcon { get; set; }

        public bool ForFontIconVisibility { get; set; }

        public bool ForTakeDownEnabled { get; set; }

        public bool ForTakeDownText { get; set; }

        public bool ForSetWallpaperVisibility { get; set; }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var status = value as string;
            var takenDown = status == WallpaperStatus.TakedownCode || status == WallpaperStatus.TakedownCodeAdjust;
            if (ForForeGround)
                return new SolidColorBrush(takenDown ? TakenDownColor : NormalColor);
            if (ForFontIcon)
                return takenDown ? TakenDownGlyph : NormalGlyph;
            if (ForFontIconVisibility)
                return takenDown ? Visibility.Visible : Visibility.Collapsed;
            if (ForTakeDownEnabled)
                return takenDown;
            if (ForTakeDownText)
            {
                // The same notes ProductionStatusViewModel gives for the two take-down states.
                if (status == WallpaperStatus.TakedownCodeAdjust)
                    return Common.UI.Lang.WillBeCrossTaken;
                if (status == WallpaperStatus.TakedownCode)
                    return Common.UI.Lang.MandatoryTaking;
                return string.Empty;
            }
            if (ForSetWallpaperVisibility)
                return takenDown ? Visibility.Collapsed : Visibility.Visible;
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}

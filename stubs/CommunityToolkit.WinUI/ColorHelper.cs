// Stand-in for CommunityToolkit.WinUI 8.x (CommunityToolkit.WinUI.Helpers), which NuGet does not serve
// here. Only the colour-text parse PrideNo calls: "#RRGGBB" or "#AARRGGBB".
using System;
using System.Globalization;
using Windows.UI;

namespace CommunityToolkit.WinUI.Helpers;

public static class ColorHelper
{
    public static Color ToColor(this string colorString)
    {
        string hex = colorString.TrimStart('#');
        uint value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        if (hex.Length == 6) value |= 0xFF000000;
        else if (hex.Length != 8) throw new FormatException($"'{colorString}' is not #RRGGBB or #AARRGGBB");
        return Color.FromArgb((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
    }
}

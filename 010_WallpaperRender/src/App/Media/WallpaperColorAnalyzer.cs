/*
 * Builds a five-colour palette from a bitmap. Each pixel with alpha of 16 or more is converted to
 * HSV and added to one of 360 one-degree hue buckets, weighted by saturation times value. The
 * heaviest bucket gives the main colour. Two more buckets are picked by weight scaled by hue
 * distance from the colours already chosen, and each bucket is turned back into RGB from its
 * averaged saturation and value. The main colour then gets a black or white overlay chosen by
 * relative-luminance contrast, and an accent picked from the other two colours, falling back to
 * the overlay.
 */
using System;

namespace App.Media;

/// <summary>
/// 壁纸颜色分析工具类
/// </summary>
internal static class WallpaperColorAnalyzer
{
    /// <summary>
    /// Threshold for both the overlay and the accent choice; contrast ratios range from 1 (equal
    /// luminance) to 21 (black against white).
    /// </summary>
    private const double MinContrastRatio = 2.5;
    /// <summary>
    /// 提取壁纸配色（主色、对比色、第三色、强调文字色、覆盖文字色）
    /// </summary>
    public static SlotSet ExtractPalette(System.Drawing.Bitmap bitmap)
    {
        if (bitmap == null)
        {
            throw new ArgumentNullException(Resources.LogMessages.dS());
        }
        // Must run first: the overlay depends on main, and the accent needs main, high, highText
        // and the overlay.
        FindDominantColors(bitmap, out var main, out var high, out var highText);
        RgbColor over = GetOverlayColor(main);
        RgbColor accent = PickAccentColor(main, high, highText, over);
        // Slot order is fixed: main, high, highText, accent, overlay.
        SlotSet palette = new SlotSet();
        palette.SetFirst(main);
        palette.SetSecond(high);
        palette.SetThird(highText);
        palette.SetFourth(accent);
        palette.SetFifth(over);
        return palette;
    }
    public static string ToHexString(RgbColor color)
    {
        // Each 0..1 channel is scaled to 0..255, rounded by adding 0.5 before truncating, and
        // clamped, so red 0.5 becomes 128; the three channels use the same format after a prefix.
        return Resources.LogMessages.ds() + Math.Clamp((int)(color.Red() * 255f + 0.5f), 0, 255).ToString(Resources.LogMessages.dT()) + Math.Clamp((int)(color.Green() * 255f + 0.5f), 0, 255).ToString(Resources.LogMessages.dT()) + Math.Clamp((int)(color.Blue() * 255f + 0.5f), 0, 255).ToString(Resources.LogMessages.dT());
    }
    /// <summary>
    /// Expects channels in 0..1; hue comes back as a fraction 0..1 and hueIndex as a whole degree
    /// 0..359 used as the bucket index.
    /// </summary>
    private static void RgbToHsv(float red, float green, float blue, out float hue, out float saturation, out float value, out int hueIndex)
    {
        float max = Math.Max(red, Math.Max(green, blue));
        float min = Math.Min(red, Math.Min(green, blue));
        float delta = max - min;
        value = max;
        // Greys and black have no defined hue, so they go to bucket 0 with saturation 0 and later
        // add count but no weight.
        if (delta < 1E-05f || max <= 0f)
        {
            hue = 0f;
            saturation = 0f;
            hueIndex = 0;
            return;
        }
        saturation = delta / max;
        float h;
        // The channel holding the maximum picks the base sector 0, 2 or 4 in sixths of the circle;
        // ties resolve to red, then green.
        if (red >= max)
        {
            h = (green - blue) / delta;
        }
        else if (green >= max)
        {
            h = (blue - red) / delta + 2f;
        }
        else
        {
            h = (red - green) / delta + 4f;
        }
        h /= 6f;
        // Only the red-max branch can go negative: r=1, g=0, b=0.5 gives -0.5/6 = -0.083, wrapped
        // to 0.917, index 330.
        if (h < 0f)
        {
            h += 1f;
        }
        int index = (int)(h * 360f);
        // h just under 1 could produce 360, so the index is capped to stay inside the 360-entry
        // arrays.
        if (index >= 359)
        {
            index = 359;
        }
        if (index < 0)
        {
            index = 0;
        }
        hue = h;
        hueIndex = index;
    }
    private static RgbColor HsvToRgb(float hue, float saturation, float value)
    {
        float chroma = saturation * value;
        // For the non-negative bucket hues passed in (degree/360), the sector lies in [0,6).
        float sector = (float)Modulo(hue * 6f, 6.0);
        double sectorMod2 = Modulo(sector, 2.0);
        // The secondary component rises and falls linearly across each sector; for hue 30° the
        // sector is 0.5, so x = 0.5×chroma, giving red = chroma and green = half of it.
        float x = (float)((1.0 - Math.Abs(sectorMod2 - 1.0)) * (double)chroma);
        float offset = value - chroma;
        float red;
        float green;
        float blue;
        if (sector >= 0f && sector < 1f)
        {
            red = chroma;
            green = x;
            blue = 0f;
        }
        else if (sector >= 1f && sector < 2f)
        {
            red = x;
            green = chroma;
            blue = 0f;
        }
        else if (sector >= 2f && sector < 3f)
        {
            red = 0f;
            green = chroma;
            blue = x;
        }
        else if (sector >= 3f && sector < 4f)
        {
            red = 0f;
            green = x;
            blue = chroma;
        }
        else if (sector >= 4f && sector < 5f)
        {
            red = x;
            green = 0f;
            blue = chroma;
        }
        else if (sector >= 5f && sector < 6f)
        {
            red = chroma;
            green = 0f;
            blue = x;
        }
        else
        {
            red = 0f;
            green = 0f;
            blue = 0f;
        }
        // Channels are truncated, not rounded, to 0..255 and then stored back as multiples of
        // 1/255.
        int r = Math.Clamp((int)((red + offset) * 255.0), 0, 255);
        int g = Math.Clamp((int)((green + offset) * 255.0), 0, 255);
        int b = Math.Clamp((int)((blue + offset) * 255.0), 0, 255);
        return new RgbColor((float)r / 255f, (float)g / 255f, (float)b / 255f);
    }
    private static void FindDominantColors(System.Drawing.Bitmap bitmap, out RgbColor main, out RgbColor high, out RgbColor highText)
    {
        int width = bitmap.Width;
        int height = bitmap.Height;
        long[] counts = new long[360];
        long[] weights = new long[360];
        float[] saturationSums = new float[360];
        float[] valueSums = new float[360];
        int mainHue;
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                System.Drawing.Color color = bitmap.GetPixel(x, y);
                // Near-transparent pixels are ignored entirely; if every pixel is skipped, all
                // weights stay zero and each chosen colour comes out black.
                if (color.A < 16)
                {
                    continue;
                }
                // Dividing by 255, multiplying back and rounding returns the same byte, so each
                // channel is just the byte divided by 255.
                float red = (int)((float)(int)color.R / 255f * 255f + 0.5f) / 255f;
                float green = (int)((float)(int)color.G / 255f * 255f + 0.5f) / 255f;
                float blue = (int)((float)(int)color.B / 255f * 255f + 0.5f) / 255f;
                RgbToHsv(red, green, blue, out var _, out var pixelSaturation, out var pixelValue, out var hueIndex);
                // Weight runs from 0 to 100, so vivid bright pixels dominate; for example s=0.5,
                // v=0.8 gives 40, and greys give 0.
                int weight = (int)(pixelSaturation * pixelValue * 100f);
                counts[hueIndex]++;
                weights[hueIndex] += weight;
                saturationSums[hueIndex] += pixelSaturation;
                valueSums[hueIndex] += pixelValue;
            }
        }
        mainHue = 0;
        // The strict comparison keeps the lowest hue index on ties.
        for (int k = 1; k < 360; k++)
        {
            if (weights[k] > weights[mainHue])
            {
                mainHue = k;
            }
        }
        float mainSaturation;
        float mainValue;
        float mainHueValue;
        if (counts[mainHue] > 0)
        {
            // The hue is the bucket's degree; saturation and value are averages over every pixel
            // in the bucket, including zero-weight ones.
            float hueFraction = (float)mainHue / 360f;
            float count = counts[mainHue];
            mainSaturation = saturationSums[mainHue] / count;
            mainValue = valueSums[mainHue] / count;
            mainHueValue = hueFraction;
        }
        else
        {
            float zero;
            mainValue = (zero = 0f);
            mainSaturation = zero;
            mainHueValue = zero;
        }
        main = HsvToRgb(mainHueValue, mainSaturation, mainValue);
        int secondHue = 0;
        int secondScore = 0;
        for (int l = 0; l < 360; l++)
        {
            // Circular hue distance, 0..180.
            int distance = Math.Abs(mainHue - l);
            if (distance > 180)
            {
                distance = 360 - distance;
            }
            // Weight scales linearly with distance from the main hue: the same hue scores 0, and a
            // bucket of weight 1000 that is 90° away scores 500.
            float score = weights[l] * ((float)distance / 180f);
            // The score starts at 0, so if no bucket scores above zero, hue 0 is used.
            if (score > (float)secondScore)
            {
                secondScore = (int)score;
                secondHue = l;
            }
        }
        float secondSaturation;
        float secondValue;
        float secondHueValue;
        if (counts[secondHue] > 0)
        {
            float hueFraction = (float)secondHue / 360f;
            float count = counts[secondHue];
            secondSaturation = saturationSums[secondHue] / count;
            secondValue = valueSums[secondHue] / count;
            secondHueValue = hueFraction;
        }
        else
        {
            float zero;
            secondValue = (zero = 0f);
            secondSaturation = zero;
            secondHueValue = zero;
        }
        high = HsvToRgb(secondHueValue, secondSaturation, secondValue);
        int thirdHue = 0;
        int thirdScore = 0;
        for (int m = 0; m < 360; m++)
        {
            int distanceToMain = Math.Abs(mainHue - m);
            if (distanceToMain > 180)
            {
                distanceToMain = 360 - distanceToMain;
            }
            int distanceToSecond = Math.Abs(secondHue - m);
            if (distanceToSecond > 180)
            {
                distanceToSecond = 360 - distanceToSecond;
            }
            // Both normalized distances are multiplied and then squared, so a bucket scores high
            // only when it is far from both earlier hues and scores zero at either one.
            float factor = (float)distanceToMain / 180f * ((float)distanceToSecond / 180f);
            float score = weights[m] * (factor * factor);
            if (score > (float)thirdScore)
            {
                thirdScore = (int)score;
                thirdHue = m;
            }
        }
        float thirdSaturation;
        float thirdValue;
        float thirdHueValue;
        if (counts[thirdHue] > 0)
        {
            float hueFraction = (float)thirdHue / 360f;
            float count = counts[thirdHue];
            thirdSaturation = saturationSums[thirdHue] / count;
            thirdValue = valueSums[thirdHue] / count;
            thirdHueValue = hueFraction;
        }
        else
        {
            float zero;
            thirdValue = (zero = 0f);
            thirdSaturation = zero;
            thirdHueValue = zero;
        }
        highText = HsvToRgb(thirdHueValue, thirdSaturation, thirdValue);
    }
    private static double ChannelToLinear(int channel)
    {
        double normalized = (double)channel / 255.0;
        // sRGB linearization: values at or below the threshold use the linear segment, the rest
        // the 2.4 power curve.
        if (!(normalized > 0.039280001))
        {
            return normalized / 12.92;
        }
        return Math.Pow((normalized + 0.055) / 1.055, 2.4);
    }
    private static (int r, int g, int b) ToRgbBytes(RgbColor color)
    {
        return ((int)(color.Red() * 255f + 0.5f), (int)(color.Green() * 255f + 0.5f), (int)(color.Blue() * 255f + 0.5f));
    }
    private static double RelativeLuminance(RgbColor color)
    {
        (int red, int green, int blue) bytes = ToRgbBytes(color);
        int red = bytes.red;
        int green = bytes.green;
        int blue = bytes.blue;
        // sRGB/Rec. 709 luminance weights; the result lies in 0..1.
        return ChannelToLinear(red) * 0.21259999 + ChannelToLinear(green) * 0.71520001 + ChannelToLinear(blue) * 0.0722;
    }
    private static double ContrastRatio(RgbColor first, RgbColor second)
    {
        double firstLuminance = RelativeLuminance(first);
        double secondLuminance = RelativeLuminance(second);
        double lighter = Math.Max(firstLuminance, secondLuminance);
        double darker = Math.Min(firstLuminance, secondLuminance);
        // Ratio of lighter to darker luminance, each plus 0.05; white against black gives
        // 1.05/0.05 = 21.
        return (lighter + 0.05) / (darker + 0.05);
    }
    private static RgbColor GetOverlayColor(RgbColor background)
    {
        RgbColor black = new RgbColor(0f, 0f, 0f);
        RgbColor white = new RgbColor(1f, 1f, 1f);
        // Black is kept when background luminance is at least 0.075, since (L+0.05)/0.05 ≥ 2.5;
        // otherwise white is returned without its own contrast check.
        if (!(ContrastRatio(background, black) >= MinContrastRatio))
        {
            return white;
        }
        return black;
    }
    private static RgbColor PickAccentColor(RgbColor background, RgbColor first, RgbColor second, RgbColor fallback)
    {
        double firstRatio = ContrastRatio(background, first);
        double secondRatio = ContrastRatio(background, second);
        // The first candidate wins only when it is strictly better, so on a tie the second is
        // taken if it meets the threshold.
        if (firstRatio >= MinContrastRatio && firstRatio > secondRatio)
        {
            return first;
        }
        if (secondRatio >= MinContrastRatio)
        {
            return second;
        }
        return fallback;
    }
    private static double Modulo(double dividend, double divisor)
    {
        // Truncating remainder: the result takes the dividend's sign, like the C# % operator.
        return dividend - Math.Truncate(dividend / divisor) * divisor;
    }
}

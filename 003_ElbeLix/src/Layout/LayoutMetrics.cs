/*
 * Holds shared layout values: accent and highlight color channel bytes, an animation duration, and
 * pixel sizes multiplied by one process-wide ScaleFactor. Each ScaledN getter reads ScaleFactor
 * when it is called, so its result follows the latest assignment to the setter and is not cached.
 * Integer sizes go through one rounding rule, while Scaled2 and Scale(float) stay unrounded.
 */
namespace ElbeLix.Layout;

internal static class LayoutMetrics
{
    private static float _scaleFactor = 1f;

    /// <summary>
    /// Accent and highlight use the same red, green and blue bytes and differ only in alpha, 255
    /// against 230; AccentDimAlpha gives a third, much fainter alpha.
    /// </summary>
    public const byte AccentAlpha = byte.MaxValue;

    public const byte AccentRed = byte.MaxValue;

    public const byte AccentGreen = 38;

    public const byte AccentBlue = 51;

    public const byte AccentDimAlpha = 36;

    public const byte HighlightRed = byte.MaxValue;

    public const byte HighlightGreen = 38;

    public const byte HighlightBlue = 51;

    public const byte HighlightAlpha = 230;

    public const int AnimationDuration = 200;

    /// <summary>
    /// The setter has no range check: zero turns every scaled int into 0, a negative factor yields
    /// negative sizes, and the default of 1 leaves base values unchanged.
    /// </summary>
    public static float ScaleFactor
    {
        get
        {
            return _scaleFactor;
        }
        set
        {
            _scaleFactor = value;
        }
    }

    public static int Scaled48
    {
        get
        {
            return ScaleValue(48);
        }
    }

    public static int Scaled32
    {
        get
        {
            return ScaleValue(32);
        }
    }

    public static int Scaled34
    {
        get
        {
            return ScaleValue(34);
        }
    }

    public static int Scaled40
    {
        get
        {
            return ScaleValue(40);
        }
    }

    /// <summary>
    /// Returned as a float without rounding, so a factor of 1.25 gives 2.5 where an int getter
    /// would round.
    /// </summary>
    public static float Scaled2
    {
        get
        {
            return 2f * ScaleFactor;
        }
    }

    public static int Scaled3
    {
        get
        {
            return ScaleValue(3);
        }
    }

    public static int Scaled6
    {
        get
        {
            return ScaleValue(6);
        }
    }

    public static int Scaled16
    {
        get
        {
            return ScaleValue(16);
        }
    }

    public static int Scaled8
    {
        get
        {
            return ScaleValue(8);
        }
    }

    public static int Scaled0
    {
        get
        {
            return ScaleValue(0);
        }
    }

    public static int Scaled12
    {
        get
        {
            return ScaleValue(12);
        }
    }

    public static int Scaled5
    {
        get
        {
            return ScaleValue(5);
        }
    }

    public static int Scaled4
    {
        get
        {
            return ScaleValue(4);
        }
    }

    public static float Scale(float value)
    {
        return value * ScaleFactor;
    }

    /// <summary>
    /// Math.Round defaults to banker's rounding, so halves go to the even neighbour: at factor 1.5,
    /// Scaled3 is 4.5 and becomes 4; at 1.25, Scaled6 is 7.5 and becomes 8, and Scaled48 is exactly
    /// 60.
    /// </summary>
    public static int Scale(int value)
    {
        return (int)Math.Round(value * ScaleFactor);
    }

    /// <summary>
    /// Every int ScaledN getter passes through here to the int overload, so they all share one
    /// rounding rule.
    /// </summary>
    private static int ScaleValue(int value)
    {
        return Scale(value);
    }
}

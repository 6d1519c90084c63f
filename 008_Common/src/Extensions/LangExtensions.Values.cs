using System.Globalization;
using System.Text;

namespace Common.Extensions;

public static partial class LangExtensions
{
    private static readonly string[] ImageSuffixes = [".jpg", ".jpeg", ".png", ".bmp", ".gif", ".webp"];
    private static readonly string[] VideoSuffixes = [".mp4", ".mov", ".avi", ".mkv", ".webm", ".wmv", ".flv", ".m4v"];

    /// <summary>
    /// The value as text; def when it is null.
    /// </summary>
    public static string SafeString(this object value, string def = "")
    {
        return value == null ? def : value.ToString();
    }

    /// <summary>
    /// The value as int (numbers, or text holding an integer); def otherwise.
    /// </summary>
    public static int SafeInt(this object value, int def = 0)
    {
        switch (value)
        {
            case int i:
                return i;
            case long or short or byte or uint:
                return Convert.ToInt32(value);
            case null:
                return def;
        }
        return int.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : def;
    }

    /// <summary>
    /// The value as bool: a bool, a non-zero number, or text "true"/"false"/a number; def otherwise.
    /// </summary>
    public static bool SafeBool(this object value, bool def = false)
    {
        switch (value)
        {
            case bool b:
                return b;
            case int or long or short or byte or uint:
                return Convert.ToInt64(value) != 0;
            case null:
                return def;
        }
        var text = value.ToString();
        if (bool.TryParse(text, out var result))
        {
            return result;
        }
        return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number) ? number != 0 : def;
    }

    /// <summary>
    /// The value as long (numbers, or text holding an integer); def otherwise.
    /// </summary>
    public static long SafeLong(this object value, long def = 0)
    {
        switch (value)
        {
            case long l:
                return l;
            case int or short or byte or uint:
                return Convert.ToInt64(value);
            case null:
                return def;
        }
        return long.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : def;
    }

    /// <summary>
    /// The value as float (numbers, or text holding one, invariant culture); def otherwise.
    /// </summary>
    public static float SafeFloat(this object value, float def)
    {
        switch (value)
        {
            case float f:
                return f;
            case double or int or long or decimal:
                return Convert.ToSingle(value, CultureInfo.InvariantCulture);
            case null:
                return def;
        }
        return float.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? result : def;
    }

    /// <summary>
    /// The text as an absolute Uri; null when it is not one.
    /// </summary>
    public static Uri SafeUri(this string value)
    {
        return Uri.TryCreate(value, UriKind.Absolute, out var uri) ? uri : null;
    }

    public static string Base64Encode(this string value)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
    }

    public static string Base64Decode(this string value)
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(value));
    }

    public static string UrlEncode(this string value)
    {
        return Uri.EscapeDataString(value ?? string.Empty);
    }

    /// <summary>
    /// Host of an absolute URL; null when the text is not one.
    /// </summary>
    public static string UriHost(this string url)
    {
        return Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.Host : null;
    }

    /// <summary>
    /// The enum member named by the text (ignoring case); def when none is.
    /// </summary>
    public static T ParseToEnum<T>(this string value, T def) where T : struct, Enum
    {
        return Enum.TryParse<T>(value, true, out var result) && Enum.IsDefined(typeof(T), result) ? result : def;
    }

    /// <summary>
    /// Lower-case extension of the file, dot included (".mp4").
    /// </summary>
    public static string GetFormat(this FileInfo fileInfo)
    {
        return fileInfo.Extension.ToLowerInvariant();
    }

    /// <summary>
    /// True for an image file suffix, gif included; with or without the dot, any case.
    /// </summary>
    public static bool IsImage(this string suffix)
    {
        return HasSuffix(ImageSuffixes, suffix);
    }

    public static bool IsSupportVideo(this string suffix)
    {
        return HasSuffix(VideoSuffixes, suffix);
    }

    private static bool HasSuffix(string[] suffixes, string suffix)
    {
        if (string.IsNullOrEmpty(suffix))
        {
            return false;
        }
        var normalized = suffix.StartsWith('.') ? suffix : "." + suffix;
        return suffixes.Contains(normalized, StringComparer.OrdinalIgnoreCase);
    }
}

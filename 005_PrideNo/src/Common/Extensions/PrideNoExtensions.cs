using System.Collections.Generic;
using System.IO;
using Common.Helpers;

namespace Common.Extensions;

/// <summary>Extension methods only PrideNo calls (files, phone numbers, dictionaries).</summary>
internal static class PrideNoExtensions
{
    public static string GetNameWithoutExtension(this FileInfo file) => Path.GetFileNameWithoutExtension(file.Name);

    public static bool IsVideo(this FileInfo file) => file.Extension.IsSupportVideo();

    /// <summary>Whether the file is a wallpaper package, by its suffix.</summary>
    public static bool IsPkgFile(this FileInfo file)
        => WallpaperTypeHelper.GetWallpaperTypeBySuffix(file.Extension) == Consts.WallpaperType.pkg;

    /// <summary>The number with its middle digits masked, e.g. 13812345678 becomes 138****5678; short numbers stay as they are.</summary>
    public static string ConfusePhoneNumber(this string phone)
    {
        if (phone.Length < 7) return phone;
        return phone.Substring(0, 3) + "****" + phone.Substring(phone.Length - 4);
    }

    /// <summary>Copies every entry of <paramref name="other"/> in, replacing entries with the same key.</summary>
    public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IDictionary<TKey, TValue> other)
    {
        foreach (var (key, value) in other)
            dictionary[key] = value;
    }
}

/*
 * Extension methods that turn a network image URL into a sized thumbnail request. Local paths and
 * URLs containing url_pattern_old come back unchanged. Otherwise the width and height are scaled
 * by SCALE, formatted into a size query, URL-encoded and merged with the original URL through
 * url_formater. The four-argument overload follows the same path but can choose the alternate size
 * template.
 */
using System;
using Common.Extensions;
using Common.Helpers;
using PrideNo.Services;
using PrideNo.Helpers;
using Resources;
using WinRT.Interop;

namespace PrideNo.Utils;
using StringTable = Resources.StringTable;

public static class FilePickerHelper
{
    /// <summary>
    /// Multiplier applied before the int cast, which truncates; for example 100x50 becomes 220x110.
    /// </summary>
    private const double SCALE = 2.2;

    private static string url_pattern_old = StringTable.CachedString1580();

    private static string url_formater = StringTable.CachedString1581();

    // 缩略图格式化为指定宽高图片
    private static string url_formatter2 = StringTable.CachedString1582();

    // 缩略图格式化为指定宽高图片
    private static string url_formatter3 = StringTable.CachedString1583();

    public static string FixImageUrl(this string url, int width, int height)
    {
        if (!UriHelper.isNetworkUrl(url))
        {
            return url;
        }

        if (url.Contains(url_pattern_old))
        {
            return url;
        }

        // 放大2.2倍处理
        width = (int)(width * SCALE);
        height = (int)(height * SCALE);

        // The size query is formatted, URL-encoded and then inserted with the original URL into
        // url_formater, with each intermediate string passed through StringPool.GetOrAdd.
        var queryParams = StringPool.GetOrAdd(StringPool.GetOrAdd(string.Format(url_formatter2, width, height)).UrlEncode());
        var newUrl = StringPool.GetOrAdd(string.Format(url_formater, url, queryParams));

        return newUrl;
    }

    /**
     * 是否禁用gif url
     */
    public static string FixImageUrl(this string url, int width, int height, bool disableGif)
    {
        if (!UriHelper.isNetworkUrl(url))
        {
            return url;
        }

        if (url.Contains(url_pattern_old))
        {
            return url;
        }

        // 放大2.2倍处理
        width = (int)(width * SCALE);
        height = (int)(height * SCALE);

        // When disableGif is true, url_formatter3 replaces url_formatter2; encoding and merging
        // are the same as in the three-argument overload.
        var queryParams = StringPool.GetOrAdd((disableGif
            ? StringPool.GetOrAdd(string.Format(url_formatter3, width, height))
            : StringPool.GetOrAdd(string.Format(url_formatter2, width, height))).UrlEncode());
        var newUrl = StringPool.GetOrAdd(string.Format(url_formater, url, queryParams));

        return newUrl;
    }
}

/*
 * Holds what a wallpaper declares about its browser: which default browser arguments it gives up,
 * whether it asks for embedded browsing, and domain lists for frame stripping and cookie
 * rewriting. A fixed table pairs each relinquishable key with a browser argument.
 * BuildAdditionalBrowserArguments emits the argument for every key not given up, and
 * IsRelinquishableKey checks a key against the same table. The constructor turns null inputs into
 * empty collections, so later Count and Contains calls never meet null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

#nullable enable

namespace WallpaperRender.Models;

public sealed class WallpaperBrowserCapabilities
{
    /// <summary>
    /// Table order sets the order in which arguments appear in the built argument string.
    /// </summary>
    private static readonly (string Key, string Argument)[] RelinquishableArguments =
    [
        (Resources.LogMessages.cz(), Resources.LogMessages.DA()),
        (Resources.LogMessages.Da(), Resources.LogMessages.DB()),
        (Resources.LogMessages.Db(), Resources.LogMessages.DC()),
        (Resources.LogMessages.Dc(), Resources.LogMessages.DD()),
    ];

    /// <summary>
    /// Has no relinquished keys and no embedded browsing, so IsUndeclared is true and every default
    /// argument is emitted.
    /// </summary>
    public static readonly WallpaperBrowserCapabilities Undeclared = new(Array.Empty<string>(), false);

    public IReadOnlyList<string> RelinquishedArgumentKeys { get; }

    public bool RequestsEmbeddedBrowsing { get; }

    public IReadOnlyList<string> FrameStripDomains { get; }

    public IReadOnlyList<string> CookieRewriteDomains { get; }

    public IReadOnlyDictionary<string, IReadOnlyList<string>> CookieRewriteMirror { get; }

    public IReadOnlyList<string> DocumentCookieRewriteDomains { get; }

    /// <summary>
    /// Only these two values are checked, so an instance that has only domain lists still counts as
    /// undeclared, and DescribeDeclaration returns its early text without listing those domains.
    /// </summary>
    public bool IsUndeclared => RelinquishedArgumentKeys.Count == 0 && !RequestsEmbeddedBrowsing;

    public WallpaperBrowserCapabilities(
        IReadOnlyList<string>? relinquishedArgumentKeys,
        bool requestsEmbeddedBrowsing,
        IReadOnlyList<string>? frameStripDomains = null,
        IReadOnlyList<string>? cookieRewriteDomains = null,
        IReadOnlyDictionary<string, IReadOnlyList<string>>? cookieRewriteMirror = null,
        IReadOnlyList<string>? documentCookieRewriteDomains = null)
    {
        RelinquishedArgumentKeys = relinquishedArgumentKeys ?? Array.Empty<string>();
        RequestsEmbeddedBrowsing = requestsEmbeddedBrowsing;
        FrameStripDomains = frameStripDomains ?? Array.Empty<string>();
        CookieRewriteDomains = cookieRewriteDomains ?? Array.Empty<string>();
        // The fallback dictionary compares keys without regard to case; a dictionary passed in
        // keeps its own comparer.
        CookieRewriteMirror = cookieRewriteMirror ?? new Dictionary<string, IReadOnlyList<string>>(StringComparer.OrdinalIgnoreCase);
        DocumentCookieRewriteDomains = documentCookieRewriteDomains ?? Array.Empty<string>();
    }

    public static bool IsRelinquishableKey(string? key)
    {
        return RelinquishableArguments.Any(x => string.Equals(x.Key, key, StringComparison.Ordinal));
    }

    public string BuildAdditionalBrowserArguments()
    {
        StringBuilder builder = new();
        foreach ((string key, string argument) in RelinquishableArguments)
        {
            // Keys match the table exactly, by the default string comparison, so a key that
            // differs only in case is not treated as given up.
            if (RelinquishedArgumentKeys.Contains(key))
            {
                continue;
            }

            // A space goes only between arguments. If two of the four keys are given up, the
            // result is the other two arguments joined by one space. If all four are given up, the
            // result is empty.
            if (builder.Length > 0)
            {
                builder.Append(' ');
            }

            builder.Append(argument);
        }

        return builder.ToString();
    }

    public string DescribeDeclaration()
    {
        if (IsUndeclared)
        {
            return Resources.LogMessages.Z();
        }

        // Each relinquished key becomes its own section, and the optional sections follow in a
        // fixed order.
        List<string> sections = RelinquishedArgumentKeys
            .Select(key => key + Resources.LogMessages.hv())
            .ToList();
        if (RequestsEmbeddedBrowsing)
        {
            sections.Add(Resources.LogMessages.cU());
        }

        if (FrameStripDomains.Count > 0)
        {
            sections.Add($"{Resources.LogMessages.cu()}{FrameStripDomains.Count}{Resources.LogMessages.cV()}");
        }

        // One section reports both cookie counts, and it is added when either collection is
        // non-empty.
        if (CookieRewriteDomains.Count > 0 || CookieRewriteMirror.Count > 0)
        {
            sections.Add($"{Resources.LogMessages.cv()}{CookieRewriteDomains.Count}{Resources.LogMessages.cW()}{CookieRewriteMirror.Count}{Resources.LogMessages.cw()}");
        }

        if (DocumentCookieRewriteDomains.Count > 0)
        {
            sections.Add($"{Resources.LogMessages.cX()}{DocumentCookieRewriteDomains.Count}{Resources.LogMessages.cV()}");
        }

        return Resources.LogMessages.cx() + string.Join(Resources.LogMessages.cY(), sections) + Resources.LogMessages.cy();
    }

    public string DescribeArguments()
    {
        // With no keys, a fixed text is returned. Otherwise each key gets the same prefix, and the
        // keys are joined by a separator.
        return RelinquishedArgumentKeys.Count == 0
            ? Resources.LogMessages.cZ()
            : string.Join(Resources.LogMessages.Y(), RelinquishedArgumentKeys.Select(key => Resources.LogMessages.hW() + key));
    }
}

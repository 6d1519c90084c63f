namespace Common.Helpers;

/// <summary>
/// Turns a link typed by a wallpaper's author into a web address.
/// </summary>
public static class LinkHandler
{
    /// <summary>
    /// Trims the text and adds https:// when it names no scheme; throws for text that is no
    /// http or https address.
    /// </summary>
    public static Uri SanitizeUrl(string url)
    {
        if (string.IsNullOrWhiteSpace(url))
        {
            throw new ArgumentException("empty link", nameof(url));
        }

        var text = url.Trim();
        if (!text.Contains("://", StringComparison.Ordinal))
        {
            text = "https://" + text;
        }

        var uri = new Uri(text, UriKind.Absolute);
        if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
        {
            throw new UriFormatException("not a web link: " + uri.Scheme);
        }
        return uri;
    }
}

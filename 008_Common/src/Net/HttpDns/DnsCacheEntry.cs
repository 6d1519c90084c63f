namespace Common.Net.HttpDns;

/// <summary>
/// Cached answer for one domain: fresh until RefreshAt, usable until ExpiresAt.
/// </summary>
public class DnsCacheEntry
{
    public string[] IPs { get; set; }
    public DateTimeOffset RefreshAt { get; set; }
    public DateTimeOffset ExpiresAt { get; set; }
}

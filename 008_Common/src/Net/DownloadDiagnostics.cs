/*
 * Holds only constant strings: log message templates, whose brace names such as {Attempt} or
 * {Domain} are filled in order from the arguments passed with them, and the field names and values
 * of a download report. Callers hand these constants to logging and reporting code, so renaming a
 * placeholder renames the property that shows up in logs.
 */
namespace Common.Net;

/// <summary>
/// Log templates of the CDN failover download.
/// </summary>
public static class PortalDownloadDiagnosticsCommon
{
    public const string CdnFailoverAttemptLogTemplate = "[CDN] Download attempt {Attempt} via {Domain}, HTTP-DNS: {UseHttpDns}";
    /// <summary>
    /// Takes three values: the domain that failed, the domain used next, and how many failures led
    /// to the switch.
    /// </summary>
    public const string CdnDomainSwitchedDueToFailuresLogTemplate = "[CDN] Domain {Failed} failed, switched to {NewDomain} after {FailCount} failures";
    public const string CdnDomainSwitchBackToPrimaryLogTemplate = "[CDN] {SuccessCount} successes on {Domain}, switching back to the primary domain";
    /// <summary>
    /// Both URL templates record a fallback in which the URL is used exactly as given.
    /// </summary>
    public const string CdnReplaceHostUriParseFailedLogTemplate = "[CDN] Cannot parse {Url}, keeping it unchanged";
    public const string CdnReplaceHostUriBuilderFailedLogTemplate = "[CDN] Cannot replace the host of {Url}, keeping it unchanged";
    /// <summary>
    /// These two have no placeholders and are logged as fixed text.
    /// </summary>
    public const string SimpleDownloadDestinationFileLockedLog = "[Download] The destination file is locked by another process";
    public const string SimpleDownloadDestinationAccessDeniedLog = "[Download] Access to the destination is denied";
}

/// <summary>
/// Log templates of the retrying download.
/// </summary>
public static class ThreadDownloadHelper
{
    public const string CdnDownloadFailedLogTemplate = "[CDN] Download attempt {Attempt} via {Domain} failed";
    public const string CdnAllRetriesFailedLogTemplate = "[CDN] All {MaxRetries} download attempts failed: {Error}";
}

/// <summary>
/// Report field names and values of a CDN failover download.
/// </summary>
public static class ReportFieldsCdnFailover
{
    /// <summary>
    /// Report field keys; RuleMatched and RuleMissed below are plain values rather than keys.
    /// </summary>
    public const string KeyIsCdnFailover = "is_cdn_failover";
    public const string KeyCdnCnt = "cdn_cnt";
    public const string KeyCdnDomain = "cdn_domain";
    public const string KeyCdnHttpdns = "cdn_httpdns";
    public const string RuleMatched = "matched";
    public const string RuleMissed = "missed";
}

namespace Common.Net;

/// <summary>
/// Classifies an API error code.
/// </summary>
public static class ApiErrorCodeExtensions
{
    /// <summary>
    /// True for errors raised on this side of the request (network failure, unreadable reply,
    /// exception) rather than answered by the server.
    /// </summary>
    public static bool IsClientOrNetworkError(this int code)
    {
        return code is ApiErrors.CODE_NETWORK_ERROR or ApiErrors.CODE_CLIENT_PARSE_ERROR or ApiErrors.CODE_EXCEPTION_ERROR;
    }
}

namespace Common.Config;

/// <summary>
/// API URL prefixes: BaseClient picks the token a request carries by which prefix its URL starts
/// with, and AutoApi/VisitorApi build URLs from them. Relative to the client's host.
/// </summary>
public static class Constants
{
    public const string BASE_API = "/api/v1";
    public const string BASE_AUTH_API = "/api/v1/auth";
    public const string BASE_VISITOR_API = "/api/v1/visitor";
    public const string BEARER_TAG = "Bearer";
}

namespace Common.Net.HttpDns;

/// <summary>
/// HTTP-DNS settings: where the server list is downloaded, the built-in server list, and the
/// account sent with each query. The values are not in the repository; a host sets them before
/// HttpDnsManager.Init, and empty values leave HTTP-DNS unused (the system resolver answers).
/// </summary>
public static class Env
{
    public static string HttpDnsListUrl = string.Empty;
    public static string[] DefaultPublicName = [];
    public static string secretId = string.Empty;
    public static string secretKey = string.Empty;
}

namespace ElbeLix.Services;

/// <summary>
/// The "type" of each login-flow message the sign-in page and this process exchange.
/// </summary>
public static class ActionRequestID
{
    public const string LOGINNOTIFY = "LOGINNOTIFY";

    public const string LOGINPROGRESS = "LOGINPROGRESS";

    public const string LOGINRESULT = "LOGINRESULT";

    public const string PRIVACYRESULT = "PRIVACYRESULT";

    public const string ERROR = "ERROR";
}

/// <summary>
/// The "status" of a login or privacy result.
/// </summary>
public static class LoginStatus
{
    public const string SUCCESS = "SUCCESS";
}

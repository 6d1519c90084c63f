namespace ElbeLix.Services;

/// <summary>
/// Type names of the game-login messages. Their texts are not part of this source; each value is a
/// placeholder made from its own name.
/// </summary>
public static class ActionRequestID
{
    public const string LOGINNOTIFY = "LOGINNOTIFY";
    public const string LOGINRESULT = "LOGINRESULT";
    public const string LOGINPROGRESS = "LOGINPROGRESS";
    public const string PRIVACYRESULT = "PRIVACYRESULT";
    public const string ERROR = "ERROR";
}

/// <summary>
/// Status names of the game-login results; placeholders made from their own names.
/// </summary>
public static class LoginStatus
{
    public const string SUCCESS = "SUCCESS";
}

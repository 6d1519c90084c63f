namespace Common.Rpc.RpcErrors;

/// <summary>
/// The logged-in user the UI process reports to the server process.
/// </summary>
public class UserLoginInfo
{
    public string UserId { get; set; }

    public string Token { get; set; }
}

/// <summary>
/// Errors the server process reports to the UI process through ErrorNotification.
/// </summary>
public enum RpcErrorCode
{
    TokenInvalid
}

namespace Common.Net;

/// <summary>
/// Error codes compared with ApiResponse.ErrCode. Negative codes are made by the client itself;
/// CODE_BAD_REQUEST stands for an HTTP error whose body carries no code.
/// </summary>
public static class ApiErrors
{
    public const int CODE_NETWORK_ERROR = -1;
    public const int CODE_CLIENT_PARSE_ERROR = -2;
    public const int CODE_EXCEPTION_ERROR = -3;
    public const int CODE_BAD_REQUEST = 400;
    public const int CODE_NEED_LOGIN = 401;
    public const int CODE_TOKEN_INVALID = 40101;
    public const int CODE_VISITOR_TOKEN_INVALID = 40102;
    public const int CODE_ONCE_TOKEN_INVALID = 40103;
    public const int CODE_ONCE_TOKEN_USED = 40104;
    public const int CODE_PLAYER_VERSION_INCOMPATIBLE = 40901;
    public const int CODE_WALLPAPER_LIMIT_REACHED = 42901;
}

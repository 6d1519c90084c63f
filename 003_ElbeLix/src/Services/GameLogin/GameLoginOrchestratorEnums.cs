/*
 * Enums for the game-login flow: the account page mode, the final ensureBound status, and its
 * error codes.
 */
namespace ElbeLix.Services.GameLogin;

/// <summary>
/// 账号页面模式
/// </summary>
public enum LoginPageMode
{
    Login = 0,
    LoginSuccess = 1
}

/// <summary>
/// ensureBound 最终状态
/// </summary>
public enum EnsureBoundStatus
{
    Bound = 0,
    AlreadyBound = 1,
    Skipped = 2,
    Preempted = 3,
    Failed = 99
}

/// <summary>
/// ensureBound 错误码
/// </summary>
public enum GameBindError
{
    None = 0,
    /// <summary>
    /// Preempted, Skipped and AlreadyBound repeat same-named EnsureBoundStatus outcomes as small
    /// negative codes; real failures start at -10.
    /// </summary>
    Preempted = -1,
    Skipped = -2,
    AlreadyBound = -3,
    LoginCanceled = -10,
    LoginTimeout = -11,
    NavigateFailed = -12,
    WindowTimeout = -13,
    PushTimeout = -14,
    PushBindFailed = -15,
    ProbeFailed = -16,
    WindowCreateFailed = -17,
    WebView2Unavailable = -18,
    UserCancelled = -19,
    GenericError = -99
}

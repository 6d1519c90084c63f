/*
 * Wraps the outcome of an ensure-bound attempt as a status, a bind error and a game id. The static
 * factories pair each status with its matching error, and Bound reports GameBindError.None. Failed
 * is the only one where the caller picks the error.
 */
namespace ElbeLix.Services.GameLogin;

public class EnsureBoundResult
{
    public EnsureBoundStatus Status { get; init; }
    public GameBindError Error { get; init; }
    /// <summary>
    /// Defaults to empty rather than null when an instance is created without setting it.
    /// </summary>
    public string GameId { get; init; } = string.Empty;

    public static EnsureBoundResult Bound(string gameId) =>
        new() { Status = EnsureBoundStatus.Bound, Error = GameBindError.None, GameId = gameId };

    public static EnsureBoundResult AlreadyBound(string gameId) =>
        new() { Status = EnsureBoundStatus.AlreadyBound, Error = GameBindError.AlreadyBound, GameId = gameId };

    public static EnsureBoundResult Skipped(string gameId) =>
        new() { Status = EnsureBoundStatus.Skipped, Error = GameBindError.Skipped, GameId = gameId };

    public static EnsureBoundResult Preempted(string gameId) =>
        new() { Status = EnsureBoundStatus.Preempted, Error = GameBindError.Preempted, GameId = gameId };

    /// <summary>
    /// Status alone marks the failure, and Error carries the cause supplied by the caller.
    /// </summary>
    public static EnsureBoundResult Failed(string gameId, GameBindError error) =>
        new() { Status = EnsureBoundStatus.Failed, Error = error, GameId = gameId };
}

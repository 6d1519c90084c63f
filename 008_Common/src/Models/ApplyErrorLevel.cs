namespace Common.Models;

/// <summary>
/// Severity of an apply result, the int ApplyResult.ErrorLevel: 0 quiet, 1 success, 2 service
/// down, 3 error.
/// </summary>
public enum ApplyErrorLevel
{
    Info,
    Success,
    Warn,
    Error,
}

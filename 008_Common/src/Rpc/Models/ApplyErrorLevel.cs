namespace Common.Models;

/// <summary>
/// Severity of an apply result shown to the user; ApplyResult.ErrorLevel holds it as an int.
/// </summary>
public enum ApplyErrorLevel
{
    Info,
    Success,
    Warn,
    Error
}

using System;

namespace Common.Models;

/// <summary>
/// Carries a failed apply's result out of a step, so the caller's catch can report its error
/// type (used by 005's wallpaper view models).
/// </summary>
public class ApplyException : Exception
{
    public ApplyResult ApplyResult { get; }

    public ApplyException(ApplyResult applyResult) : base(applyResult?.ErrMsg)
    {
        ApplyResult = applyResult;
    }
}

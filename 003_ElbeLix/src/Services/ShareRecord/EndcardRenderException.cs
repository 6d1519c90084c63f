/*
 * An exception type carrying a message and an optional underlying cause.
 */
using System;

namespace ElbeLix.Services.ShareRecord;

public class EndcardRenderException : Exception
{
    /// <summary>
    /// Omitting inner leaves InnerException null.
    /// </summary>
    public EndcardRenderException(string message, Exception? inner = null) : base(message, inner) { }
}

/*
 * Exception that carries a numeric error code with its message, exposed read-only.
 */
using System;

namespace ElbeLix.Services.Steam;


internal class SteamException : Exception
{
    readonly int errorCode;


    public int ErrorCode => errorCode;


    public SteamException(int errorCode, string message)
        : base(message) { this.errorCode = errorCode; }
}

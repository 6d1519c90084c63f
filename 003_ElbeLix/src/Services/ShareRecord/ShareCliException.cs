/*
 * Exception that carries the exit code of a failed ShareCli process along with a message.
 */
using System;

namespace ElbeLix.Services.ShareRecord;

/// <summary>
/// ShareCli 进程桥接异常
/// </summary>
public class ShareCliException : Exception
{
    public int ExitCode { get; }

    public ShareCliException(int exitCode, string message) : base(message)
    {
        ExitCode = exitCode;
    }
}

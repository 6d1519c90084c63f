using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Common.Helpers;

/// <summary>
/// Cross-process lock named after a file path: every process that opens the same file under it
/// waits for the others. Released on Dispose.
/// </summary>
public sealed class GlobalFileMutex : IDisposable
{
    private readonly Mutex _mutex;
    private bool _owned;

    public GlobalFileMutex(string filePath)
    {
        // Mutex names cannot hold path separators, so the name is a hash of the normalised path.
        var key = System.IO.Path.GetFullPath(filePath).ToLowerInvariant();
        var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key)));
        _mutex = new Mutex(false, @"Global\FileMutex_" + hash);
        try
        {
            _owned = _mutex.WaitOne();
        }
        catch (AbandonedMutexException)
        {
            // The previous owner exited without releasing it; the wait still acquired it.
            _owned = true;
        }
    }

    public void Dispose()
    {
        if (_owned)
        {
            _owned = false;
            _mutex.ReleaseMutex();
        }
        _mutex.Dispose();
    }
}

/*
 * Stores a delay at construction; each call to Begin creates a new cancellation token source and
 * keeps it and its token in fields, replacing any from an earlier call.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PrideNo.Utils;

public class CancellableTask
{
    private int _delay;
    private Action<Task> _work;
    private CancellationTokenSource _cancellationTokenSource;
    private CancellationToken _cancellationToken;

    public CancellableTask(int delay, Action work)
    {
        _delay = delay;
    }

    public async Task Begin()
    {
        try
        {
            _cancellationTokenSource = new CancellationTokenSource();
            _cancellationToken = _cancellationTokenSource.Token;
        }
        catch(Exception ex)
        {
            // A bare throw keeps the original stack trace.
            throw;
        }
    }
}

/*
 * GetOrCreate gives each caller a shared, reference-counted entry for its key, and the caller
 * waits on that entry's one-slot semaphore. The returned Releaser gives the entry back. A plain
 * lock guards the dictionary, but the async wait happens outside that lock. An entry leaves the
 * dictionary once no caller holds or waits on it, so only keys in use are kept.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Helpers;

/// <summary>
/// An async lock per key: callers with the same key run one at a time, different keys do not
/// wait for each other. Use as <c>using var _ = await lock.LockAsync(key);</c>.
/// </summary>
public sealed class AsyncDuplicateLock
{
    private sealed class RefCounted
    {
        public readonly SemaphoreSlim Semaphore = new(1, 1);
        public int RefCount;
    }

    private readonly Dictionary<object, RefCounted> _semaphores = new();

    public async Task<IDisposable> LockAsync(object key, CancellationToken cancellationToken = default)
    {
        var item = GetOrCreate(key);
        try
        {
            await item.Semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
        }
        catch
        {
            // A cancelled or failed wait drops the count but releases no slot, because none was
            // acquired.
            Release(key, item, false);
            throw;
        }
        return new Releaser(this, key, item);
    }

    private RefCounted GetOrCreate(object key)
    {
        lock (_semaphores)
        {
            if (!_semaphores.TryGetValue(key, out var item))
            {
                item = new RefCounted();
                _semaphores[key] = item;
            }
            // The count rises before the wait, so an entry with waiters is never removed while
            // they still need it.
            item.RefCount++;
            return item;
        }
    }

    private void Release(object key, RefCounted item, bool held)
    {
        lock (_semaphores)
        {
            if (--item.RefCount == 0)
            {
                _semaphores.Remove(key);
            }
        }
        if (held)
        {
            item.Semaphore.Release();
        }
    }

    private sealed class Releaser : IDisposable
    {
        private readonly AsyncDuplicateLock _owner;
        private readonly object _key;
        private RefCounted _item;

        public Releaser(AsyncDuplicateLock owner, object key, RefCounted item)
        {
            _owner = owner;
            _key = key;
            _item = item;
        }

        public void Dispose()
        {
            // Exchange makes Dispose run once: a second call finds null and releases nothing.
            var item = Interlocked.Exchange(ref _item, null);
            if (item != null)
            {
                _owner.Release(_key, item, true);
            }
        }
    }
}

/*
 * Runs an in-process publish/subscribe keyed by event name. Subscribe adds typed handlers to a
 * per-name list and locks that list while doing so. Publish copies the list under the same lock,
 * then calls each handler outside the lock, logging and swallowing any exception a handler throws.
 */
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Common.App
{
    public class EventDispatcher : IDisposable
    {
        private readonly ConcurrentDictionary<string, List<Delegate>> EventDispatcherMaps = new ConcurrentDictionary<string, List<Delegate>>();

        /// <summary>
        /// 订阅事件
        /// </summary>
        public void Subscribe<T>(string eventName, Action<T> handler)
        {
            // GetOrAdd keeps a single list per name even when subscribers race. Nothing stops
            // duplicates, so a handler added twice runs twice per publish.
            var list = EventDispatcherMaps.GetOrAdd(eventName, key => new List<Delegate>());
            lock (list)
            {
                list.Add(handler);
            }
        }

        /// <summary>
        /// 发布事件
        /// </summary>
        public void Publish<T>(string eventName, T data)
        {
            if (EventDispatcherMaps.TryGetValue(eventName, out var handlers))
            {
                Delegate[] snapshot;
                lock (handlers)
                {
                    snapshot = handlers.ToArray();
                }
                foreach (var handler in snapshot) // 复制以避免修改集合时的并发问题
                {
                    // If T is incompatible with the subscriber's type, the Action<T> cast throws.
                    // That is caught and logged the same way as a handler's own error.
                    try
                    {
                        ((Action<T>)handler)(data);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("事件处理异常: " + ex.Message);
                    }
                }
            }
        }

        public void Dispose()
        {
            // Removes all subscriptions. The dispatcher still works afterwards, because Subscribe
            // recreates the lists.
            EventDispatcherMaps.Clear();
        }
    }
}

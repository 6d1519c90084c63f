/*
 * Delivers a posted event to each listener whose handler map holds a method for the event's
 * runtime type. Matches are gathered under a lock on this instance. They are then invoked on the
 * UI thread outside that lock. Each call has its own try, so an exception from one handler is
 * logged and the remaining handlers still run.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Common.UI.Services;
using PrideNo.Utils;
using Serilog;

namespace PrideNo.Services;

public class EventBusService :  BaseEventBusService
{
    protected override void PostEventInternal(object e)
    {
        var listenersToCall = new List<(object Instance, MethodInfo Method)>();

        lock (this)
        {
            foreach (KeyValuePair<object, Dictionary<Type, MethodInfo>> listenersMap in listeners)
            {
                if (listenersMap.Value == null)
                {
                    continue;
                }
                var eventType = e.GetType();
                // Lookup is by exact type, so handlers registered for a base class or interface of
                // the event are not matched.
                if (listenersMap.Value.TryGetValue(eventType, out MethodInfo method))
                {
                    listenersToCall.Add((listenersMap.Key, method));
                }
            }
        }

        ThreadPoolUtils.RunInUiThread((() =>
        {
            foreach (var (instance, method) in listenersToCall)
            {
                try
                {
                    method.Invoke(instance, [e]);
                }
                catch (Exception exception)
                {
                    Log.Error(exception, "[EventBus] - 执行事件时发生异常");
                }
            }
        }));
    }
    
}

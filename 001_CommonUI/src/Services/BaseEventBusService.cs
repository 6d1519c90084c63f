/*
 * Dispatches event objects to listener methods found by reflection. Register scans a listener's
 * type for public instance methods named OnEvent that take one parameter, and maps each parameter
 * type to its method. PostEvent delivers the event to every listener whose map holds the event's
 * exact runtime type. The ForwardPostEvent callback can pass events on to another process. All
 * registry access and all dispatch run under a lock on the instance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Common.Extensions;
using Serilog;

namespace Common.UI.Services;

/// <summary>
/// 事件总线base
/// </summary>
public abstract class BaseEventBusService
{
    /// <summary>
    /// 前向转发事件（如管理员窗口把事件给到主窗口）
    /// </summary>
    public Action<object> ForwardPostEvent;

    /// <summary>
    /// Keys are held weakly, so registration does not keep a listener alive, and a collected
    /// listener drops out without needing Unregister.
    /// </summary>
    protected ConditionalWeakTable<object, Dictionary<Type, MethodInfo>> listeners = new();

    private void GetListenerMethods(Type t, List<MethodInfo> methodList)
    {
        // With DeclaredOnly, OnEvent methods inherited from base classes are not found, so only
        // the listener's own type is scanned.
        var methodInfos = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance);
        methodList.AddRange(Array.FindAll(methodInfos, method => method.Name == "OnEvent"));
    }
    
    /// <summary>
    /// 注册
    /// </summary>
    /// <param name="listener"></param>
    public void Register(object listener)
    {
        lock (this)
        {
            // Registering an already registered listener does nothing. A listener with no matching
            // methods is never added.
            if (!listeners.TryGetValue(listener, out var dictionary))
            {
                var methodInfos = new List<MethodInfo>();
                GetListenerMethods(listener.GetType(), methodInfos);

                if (!methodInfos.IsNullOrEmpty())
                {
                    var dic = new Dictionary<Type, MethodInfo>();

                    foreach (var methodInfo in methodInfos)
                    {
                        var @params = methodInfo.GetParameters();
                        // Only the first OnEvent for each parameter type is kept, in the order
                        // GetMethods returns them, and overloads with zero or several parameters
                        // are ignored.
                        if (@params.Length == 1 && !dic.ContainsKey(@params[0].ParameterType))
                        {
                            dic.Add(@params[0].ParameterType, methodInfo);
                        }
                    }

                    listeners.Add(listener, dic);
                }
            }
        }
    }

    /// <summary>
    /// 解除注册
    /// </summary>
    /// <param name="listener"></param>
    public void Unregister(object listener)
    {
        lock (this)
        {
            listeners.Remove(listener);
        }
    }

    /// <summary>
    /// 触发事件
    /// </summary>
    /// <param name="e"></param>
    public void PostEvent(object e, bool allProcess=false)
    {
        PostEventInternal(e); // 当前进程

        // Local delivery always happens first, and forwarding is added only on request.
        // NotifyToOuter forwards without local delivery.
        if (allProcess)
        {
            ForwardPostEvent?.Invoke(e);     // 当前进程全部转发
        }
    }

    /// <summary>
    /// 通知到外部进程（主窗口或管理员窗口）
    /// </summary>
    /// <param name="e"></param>
    public void NotifyToOuter(object e)
    {
        ForwardPostEvent?.Invoke(e);
    }

    protected virtual void PostEventInternal(object e)
    {
        Action handler = () =>
        {
            foreach (var eachListener in listeners)
            {
                try
                {
                    // Matching uses the exact runtime type, so posting an AudioDeviceChangedEvent
                    // reaches only OnEvent(AudioDeviceChangedEvent) and never an OnEvent(object)
                    // overload.
                    if (eachListener.Value != null && eachListener.Value.TryGetValue(e.GetType(), out var methodInfo))
                    {
                        // Each invocation has its own try, so one throwing handler is logged and
                        // the remaining listeners still run.
                        methodInfo.Invoke(eachListener.Key, new object[] { e });
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "EventBus.PostEvent error");
                }
            }
        };

        // Handlers run synchronously on the posting thread while the lock is held, so Register and
        // Unregister calls from other threads wait until dispatch ends.
        lock (this)
        {
            handler();
        }
    } 
}

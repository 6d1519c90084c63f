/*
 * Builds interface fakes at run time through DispatchProxy. Create makes the proxy and seeds
 * _values, and every call on the proxy lands in Invoke, which sorts it by accessor prefix.
 * Properties and delegate-backed methods share _values, keyed by property name or bare method
 * name. Event handlers collect in _events until Raise fires them.
 */
using System.Reflection;

namespace Client.Tests.Render;

/// <summary>
/// An implementation of interface T for tests: property getters answer the values given (else
/// the type's default), setters store, events keep their handlers, other calls return defaults.
/// </summary>
public class Stub<T> : DispatchProxy where T : class
{
    private readonly Dictionary<string, object?> _values = new();
    private readonly Dictionary<string, Delegate?> _events = new();

    public static T Create(IDictionary<string, object?>? values = null)
    {
        var proxy = Create<T, Stub<T>>();
        // DispatchProxy hands back the proxy typed as T, but the object is this Stub<T>, so
        // casting through object reaches its dictionaries.
        var stub = (Stub<T>)(object)proxy;
        if (values != null)
        {
            foreach (var (k, v) in values) stub._values[k] = v;
        }
        return proxy;
    }

    public static void Raise(T proxy, string eventName, object sender, object args)
    {
        var stub = (Stub<T>)(object)proxy;
        stub._events.GetValueOrDefault(eventName)?.DynamicInvoke(sender, args);
    }

    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        var name = method!.Name;
        // name[4..] strips "get_", so the Settings getter reads the key "Settings"; an absent key
        // gives the type's default, not an error.
        if (name.StartsWith("get_")) return _values.TryGetValue(name[4..], out var v) ? v : Default(method.ReturnType);
        if (name.StartsWith("set_")) { _values[name[4..]] = args![0]; return null; }
        if (name.StartsWith("add_")) { _events[name[4..]] = Delegate.Combine(_events.GetValueOrDefault(name[4..]), (Delegate)args![0]!); return null; }
        if (name.StartsWith("remove_")) { _events[name[7..]] = Delegate.Remove(_events.GetValueOrDefault(name[7..]), (Delegate)args![0]!); return null; }
        // A method is answered by a delegate stored under its bare name, so overloads share one
        // entry and the delegate must accept the call's arguments.
        if (_values.TryGetValue(name, out var call) && call is Delegate d) return d.DynamicInvoke(args);
        return Default(method.ReturnType);
    }

    private static object? Default(Type type)
    {
        if (type == typeof(void)) return null;
        if (type == typeof(Task)) return Task.CompletedTask;
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
        {
            var inner = type.GetGenericArguments()[0];
            // Task.FromResult is made generic by reflection, so Task<int> gets a task holding 0
            // and Task<string> one holding null.
            return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(inner).Invoke(null, new[] { inner.IsValueType ? Activator.CreateInstance(inner) : null });
        }
        return type.IsValueType ? Activator.CreateInstance(type) : null;
    }
}

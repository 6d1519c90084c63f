// Stand-in for the Config.Net package (ConfigurationBuilder<T>().UseJsonFile(path).Build()), which NuGet
// does not serve here. Only the members the client calls: an interface of read/write properties becomes
// an object whose property reads come from the JSON file and whose writes save the file at once.
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Config.Net;

public class ConfigurationBuilder<T> where T : class
{
    private string _jsonFilePath;

    public ConfigurationBuilder<T> UseJsonFile(string jsonFilePath)
    {
        _jsonFilePath = jsonFilePath;
        return this;
    }

    /// <summary>
    /// The file is read once here; a missing or empty file starts an empty store. Unset keys read
    /// as the property type's default value.
    /// </summary>
    public T Build()
    {
        var proxy = DispatchProxy.Create<T, JsonFileProxy>();
        ((JsonFileProxy)(object)proxy).Open(_jsonFilePath);
        return proxy;
    }
}

public class JsonFileProxy : DispatchProxy
{
    private readonly object _sync = new();
    private string _path;
    private JObject _store;

    internal void Open(string path)
    {
        _path = path;
        _store = new JObject();
        if (File.Exists(path))
        {
            var text = File.ReadAllText(path);
            if (!string.IsNullOrWhiteSpace(text))
            {
                _store = JObject.Parse(text);
            }
        }
    }

    protected override object Invoke(MethodInfo targetMethod, object[] args)
    {
        var name = targetMethod.Name;
        lock (_sync)
        {
            if (name.StartsWith("get_", StringComparison.Ordinal))
            {
                var token = _store[name.Substring(4)];
                var type = targetMethod.ReturnType;
                if (token == null || token.Type == JTokenType.Null)
                {
                    return type.IsValueType ? Activator.CreateInstance(type) : null;
                }
                return token.ToObject(type);
            }
            if (name.StartsWith("set_", StringComparison.Ordinal))
            {
                _store[name.Substring(4)] = args[0] == null ? JValue.CreateNull() : JToken.FromObject(args[0]);
                var dir = Path.GetDirectoryName(_path);
                if (!string.IsNullOrEmpty(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                File.WriteAllText(_path, _store.ToString(Formatting.Indented));
                return null;
            }
        }
        throw new NotSupportedException(name);
    }
}

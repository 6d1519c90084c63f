/*
 * Thin Newtonsoft.Json wrappers to and from JSON text with default settings.
 */
using Newtonsoft.Json;

namespace Common.Extensions;

public static partial class LangExtensions
{
    /// <summary>
    /// Newtonsoft serialisation with default settings.
    /// </summary>
    public static string JsonStringify(this object value)
    {
        return JsonConvert.SerializeObject(value);
    }

    public static T JsonToObject<T>(this string json)
    {
        // Malformed text or a type mismatch throws Newtonsoft's exception; no default is returned.
        return JsonConvert.DeserializeObject<T>(json);
    }
}

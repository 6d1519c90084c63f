using System.Reflection;

namespace ElbeLix.Services;

/// <summary>
/// Connection types of the Steam CM servers in the backend's list, by their "type" text.
/// </summary>
public enum ServerType
{
    [StringValue("netfilter")]
    Netfilter,

    [StringValue("websockets")]
    Websockets
}

/// <summary>
/// The text an enum value stands for.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class StringValueAttribute : Attribute
{
    public string Value { get; }

    public StringValueAttribute(string value)
    {
        Value = value;
    }
}

public static class StringValueExtensions
{
    /// <summary>
    /// The value's StringValue text; its name when it has none.
    /// </summary>
    public static string GetStringValue(this Enum value)
    {
        var field = value.GetType().GetField(value.ToString());
        return field?.GetCustomAttribute<StringValueAttribute>()?.Value ?? value.ToString();
    }
}

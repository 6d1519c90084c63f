using System.Reflection;

namespace ElbeLix.Services
{
    /// <summary>
    /// The transport a Steam CM server entry names in its "type" field.
    /// </summary>
    internal enum ServerType
    {
        [StringValue("netfilter")]
        Netfilter,

        [StringValue("websockets")]
        Websockets,
    }

    /// <summary>
    /// The text an enum member stands for in server payloads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class StringValueAttribute(string value) : Attribute
    {
        public string Value { get; } = value;
    }

    internal static class EnumStringValueExtensions
    {
        /// <summary>
        /// The member's StringValue, or its name when it has none.
        /// </summary>
        public static string GetStringValue(this Enum value)
        {
            var name = value.ToString();
            return value.GetType().GetField(name)?.GetCustomAttribute<StringValueAttribute>()?.Value ?? name;
        }
    }
}

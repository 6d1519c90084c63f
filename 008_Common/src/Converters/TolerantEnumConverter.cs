/*
 * Newtonsoft.Json converter that reads enum and nullable-enum values without throwing on unknown
 * input. A string is matched against member names ignoring case, and an integer is matched against
 * defined values. Anything else yields null for a nullable target. Otherwise it yields the
 * constructor's default, else a member named "normal" in any case, else the first name
 * Enum.GetNames returns.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Common.Converters
{
    public class TolerantEnumConverter : JsonConverter
    {
        /// <summary>
        /// Returned as given, without checking that it belongs to the target enum.
        /// </summary>
        private object? defaultValue = null;

        public TolerantEnumConverter() { }

        public TolerantEnumConverter(object? defaultValue)
        {
            this.defaultValue = defaultValue;
        }

        public override bool CanConvert(Type objectType)
        {
            var isNullable = IsNullableGenericType(objectType);
            var t = isNullable ? Nullable.GetUnderlyingType(objectType) : objectType;

            return t.IsEnum;
        }

        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            var isNullable = IsNullableGenericType(objectType);
            var t = isNullable ? Nullable.GetUnderlyingType(objectType) : objectType;
            var enumValueStr = Enum.GetNames(t);

            if (reader.TokenType == JsonToken.String)
            {
                var enumStr = reader?.Value?.ToString();

                if (!string.IsNullOrEmpty(enumStr))
                {
                    // Example: the string "NORMAL" matches a member named Normal. An empty string
                    // or an unmatched name falls through to the fallback below.
                    var value = enumValueStr.Where(a => string.Equals(a, enumStr, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                    if (value != null)
                    {
                        return Enum.Parse(t!, value);
                    }
                }
            }
            else if (reader?.TokenType == JsonToken.Integer)
            {
                var enumInt = Convert.ToInt32(reader.Value);
                // The integer must equal a defined value. For an enum { A = 0, B = 2 }, the input
                // 1 does not match and falls through to the fallback.
                if ((int[])Enum.GetValues(t) is var enumArr && enumArr.Contains(enumInt))
                {
                    return Enum.Parse(t, enumInt.ToString());
                }
            }

            // JSON null, booleans and other token types also end up here.
            if (!isNullable)
            {
                if (defaultValue != null)
                {
                    return defaultValue;
                }
                else
                {
                    var value = enumValueStr.Where(a => string.Equals(a, "normal", StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                    if (value == null)
                    {
                        value = enumValueStr.First();
                    }
                    return Enum.Parse(t!, value);
                }
            }
            else
            {
                return null;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writes the ToString text as a JSON string. For a defined member this is its name, so
            // it reads back through ReadJson's name-matching branch.
            writer.WriteValue(value.ToString());
        }

        private bool IsNullableGenericType(Type objectType)
        {
            return objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(Nullable<>);
        }
    }
}

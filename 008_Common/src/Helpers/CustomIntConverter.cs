/*
 * Newtonsoft converter for int and int? members that maps each token kind to an int, or to null
 * for a nullable target, instead of failing on odd input.
 */
using System.Globalization;
using Newtonsoft.Json;

namespace Common.Helpers;

/// <summary>
/// Lenient int reading: numbers (fractions truncated), numeric text, and null or unreadable
/// values as 0.
/// </summary>
public class CustomIntConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(int) || objectType == typeof(int?);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        switch (reader.TokenType)
        {
            case JsonToken.Integer:
                return Convert.ToInt32(reader.Value, CultureInfo.InvariantCulture);
            case JsonToken.Float:
                // The cast truncates toward zero, so 3.9 gives 3 and -3.9 gives -3.
                return (int)Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
            // Text parses in the invariant culture, so "2.5" reads as 2 while "2,5" fails and
            // falls to 0.
            case JsonToken.String when double.TryParse((string)reader.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number):
                return (int)number;
            case JsonToken.Null when objectType == typeof(int?):
                return null;
            default:
                return 0;
        }
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        // Writes the value unchanged; null is written as JSON null.
        writer.WriteValue(value);
    }
}

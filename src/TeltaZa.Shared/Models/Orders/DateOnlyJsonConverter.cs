/*
 * Reads and writes DateOnly values as JSON strings in one fixed year-month-day pattern with the
 * invariant culture, so the text does not depend on the current culture.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TeltaZa.Shared.Models.Orders;

public class DateOnlyJsonConverter : JsonConverter<DateOnly>
{
    private const string Format = "yyyy-MM-dd";

    /// <summary>
    /// ParseExact throws FormatException when the string does not match the pattern exactly, for
    /// example when a leading zero is missing.
    /// </summary>
    public override DateOnly Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        DateOnly.ParseExact(reader.GetString(), Format, CultureInfo.InvariantCulture);

    public override void Write(Utf8JsonWriter writer, DateOnly value, JsonSerializerOptions options) =>
        writer.WriteStringValue(value.ToString(Format, CultureInfo.InvariantCulture));
}

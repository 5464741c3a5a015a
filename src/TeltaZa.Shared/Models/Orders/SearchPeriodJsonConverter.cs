using System.Text.Json;
using System.Text.Json.Serialization;

namespace TeltaZa.Shared.Models.Orders;

/// <summary>
/// Writes a SearchPeriod as its text ("All", "2025", "Last 60 Days", ...) and reads it back
/// through SearchPeriod.TryParse; text that names no period is a JsonException.
/// </summary>
public class SearchPeriodJsonConverter : JsonConverter<SearchPeriod>
{
    public override SearchPeriod Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        SearchPeriod.TryParse(reader.GetString()!, out var period) ? period! : throw new JsonException($"'{reader.GetString()}' is not a search period.");

    public override void Write(Utf8JsonWriter writer, SearchPeriod value, JsonSerializerOptions options) =>
        writer.WriteStringValue(value.Value);
}

using Microsoft.AspNetCore.Components;

namespace TeltaZa.Client.Shared.Table;

/// <summary>
/// A column of a Table: its header Label and, per row, Value's text or DisplayOverride's markup.
/// A filterable column gets a text box under its header that keeps the rows whose text contains it.
/// </summary>
public class Column<T>
{
    public string Label { get; set; } = string.Empty;
    public Func<T, object?>? Value { get; set; }
    public Func<T, RenderFragment>? DisplayOverride { get; set; }
    /// <summary>Class of the column's cells.</summary>
    public string? Class { get; set; }
    public string? HeaderClass { get; set; }
    public bool IsFilterable { get; set; }

    public string TextOf(T item) => Value is null ? string.Empty : Value(item)?.ToString() ?? string.Empty;
}

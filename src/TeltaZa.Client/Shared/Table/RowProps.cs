namespace TeltaZa.Client.Shared.Table;

/// <summary>
/// How a Table draws its rows: a key per row, a click handler, a link per row (the first cell
/// links to it), and the rows' style, class and height in pixels.
/// </summary>
public class RowProps<T>
{
    public Func<T, object>? Key { get; set; }
    public Action<T>? OnClick { get; set; }
    public Func<T, string>? Href { get; set; }
    public string? Style { get; set; }
    public string? Class { get; set; }
    public int? Height { get; set; }
}

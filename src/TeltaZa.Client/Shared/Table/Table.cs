/*
 * Draws the table by building the render tree in code. Rows come from FilteredItems, which applies
 * the per-column texts in _filters. The filter inputs write those texts on each keystroke, and
 * because their callbacks target this component it re-renders and filters again. KeyOf gives each
 * row one key, used both for Blazor's diffing and for remembering the clicked row. AddCell draws
 * every cell and prefers a column's DisplayOverride to its TextOf text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace TeltaZa.Client.Shared.Table;

/// <summary>
/// A Bootstrap table of Items, one column per Column, rows drawn as RowProps says. Filterable
/// columns get a filter box; with Selectable a clicked row stays highlighted. While Items is null
/// a spinner shows (unless ShowTableSpinner is false).
/// </summary>
public class Table<TItem> : ComponentBase
{
    [Parameter] public IEnumerable<TItem>? Items { get; set; }
    [Parameter] public List<Column<TItem>> Columns { get; set; } = new();
    [Parameter] public RowProps<TItem>? RowProps { get; set; }
    [Parameter] public string? Class { get; set; }
    [Parameter] public bool Hover { get; set; }
    [Parameter] public bool StickyHeader { get; set; }
    [Parameter] public bool IsCompact { get; set; }
    [Parameter] public bool IsStriped { get; set; }
    [Parameter] public bool Selectable { get; set; } = true;
    [Parameter] public bool ShowTableSpinner { get; set; } = true;
    [Parameter] public RenderFragment? Footer { get; set; }

    /// <summary>
    /// Filter text per column, keyed by the Column object itself; Column has no Equals override, so
    /// lookups go by reference. A missing or empty entry filters nothing.
    /// </summary>
    private readonly Dictionary<Column<TItem>, string> _filters = new();
    /// <summary>
    /// Key of the last clicked row, compared with Equals on each render; null means no row is
    /// highlighted.
    /// </summary>
    private object? _selectedKey;

    /// <summary>
    /// Keeps a row only when every non-empty filter text occurs in that column's TextOf, ignoring
    /// case: filter "ab" keeps "Cabin" and drops "Bay".
    /// </summary>
    private IEnumerable<TItem> FilteredItems => (Items ?? Enumerable.Empty<TItem>())
        .Where(item => _filters.All(f => string.IsNullOrEmpty(f.Value) || f.Key.TextOf(item).Contains(f.Value, StringComparison.OrdinalIgnoreCase)));

    /// <summary>
    /// Without a RowProps.Key the item itself is the key, so selection then relies on the item's
    /// own Equals.
    /// </summary>
    private object? KeyOf(TItem item) => RowProps?.Key is null ? item : RowProps.Key(item);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Null Items means still loading, so no table is drawn. An empty Items still draws headers
        // and an empty body.
        if (Items is null)
        {
            if (ShowTableSpinner)
            {
                builder.OpenComponent<LoadingSpinner>(0);
                builder.CloseComponent();
            }
            return;
        }

        builder.OpenElement(1, "table");
        builder.AddAttribute(2, "class", string.Join(" ", new[] { "table", Hover ? "table-hover" : null, IsStriped ? "table-striped" : null, IsCompact ? "table-sm" : null, Class }.Where(c => !string.IsNullOrEmpty(c))));

        builder.OpenElement(3, "thead");
        if (StickyHeader)
            builder.AddAttribute(4, "class", "sticky-top bg-white");
        builder.OpenElement(5, "tr");
        foreach (var column in Columns)
        {
            builder.OpenElement(6, "th");
            builder.AddAttribute(7, "class", column.HeaderClass);
            builder.AddContent(8, column.Label);
            builder.CloseElement();
        }
        builder.CloseElement();
        // The filter row appears only if some column is filterable; the other columns get an empty
        // th so each input sits under its header.
        if (Columns.Any(c => c.IsFilterable))
        {
            builder.OpenElement(9, "tr");
            foreach (var column in Columns)
            {
                builder.OpenElement(10, "th");
                if (column.IsFilterable)
                {
                    builder.OpenElement(11, "input");
                    builder.AddAttribute(12, "class", "form-control form-control-sm");
                    builder.AddAttribute(13, "placeholder", "Filter " + column.Label);
                    builder.AddAttribute(14, "value", _filters.GetValueOrDefault(column));
                    // Stores the text on each keystroke; the value attribute reads it back, so
                    // typed text survives re-renders.
                    builder.AddAttribute(15, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => _filters[column] = e.Value?.ToString() ?? string.Empty));
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(16, "tbody");
        foreach (var item in FilteredItems)
        {
            var key = KeyOf(item);
            builder.OpenElement(17, "tr");
            // Blazor matches rows across renders by this key, so keys must differ between the rows
            // shown.
            builder.SetKey(key);
            var selected = Selectable && _selectedKey is not null && Equals(_selectedKey, key);
            builder.AddAttribute(18, "class", string.Join(" ", new[] { RowProps?.Class, selected ? "table-active" : null }.Where(c => !string.IsNullOrEmpty(c))));
            // Height is appended after Style: Style "color:red;" with Height 40 gives
            // "color:red;height:40px;"; a null Style gives "height:40px;".
            builder.AddAttribute(19, "style", RowProps?.Height is int height ? $"{RowProps.Style}height:{height}px;" : RowProps?.Style);
            builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                // Recorded even when Selectable is false, but then it is not shown.
                _selectedKey = key;
                RowProps?.OnClick?.Invoke(item);
            }));
            var first = true;
            foreach (var column in Columns)
            {
                builder.OpenElement(21, "td");
                builder.AddAttribute(22, "class", column.Class);
                // Only the first cell is wrapped in the Href link.
                if (first && RowProps?.Href is not null)
                {
                    builder.OpenElement(23, "a");
                    builder.AddAttribute(24, "href", RowProps.Href(item));
                    builder.AddAttribute(25, "class", "text-reset");
                    AddCell(builder, column, item);
                    builder.CloseElement();
                }
                else
                {
                    AddCell(builder, column, item);
                }
                builder.CloseElement();
                first = false;
            }
            builder.CloseElement();
        }
        builder.CloseElement();

        if (Footer is not null)
        {
            builder.OpenElement(26, "tfoot");
            builder.AddContent(27, Footer);
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// DisplayOverride wins over Value when both are set.
    /// </summary>
    private static void AddCell(RenderTreeBuilder builder, Column<TItem> column, TItem item)
    {
        if (column.DisplayOverride is not null)
            builder.AddContent(30, column.DisplayOverride(item));
        else
            builder.AddContent(31, column.TextOf(item));
    }
}

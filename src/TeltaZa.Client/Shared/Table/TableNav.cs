/*
 * Shows the row range and Bootstrap paging buttons computed from the four numbers the parent
 * passes in. The component keeps no state of its own, so the parent must update CurrentPageNumber
 * after OnPageClick for the view to move.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace TeltaZa.Client.Shared.Table;

/// <summary>
/// Paging under a table: "first–last of total" and Previous, the page numbers around the current
/// one, and Next. A click calls OnPageClick with the page number (1-based).
/// </summary>
public class TableNav : ComponentBase
{
    [Parameter] public int TotalRowCount { get; set; }
    [Parameter] public int RowsPerPage { get; set; }
    [Parameter] public int CurrentPageNumber { get; set; } = 1;
    [Parameter] public int NumberOfPages { get; set; }
    [Parameter] public Action<int>? OnPageClick { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Page 3 with 25 rows per page and 60 rows in total gives "51–60 of 60"; a total of 0
        // gives "0–0 of 0".
        var firstRow = TotalRowCount == 0 ? 0 : (CurrentPageNumber - 1) * RowsPerPage + 1;
        var lastRow = Math.Min(CurrentPageNumber * RowsPerPage, TotalRowCount);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "small text-muted mb-1");
        builder.AddContent(2, $"{firstRow}–{lastRow} of {TotalRowCount}");
        builder.CloseElement();

        builder.OpenElement(3, "nav");
        builder.OpenElement(4, "ul");
        builder.AddAttribute(5, "class", "pagination pagination-sm mb-0");
        // Previous is disabled on page 1. Next is disabled on the last page, and also when
        // NumberOfPages is 0.
        AddPage(builder, "Previous", CurrentPageNumber - 1, CurrentPageNumber <= 1, false);
        // Up to two pages on each side of the current one: page 5 of 6 shows 3 to 6, page 1 shows
        // 1 to 3.
        var from = Math.Max(1, CurrentPageNumber - 2);
        var to = Math.Min(NumberOfPages, CurrentPageNumber + 2);
        for (var page = from; page <= to; page++)
            AddPage(builder, page.ToString(), page, false, page == CurrentPageNumber);
        AddPage(builder, "Next", CurrentPageNumber + 1, CurrentPageNumber >= NumberOfPages, false);
        builder.CloseElement();
        builder.CloseElement();
    }

    private void AddPage(RenderTreeBuilder builder, string text, int page, bool disabled, bool active)
    {
        builder.OpenElement(10, "li");
        // Each item is keyed by its label, so "Previous", the numbers and "Next" stay distinct.
        builder.SetKey(text);
        builder.AddAttribute(11, "class", "page-item" + (disabled ? " disabled" : "") + (active ? " active" : ""));
        builder.OpenElement(12, "button");
        builder.AddAttribute(13, "type", "button");
        builder.AddAttribute(14, "class", "page-link");
        // Disabled buttons and the current page's button get no handler, so clicking them calls
        // nothing.
        if (!disabled && !active)
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnPageClick?.Invoke(page)));
        builder.AddContent(16, text);
        builder.CloseElement();
        builder.CloseElement();
    }
}

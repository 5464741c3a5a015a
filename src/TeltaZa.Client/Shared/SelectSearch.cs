/*
 * Holds the search text in _search, updated on every keystroke through oninput. Each update
 * re-renders and filters the options by GetDisplayAttribute, ignoring case. The select's value and
 * each option's value are GetIdAttribute strings. A change looks the id up in the full option list
 * and raises SelectedOptionChanged, which lets a parent use @bind-SelectedOption.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TeltaZa.Client.Shared;

/// <summary>
/// A drop-down of Options with a search box above it that narrows the list to the options whose
/// text contains what is typed. Options are shown by GetDisplayAttribute and told apart by
/// GetIdAttribute; choosing one sets SelectedOption.
/// </summary>
public class SelectSearch<TItem> : ComponentBase
{
    [Parameter] public string? Title { get; set; }
    [Parameter] public IEnumerable<TItem>? Options { get; set; }
    [Parameter] public Func<TItem, string> GetDisplayAttribute { get; set; } = item => item?.ToString() ?? string.Empty;
    [Parameter] public Func<TItem, string> GetIdAttribute { get; set; } = item => item?.ToString() ?? string.Empty;
    [Parameter] public TItem? SelectedOption { get; set; }
    [Parameter] public EventCallback<TItem> SelectedOptionChanged { get; set; }

    /// <summary>
    /// A per-instance id, the first 8 hex characters of a new Guid, ties the label's for attribute
    /// to this select so several instances on one page don't share an id.
    /// </summary>
    private readonly string _id = "selectsearch-" + Guid.NewGuid().ToString("N")[..8];
    private string _search = string.Empty;

    /// <summary>
    /// A null item or a null id both give "", the same value as the placeholder option.
    /// </summary>
    private string IdOf(TItem? item) => item is null ? string.Empty : GetIdAttribute(item) ?? string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var options = (Options ?? Enumerable.Empty<TItem>()).ToList();
        var selectedId = IdOf(SelectedOption);
        // The selected option stays in the list even when it doesn't match, so the select can
        // still show it. For example, searching "blue" with "Red" selected shows Red plus the
        // options containing "blue".
        var shown = options.Where(o => string.IsNullOrEmpty(_search)
            || (GetDisplayAttribute(o) ?? string.Empty).Contains(_search, StringComparison.OrdinalIgnoreCase)
            || IdOf(o) == selectedId).ToList();

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "select-search mb-2");
        if (!string.IsNullOrEmpty(Title))
        {
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "class", "form-label");
            builder.AddAttribute(4, "for", _id);
            builder.AddContent(5, Title);
            builder.CloseElement();
        }
        builder.OpenElement(6, "input");
        builder.AddAttribute(7, "type", "search");
        builder.AddAttribute(8, "class", "form-control form-control-sm mb-1");
        builder.AddAttribute(9, "placeholder", "Search...");
        builder.AddAttribute(10, "value", _search);
        builder.AddAttribute(11, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => _search = e.Value?.ToString() ?? string.Empty));
        builder.CloseElement();

        builder.OpenElement(12, "select");
        builder.AddAttribute(13, "id", _id);
        builder.AddAttribute(14, "class", "form-select");
        builder.AddAttribute(15, "value", selectedId);
        // The lookup uses the full option list captured at this render, not the filtered one.
        builder.AddAttribute(16, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SelectAsync(e.Value?.ToString(), options)));
        builder.OpenElement(17, "option");
        // Choosing this placeholder posts "". That matches only an option whose id is also "", so
        // otherwise it sets default(TItem), which is null for reference types.
        builder.AddAttribute(18, "value", string.Empty);
        builder.AddContent(19, "Select...");
        builder.CloseElement();
        foreach (var option in shown)
        {
            builder.OpenElement(20, "option");
            builder.AddAttribute(21, "value", IdOf(option));
            builder.AddContent(22, GetDisplayAttribute(option));
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    private async Task SelectAsync(string? id, List<TItem> options)
    {
        // When two options share an id the first one wins. An id with no match gives
        // default(TItem).
        var option = options.FirstOrDefault(o => IdOf(o) == id);
        // The parameter is set locally so this component uses the new choice at once, even when no
        // parent is bound to SelectedOptionChanged.
        SelectedOption = option;
        await SelectedOptionChanged.InvokeAsync(option!);
    }
}

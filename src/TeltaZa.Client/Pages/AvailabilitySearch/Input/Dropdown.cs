/*
 * Renders a labelled select whose options carry their list index as value, so any T works without
 * parsing text back into it. A change maps the index back to the item in Options and hands that
 * item to SelectedOptionChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TeltaZa.Client.Pages.AvailabilitySearch.Input;

/// <summary>
/// A labelled select list of Options, each shown by its ToString(); choosing one raises
/// SelectedOptionChanged with it.
/// </summary>
public class Dropdown<T> : ComponentBase
{
    /// <summary>
    /// A fresh id per instance links the label to its own select, even when several dropdowns share
    /// a page.
    /// </summary>
    private readonly string id = "dropdown-" + Guid.NewGuid().ToString("N");

    [Parameter] public string Title { get; set; } = string.Empty;
    [Parameter] public List<T> Options { get; set; } = new();
    [Parameter] public T? SelectedOption { get; set; }
    [Parameter] public EventCallback<T> SelectedOptionChanged { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mb-2");
        builder.OpenElement(2, "label");
        builder.AddAttribute(3, "class", "form-label mb-0");
        builder.AddAttribute(4, "for", id);
        builder.AddContent(5, Title);
        builder.CloseElement();
        builder.OpenElement(6, "select");
        builder.AddAttribute(7, "class", "form-select form-select-sm");
        builder.AddAttribute(8, "id", id);
        // Example: Options [A, B, C] with B selected gives "1". A selection not found in Options
        // gives "-1", which matches no option.
        builder.AddAttribute(9, "value", Options.IndexOf(SelectedOption!).ToString());
        builder.AddAttribute(10, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, Select));
        builder.SetUpdatesAttributeName("value");
        for (var i = 0; i < Options.Count; i++)
        {
            builder.OpenElement(11, "option");
            builder.AddAttribute(12, "value", i.ToString());
            builder.AddContent(13, Options[i]?.ToString());
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Text that isn't an integer, or an index outside 0 to Count-1, raises no event.
    /// </summary>
    private Task Select(ChangeEventArgs e) =>
        int.TryParse(e.Value?.ToString(), out var i) && i >= 0 && i < Options.Count
            ? SelectedOptionChanged.InvokeAsync(Options[i])
            : Task.CompletedTask;
}

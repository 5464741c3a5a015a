/*
 * Renders a Bootstrap form-check: a check box showing Value and a label whose for attribute points
 * at Id, so clicking the ChildContent text toggles the box. The component never changes Value
 * itself; it only reports the new state through ValueChanged for the parent to pass back.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TeltaZa.Client.Pages.AvailabilitySearch.Input;

/// <summary>
/// A Bootstrap check box with its label (ChildContent), bound through Value and ValueChanged.
/// </summary>
public class Checkbox : ComponentBase
{
    [Parameter] public string Id { get; set; } = string.Empty;
    [Parameter] public string Class { get; set; } = string.Empty;
    [Parameter] public bool Value { get; set; }
    [Parameter] public EventCallback<bool> ValueChanged { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // Trim keeps the class exactly "form-check" when Class is empty.
        builder.AddAttribute(1, "class", ("form-check " + Class).Trim());
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "class", "form-check-input");
        builder.AddAttribute(4, "type", "checkbox");
        builder.AddAttribute(5, "id", Id);
        builder.AddAttribute(6, "checked", Value);
        // The binder converts the change event to a bool before ValueChanged gets it, and
        // SetUpdatesAttributeName marks checked as the attribute this event has already changed in
        // the browser.
        builder.AddAttribute(7, "onchange", EventCallback.Factory.CreateBinder(this, value => ValueChanged.InvokeAsync(value), Value));
        builder.SetUpdatesAttributeName("checked");
        builder.CloseElement();
        builder.OpenElement(8, "label");
        builder.AddAttribute(9, "class", "form-check-label");
        builder.AddAttribute(10, "for", Id);
        builder.OpenElement(11, "small");
        builder.AddContent(12, ChildContent);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}

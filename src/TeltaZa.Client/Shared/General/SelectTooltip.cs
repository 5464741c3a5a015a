/*
 * A generic enum select that works with @bind-Value: Value comes in, ValueChanged goes out, and
 * ValueExpression lets it sit in forms. Options come from Enum.GetValues in declaration order, and
 * their labels come from the GetDescription extension.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TeltaZa.Shared;

namespace TeltaZa.Client.Shared.General;

/// <summary>
/// A labelled select of an enum's values, each shown by its Description, with the chosen value's
/// description as the select's tooltip. A blank first option stands for no choice (null).
/// </summary>
public class SelectTooltip<TEnum> : ComponentBase where TEnum : struct, Enum
{
    [Parameter] public string? Label { get; set; }
    [Parameter] public TEnum? Value { get; set; }
    [Parameter] public EventCallback<TEnum?> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TEnum?>>? ValueExpression { get; set; }
    /// <summary>
    /// Collects any other attributes the parent passes and spreads them onto the select element.
    /// </summary>
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? AdditionalAttributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!string.IsNullOrEmpty(Label))
        {
            builder.OpenElement(0, "label");
            builder.AddAttribute(1, "class", "fw-bold");
            builder.AddContent(2, Label);
            builder.CloseElement();
        }
        builder.OpenElement(3, "select");
        // These are added before class, and Blazor keeps the last value for a repeated attribute,
        // so a class passed here is replaced by "form-select".
        builder.AddMultipleAttributes(4, AdditionalAttributes);
        builder.AddAttribute(5, "class", "form-select");
        builder.AddAttribute(6, "title", Value?.GetDescription());
        builder.AddAttribute(7, "value", Value?.ToString() ?? "");
        // The blank option posts "", which fails TryParse, so the callback gets null. The
        // component never sets Value itself, so the parent must update it through the binding.
        builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
            ValueChanged.InvokeAsync(Enum.TryParse<TEnum>(e.Value?.ToString(), out var v) ? v : null)));
        builder.AddMarkupContent(9, "<option value=\"\"></option>");
        foreach (var value in Enum.GetValues<TEnum>())
        {
            builder.OpenElement(10, "option");
            builder.AddAttribute(11, "value", value.ToString());
            // selected is set on each option as well as value on the select, so the chosen option
            // is also marked in the markup.
            builder.AddAttribute(12, "selected", Value.HasValue && Value.Value.Equals(value));
            builder.AddContent(13, value.GetDescription());
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}

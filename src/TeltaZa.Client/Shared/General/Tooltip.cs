using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TeltaZa.Client.Shared.General;

/// <summary>
/// Shows a tip above its content while the pointer is over it: Text as plain text, or HTML as
/// markup.
/// </summary>
public class Tooltip : ComponentBase
{
    [Parameter] public string? Text { get; set; }
    [Parameter] public string? HTML { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "cb-tooltip");
        builder.AddContent(2, ChildContent);
        builder.OpenElement(3, "span");
        builder.AddAttribute(4, "class", "cb-tooltip-text");
        builder.AddAttribute(5, "role", "tooltip");
        if (HTML is not null)
            builder.AddMarkupContent(6, HTML);
        else
            builder.AddContent(7, Text);
        builder.CloseElement();
        builder.CloseElement();
    }
}

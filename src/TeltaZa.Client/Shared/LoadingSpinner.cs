/*
 * Renders a centred status div holding a spinner and an optional Text. TextLocation chooses
 * flex-row or flex-column, which puts the text to the right of the spinner or below it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TeltaZa.Client.Shared;

/// <summary>
/// A Bootstrap spinner with an optional text below it or to its right.
/// </summary>
public class LoadingSpinner : ComponentBase
{
    public enum SpinnerTextLocation
    {
        Below,
        Right
    }

    [Parameter] public string? Text { get; set; }
    [Parameter] public SpinnerTextLocation TextLocation { get; set; } = SpinnerTextLocation.Below;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", TextLocation == SpinnerTextLocation.Right
            ? "d-flex flex-row align-items-center justify-content-center gap-2"
            : "d-flex flex-column align-items-center justify-content-center gap-2");
        // role="status" marks the div as a live status region. The visually hidden "Loading..."
        // gives it text even when Text is empty.
        builder.AddAttribute(2, "role", "status");
        builder.AddMarkupContent(3, "<div class=\"spinner-border\"><span class=\"visually-hidden\">Loading...</span></div>");
        if (!string.IsNullOrEmpty(Text))
        {
            builder.OpenElement(4, "span");
            builder.AddContent(5, Text);
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}

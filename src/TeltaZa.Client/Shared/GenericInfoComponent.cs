/*
 * A modal body that renders text1 as a bold paragraph and text2 below it, both as raw HTML.
 * Clicking the button closes the cascaded modal with an empty OK result.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace TeltaZa.Client.Shared;

/// <summary>
/// Modal body with a lead text and details, both given as markup, and an OK button that closes it.
/// </summary>
public class GenericInfoComponent : ComponentBase
{
    [CascadingParameter] BlazoredModalInstance BlazoredModal { get; set; } = default!;

    [Parameter] public string? text1 { get; set; }
    [Parameter] public string? text2 { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container");
        builder.OpenElement(2, "p");
        builder.AddAttribute(3, "class", "fw-bold");
        // MarkupString writes the string as HTML without encoding it. A null text gives an empty
        // paragraph.
        builder.AddContent(4, new MarkupString(text1 ?? ""));
        builder.CloseElement();
        builder.OpenElement(5, "p");
        builder.AddContent(6, new MarkupString(text2 ?? ""));
        builder.CloseElement();
        builder.OpenElement(7, "button");
        builder.AddAttribute(8, "class", "btn-cb-primary float-end");
        // ModalResult.Ok() carries no data, so the opener only learns that OK was pressed.
        builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BlazoredModal.CloseAsync(ModalResult.Ok())));
        builder.AddContent(10, "OK");
        builder.CloseElement();
        builder.CloseElement();
    }
}

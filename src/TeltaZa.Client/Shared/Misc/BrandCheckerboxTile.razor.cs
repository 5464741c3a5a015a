/*
 * Renders a two-column promo tile: an image on one side and, on the other, an icon, title,
 * subtitle, a rule and caller-supplied content. At the xl breakpoint the halves sit side by side;
 * below it each takes full width and they stack. JustifyImageLeft chooses flex-row or
 * flex-row-reverse, so the image comes first or last with the same markup.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;

namespace TeltaZa.Client.Shared.Misc
{
    public class BrandCheckerboxTile : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // E.g. JustifyImageLeft false yields "checkerbox-tile row align-items-center
            // flex-row-reverse border-xl-0 …", which places the image after the article.
            builder.AddAttribute(1, "class", "checkerbox-tile row align-items-center " + (JustifyImageLeft ? "flex-row" : "flex-row-reverse") + " border-xl-0 border border-1 mx-xl-0 mx-1 my-xl-0 my-3");

            builder.OpenElement(2, "header");
            builder.AddAttribute(3, "class", "col-xl-6 col-12");
            builder.OpenElement(4, "img");
            builder.AddAttribute(5, "class", "image");
            // Uri.AbsoluteUri throws InvalidOperationException for a relative Uri, and a null
            // ImageUri throws NullReferenceException. Callers must pass an absolute Uri; the same
            // applies to IconUri.
            builder.AddAttribute(6, "src", ImageUri.AbsoluteUri);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(7, "\n\n    ");
            builder.OpenElement(8, "article");
            builder.AddAttribute(9, "class", "col-xl-6 col-12 pt-xl-0 pt-3 px-xl-5 px-3");

            builder.OpenElement(10, "header");
            builder.AddAttribute(11, "class", "d-flex align-items-center");
            builder.OpenElement(12, "img");
            builder.AddAttribute(13, "class", "icon");
            builder.AddAttribute(14, "src", IconUri.AbsoluteUri);
            builder.AddAttribute(15, "style", IconStyle);
            builder.CloseElement();
            builder.AddMarkupContent(16, "\n            ");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "d-flex flex-column");
            builder.OpenElement(19, "h1");
            builder.AddAttribute(20, "class", "title");
            builder.AddContent(21, Title);
            builder.CloseElement();
            builder.AddMarkupContent(22, "\n                ");
            builder.OpenElement(23, "h2");
            builder.AddAttribute(24, "class", "subtitle");
            builder.AddContent(25, Subtitle);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(26, "\n\n        <hr class=\"mt-xl-3 mt-0\">\n\n        ");
            builder.OpenElement(27, "p");
            builder.AddAttribute(28, "class", "content");
            // ChildContent is rendered inside a p element, so the fragment should contain inline
            // content only.
            builder.AddContent(29, ChildContent);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        [Parameter, EditorRequired]
        public string Title { get; set; }

        [Parameter]
        public string Subtitle { get; set; }

        [Parameter, EditorRequired]
        public Uri IconUri { get; set; }

        [Parameter]
        public string IconStyle { get; set; }

        [Parameter, EditorRequired]
        public Uri ImageUri { get; set; }

        [Parameter, EditorRequired]
        public RenderFragment ChildContent { get; set; }

        [Parameter, EditorRequired]
        public bool JustifyImageLeft { get; set; }
    }
}

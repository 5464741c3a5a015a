using System;
using System.Threading.Tasks;
using TeltaZa.Client.Shared.DynamicPage;
using TeltaZa.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace TeltaZa.Client.Shared.Nav;

public class SiteFooter : ComponentBase
{
    /// <summary>
    /// Added with AddMarkupContent, so any tags in this text render as HTML rather than escaped
    /// text.
    /// </summary>
    private const string AboutText =
        "NorthwindB2B.example is Northwind Apparel's official business to business platform for our resellers and their customers to browse our products, find all of our product marketing content, pricing, and inventory availability.  " +
        "If you are interested in purchasing our products to promote your business, as company uniforms, or as corporate gifts, feel free to browse all of our available products on northwindb2b.example.  " +
        "If you are interested in becoming a Reseller of our products, please click here for our New B2B Reseller application. " +
        "If you are a Consumer, please visit our consumer website northwindapparel.example. " +
        "Consumer offers on Northwindapparel.example are not transferable to NorthwindB2B.example. ";

    [Inject] private IJSRuntime jsRunTime { get; set; }

    public bool ShowMore { get; set; }

    public ElementReference FooterWhoElement { get; set; }
    public ElementReference FooterWhoTextElement { get; set; }

    /// <summary>
    /// Used only while ShowMore is true; otherwise the container gets "height: 100%".
    /// </summary>
    public int FooterWhoHeight { get; set; }

    public string InstaUri { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // With ShowMore false the class string ends in a trailing space, which browsers ignore.
        builder.AddAttribute(1, "class", "row footerwho d-print-none " + (ShowMore ? "active" : ""));
        // Example: if the measured text is 240px tall, expanding gives "height:340px" because
        // OnShowMoreClick adds 100.
        builder.AddAttribute(2, "style", ShowMore ? $"height:{FooterWhoHeight}px" : "height: 100%");
        builder.AddElementReferenceCapture(3, element => FooterWhoElement = element);

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "col");
        builder.AddMarkupContent(6, "<hr>");
        builder.AddMarkupContent(7, "<h3 class=\"d-block\">About Us</h3>");

        builder.OpenElement(8, "p");
        // OnShowMoreClick measures this paragraph; the reference is filled after the first render,
        // before any click can arrive.
        builder.AddElementReferenceCapture(9, element => FooterWhoTextElement = element);
        builder.AddMarkupContent(10, AboutText);
        builder.CloseElement();

        builder.OpenElement(11, "p");
        // Because the callback is bound to this component, the component re-renders once the
        // handler's task completes, picking up the toggled ShowMore.
        builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnShowMoreClick));
        builder.AddAttribute(13, "class", "read-more mb-0");
        builder.OpenElement(14, "button");
        builder.AddAttribute(15, "type", "button");
        builder.AddAttribute(16, "class", "btn btn-link");
        builder.AddContent(17, ShowMore ? "Show less" : "Read more");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "footerlinks pt-4 px-4 d-print-none");

        builder.OpenComponent<NodeListComponent>(20);
        builder.AddAttribute(21, "PagePath", "footer");
        builder.AddAttribute(22, "isAdmin", false);
        builder.CloseComponent();

        builder.AddMarkupContent(23, "<hr>");

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "d-flex flex-row");

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "p-2");
        builder.AddMarkupContent(28, "&copy; Copyright ");
        // Taken from the local clock each time the component renders.
        builder.AddContent(29, DateTime.Now.Year);
        builder.AddMarkupContent(30, " Northwind Apparel");
        builder.CloseElement();

        builder.AddMarkupContent(31, "<div class=\"p-2\"><a href>Privacy Policy</a></div>");
        builder.AddMarkupContent(32, "<div class=\"p-2\"><a href>Sitemap</a></div>");

        builder.CloseElement();
        builder.CloseElement();
    }

    public async Task OnShowMoreClick()
    {
        // Only Height of the result is used.
        BoundingClientRect rect = await jsRunTime.InvokeAsync<BoundingClientRect>("MyDOMGetBoundingClientRect", FooterWhoTextElement);

        FooterWhoHeight = (int)rect.Height;

        // Queues a render with the measured height while ShowMore still has its old value.
        StateHasChanged();

        ShowMore = !ShowMore;

        // This final value, text height plus 100 pixels, is what the render after the click uses.
        FooterWhoHeight = (int)rect.Height + 100;

    }
}

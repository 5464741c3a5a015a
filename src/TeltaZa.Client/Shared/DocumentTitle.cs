using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace TeltaZa.Client.Shared;

/// <summary>
/// Sets the browser tab's title to the page's Title and the site name.
/// </summary>
public class DocumentTitle : ComponentBase
{
    [Parameter] public string? Title { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(b =>
            b.AddContent(2, string.IsNullOrEmpty(Title) ? "Northwind B2B" : $"{Title} | Northwind B2B")));
        builder.CloseComponent();
    }
}

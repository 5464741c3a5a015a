using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TeltaZa.Shared.Models.Addresses;

namespace TeltaZa.Client.Shared.Ordering;

/// <summary>
/// An address as text: the names, the street lines, then city, state and zip, then the country.
/// Empty parts leave no line.
/// </summary>
public class AddressDisplayComponent : ComponentBase
{
    [Parameter] public Address? Addy { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Addy is null || Addy.IsNullOrEmpty()) return;
        var cityLine = string.Join(" ", new[] { Addy.City is { Length: > 0 } ? Addy.City + "," : null, Addy.State, Addy.Zip }.Where(x => !string.IsNullOrWhiteSpace(x)));
        builder.OpenElement(0, "address");
        builder.AddAttribute(1, "class", "mb-1");
        foreach (var line in new[] { Addy.NameOne, Addy.NameTwo, Addy.AddressOne, Addy.AddressTwo, cityLine, Addy.Country }.Where(x => !string.IsNullOrWhiteSpace(x)))
        {
            builder.OpenElement(2, "div");
            builder.AddContent(3, line);
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}

/*
 * Renders one button per Candidate in AddySuggestions from its AddressKeyFormat: an optional bold
 * building name, the joined street lines, then a city, state, postcode and country line. Clicking
 * a button closes the cascaded modal with that candidate as the OK result.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TeltaZa.Shared.Models.Addresses;

namespace TeltaZa.Client.Shared.General;

/// <summary>
/// Lists the validation service's suggestions for an address (the first is the entry as typed);
/// clicking one closes the modal with that Candidate.
/// </summary>
public class AddressSuggestionsComponent : ComponentBase
{
    [CascadingParameter] public BlazoredModalInstance? blazoredModal { get; set; }
    [Parameter] public List<Candidate> AddySuggestions { get; set; } = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<h4>Please confirm the shipping address</h4>");
        foreach (var candidate in AddySuggestions)
        {
            var key = candidate.AddressKeyFormat;
            builder.OpenElement(1, "button");
            builder.AddAttribute(2, "type", "button");
            builder.AddAttribute(3, "class", "btn btn-light border w-100 text-start my-1 address-suggestion");
            // Each iteration's candidate is captured separately. blazoredModal is used with the
            // null-forgiving operator, so this only works inside a Blazored modal.
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => blazoredModal!.CloseAsync(ModalResult.Ok(candidate))));
            if (!string.IsNullOrEmpty(key.BuildingName))
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "fw-bold");
                builder.AddContent(7, key.BuildingName);
                builder.CloseElement();
            }
            builder.OpenElement(8, "div");
            // Blank street lines are dropped before joining, so "1 Main St", "" and "Suite 2" give
            // "1 Main St, Suite 2".
            builder.AddContent(9, string.Join(", ", key.AddressLine.Where(x => !string.IsNullOrWhiteSpace(x))));
            builder.CloseElement();
            builder.OpenElement(10, "div");
            // The extended postcode is added after a hyphen only when present, so "12345" and
            // "6789" give "12345-6789". Empty divisions still leave their separating spaces.
            builder.AddContent(11, $"{key.PoliticalDivision2} {key.PoliticalDivision1} {key.PostcodePrimaryLow}{(string.IsNullOrEmpty(key.PostcodeExtendedLow) ? "" : "-" + key.PostcodeExtendedLow)} {key.CountryCode}");
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}

/*
 * Renders one cart display as a card. The header holds material and colour, description, unit
 * count, priced total, and Edit and Remove buttons. Below come a table of quantities by warehouse
 * and size, and the display's logos. The priced total is fetched from CartState on each parameter
 * set. The table is built from NewQtyTable strings parsed by Entries, with its columns drawn from
 * the QtyTable keys. Edit opens AddToCartComponent in a modal prefilled from this display and
 * waits for it to close.
 */
using System.Text.Json;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TeltaZa.Client.Code;
using TeltaZa.Client.Models;
using TeltaZa.Client.Shared.Cart.Logo;
using TeltaZa.Shared;
using TeltaZa.Shared.Models.Cart;

namespace TeltaZa.Client.Shared.Cart;

/// <summary>
/// One display of the cart: its style and colour, the ordered quantity per plant and size (from
/// NewQtyTable), its logos and its priced total. Edit opens the add-to-cart form on this display;
/// Remove deletes it from the cart.
/// </summary>
public class CartDisplayComponent : ComponentBase
{
    [Inject] private AppState _appState { get; set; } = null!;
    [CascadingParameter] public IModalService? Modal { get; set; }
    [Parameter] public CartDisplay cartDisplay { get; set; } = new();

    private decimal? total;

    protected override async Task OnParametersSetAsync()
    {
        // Fetched again whenever the parent passes parameters, so the total follows edits. Until
        // the call returns, total is null and the header shows no amount.
        total = await _appState.CartState.GetCartDisplayTotalPriceAsync(_appState.CartState.CartID, cartDisplay.CartDisplayID, CancellationToken.None);
    }

    /// <summary>The entries "{materialcolor}_{size}_{plant}_{qty}" as (plant, size, qty).</summary>
    private IEnumerable<(string Plant, string Size, int Qty)> Entries() => cartDisplay.NewQtyTable
        .Select(x => x.Split('_'))
        .Where(x => x.Length == 4 && int.TryParse(x[3], out _))
        .Select(x => (x[2], x[1], int.Parse(x[3])));

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Parsed once per render into a list, because the table below scans it for every plant and
        // size cell.
        var entries = Entries().ToList();
        // Columns keep QtyTable's key order but drop sizes that have no parsed entry; keys S, M, L
        // with entries only for M and L give the columns M and L.
        var sizes = cartDisplay.QtyTable.Keys.Where(s => entries.Any(e => e.Size == s)).ToList();
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card mb-2 cart-display");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "card-header d-flex flex-row gap-3 align-items-center");
        builder.OpenElement(4, "span");
        builder.AddAttribute(5, "class", "fw-bold");
        builder.AddContent(6, cartDisplay.Material + cartDisplay.Color);
        builder.CloseElement();
        builder.OpenElement(7, "span");
        builder.AddAttribute(8, "class", "flex-fill");
        builder.AddContent(9, cartDisplay.MaterialDescription);
        builder.CloseElement();
        builder.OpenElement(10, "span");
        builder.AddContent(11, $"{cartDisplay.TotalUnits} units");
        builder.CloseElement();
        builder.OpenElement(12, "span");
        builder.AddAttribute(13, "class", "fw-bold cart-display-total");
        // "N2" formats with two decimals and group separators, so 1234.5 shows as 1,234.50 where
        // the culture uses those marks.
        builder.AddContent(14, total?.ToString("N2"));
        builder.CloseElement();
        builder.OpenElement(15, "button");
        builder.AddAttribute(16, "class", "btn btn-sm btn-outline-secondary");
        builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Edit));
        builder.AddContent(18, "Edit");
        builder.CloseElement();
        builder.OpenElement(19, "button");
        builder.AddAttribute(20, "class", "btn btn-sm btn-outline-danger");
        // Remove calls CartState.DeleteCartDisplay directly, with no confirmation step in this
        // component.
        builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _appState.CartState.DeleteCartDisplay(cartDisplay)));
        builder.AddContent(22, "Remove");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "card-body");
        builder.OpenElement(25, "table");
        builder.AddAttribute(26, "class", "table table-sm mb-0");
        builder.OpenElement(27, "thead");
        builder.OpenElement(28, "tr");
        builder.AddMarkupContent(29, "<th>Warehouse</th>");
        foreach (var size in sizes)
        {
            builder.OpenElement(30, "th");
            builder.AddContent(31, size);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(32, "tbody");
        // Each distinct plant among the parsed entries becomes one row, sorted by plant code;
        // entries that Entries rejected never produce a row.
        foreach (var plant in entries.Select(e => e.Plant).Distinct().OrderBy(p => p))
        {
            builder.OpenElement(33, "tr");
            builder.OpenElement(34, "td");
            builder.AddContent(35, plant.ToPlantName());
            builder.CloseElement();
            foreach (var size in sizes)
            {
                builder.OpenElement(36, "td");
                // Entries for the same plant and size are summed, so two P1/M entries of 3 and 2
                // show 5, and a size with no entry for the plant shows 0.
                builder.AddContent(37, entries.Where(e => e.Plant == plant && e.Size == size).Sum(e => e.Qty));
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        foreach (var logo in cartDisplay.Logos)
        {
            builder.OpenComponent<LogoItemComponent>(38);
            builder.AddAttribute(39, "Form", logo);
            // The display's logos are passed with IsNewAddition true, the same flag
            // CartLogosComponent passes for cart-level logos.
            builder.AddAttribute(40, "IsNewAddition", true);
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    private async Task Edit()
    {
        var parameters = new ModalParameters();
        // The key is the name of AddToCartComponent.Params, so the modal binds this object to that
        // parameter. Logos travel as a JSON string of this display's list, and the colour dropdown
        // is hidden because the colour is fixed by the display.
        parameters.Add(nameof(AddToCartComponent.Params), new AddToCartParameters
        {
            CartDisplayID = cartDisplay.CartDisplayID,
            CartId = _appState.CartState.CartID,
            MaterialColor = cartDisplay.Material + cartDisplay.Color,
            MaterialDescription = cartDisplay.MaterialDescription,
            SiteID = _appState.CustomerAccountState.GetCurrentCustomerAccount().SiteId,
            Logos = JsonSerializer.Serialize(cartDisplay.Logos),
            ShowColorDropDown = false,
        });
        // Modal is used with the null-forgiving operator, so a cascading IModalService must be
        // present. Awaiting Result keeps Edit pending until the modal closes.
        await Modal!.Show<AddToCartComponent>("Edit " + cartDisplay.Material + cartDisplay.Color, parameters, new ModalOptions { Size = ModalSize.Large }).Result;
    }
}

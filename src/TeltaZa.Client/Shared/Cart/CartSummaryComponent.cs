/*
 * Renders a three-row table from the cartSummaryData parameter. The subtotal row is prefixed with
 * the currency text from the injected AppState's CustomerAccountState, and the shared Row helper
 * builds each tr.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TeltaZa.Client.Code;
using TeltaZa.Shared.Models.Cart;

namespace TeltaZa.Client.Shared.Cart;

/// <summary>
/// The checkout summary: items, units and the product subtotal in the account's currency.
/// </summary>
public class CartSummaryComponent : ComponentBase
{
    [Inject] private AppState _appState { get; set; } = null!;
    [Parameter] public CartSummaryData cartSummaryData { get; set; } = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "table");
        builder.AddAttribute(1, "class", "table cart-summary");
        builder.OpenElement(2, "tbody");
        Row(builder, 3, "Items", cartSummaryData.ItemCount.ToString());
        Row(builder, 4, "Units", cartSummaryData.UnitCount.ToString());
        // A null ProductSubTotal shows as 0.00. The currency text is joined with no space, and
        // "N2" formats with two decimals and group separators in the current culture, so 1234.5
        // becomes 1,234.50 under en-US.
        Row(builder, 5, "Product Subtotal", _appState.CustomerAccountState.currency + cartSummaryData.ProductSubTotal.GetValueOrDefault().ToString("N2"));
        builder.CloseElement();
        builder.CloseElement();
    }

    private static void Row(RenderTreeBuilder builder, int sequence, string label, string value)
    {
        // The region gives each row its own sequence-number scope, so the 0–4 numbers inside can
        // repeat across the three calls.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "tr");
        builder.OpenElement(1, "th");
        builder.AddContent(2, label);
        builder.CloseElement();
        builder.OpenElement(3, "td");
        builder.AddContent(4, value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }
}

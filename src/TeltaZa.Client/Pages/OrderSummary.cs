/*
 * Shows a placed order's header fields and line table for a cart id, and waits for AppState before
 * loading. OnParametersSetAsync clears loaded and either calls Load at once or hooks it to
 * AppState.OnInitializedAsync. Load unhooks itself, reads the header and lines through CartState
 * and re-renders. The page shows a spinner until loaded and a not-found message when no header
 * came back. Otherwise it shows the header list, the lines table and, when there are lines, their
 * expected ship dates.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TeltaZa.Client.Code;
using TeltaZa.Client.Shared;
using TeltaZa.Client.Shared.Cart;
using TeltaZa.Shared;
using TeltaZa.Shared.Models.Orders;

namespace TeltaZa.Client.Pages
{
    /// <summary>
    /// The order a cart became: its header and lines. Without a cart id it shows the current cart,
    /// which checkout sends here once it is paid or put on account (the server places that order
    /// when it is first read); then the cart state reloads, so the badge shows the new, empty cart.
    /// The rep tools' order entry lookup opens it with the cart id of an earlier order.
    /// </summary>
    [Authorize]
    [Route("/OrderSummary")]
    [Route("/OrderSummary/{CartId:decimal}")]
    public class OrderSummary : ComponentBase, IDisposable
    {
        [Inject] private AppState appState { get; set; }

        [Parameter] public decimal? CartId { get; set; }

        private ExtranetOrderHeader? header;
        private List<ExtranetOrderLine>? lines;
        private bool loaded;

        protected override async Task OnParametersSetAsync()
        {
            // Reset on every parameter change so a new CartId shows the spinner rather than the
            // previous order while it loads.
            loaded = false;
            if (appState.IsInitialized) await Load();
            else appState.OnInitializedAsync += Load;
        }

        private async Task Load()
        {
            // Unhooking first makes each hook fire Load once; when Load is called directly, this
            // removal is a no-op.
            appState.OnInitializedAsync -= Load;
            // With no route id the user's current cart is used: /OrderSummary reads
            // CartState.CartID, while /OrderSummary/42 loads cart 42.
            var cartId = CartId ?? appState.CartState.CartID;
            header = await appState.CartState.LoadOrderHeader(cartId);
            lines = await appState.CartState.LoadOrderLines(cartId);
            loaded = true;
            // The cart reloads only in the current-cart case and only when a header was found, so
            // viewing an earlier order or a missing one leaves the cart state untouched.
            if (!CartId.HasValue && header is not null) await appState.CartState.ReloadCart();
            // Load can run from the AppState event rather than from the component lifecycle, so
            // the re-render must be requested here.
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DocumentTitle>(0);
            builder.AddAttribute(1, "Title", "Order Summary");
            builder.CloseComponent();
            builder.AddMarkupContent(2, "<h3>Order Summary</h3>");
            if (!loaded)
            {
                builder.OpenComponent<LoadingSpinner>(3);
                builder.CloseComponent();
                return;
            }
            if (header is null)
            {
                builder.AddMarkupContent(4, "<p class=\"order-missing\">No order was found for this cart.</p>");
                return;
            }

            builder.OpenElement(5, "dl");
            builder.AddAttribute(6, "class", "row order-header");
            // Format "0" prints the reference without decimal places, so a value of 1234 reads
            // "WX1234".
            Field(builder, 7, "Order Reference", "WX" + header.ExtranetOrderReferenceNo.ToString("0"));
            Field(builder, 8, "Submitted", header.DateSubmitted.ToShortDateString());
            Field(builder, 9, "Main Account", header.SoldTo);
            Field(builder, 10, "Local Account", header.ShipTo);
            Field(builder, 11, "PO #", header.PurchaseOrderNumber);
            // Null, empty or whitespace-only parts are skipped so the joined address has no ", ,"
            // gaps.
            Field(builder, 12, "Ship To", string.Join(", ", new[] { header.ShipName, header.ShipAddress1, header.ShipAddress2, header.ShipCity, header.ShipStateRegion, header.ShipPostalCode, header.ShipCountry }.Where(x => !string.IsNullOrWhiteSpace(x))));
            Field(builder, 13, "Payment", header.PaymentTerms);
            Field(builder, 14, "Subtotal", header.OrderSubTotal);
            builder.CloseElement();

            builder.OpenElement(15, "table");
            builder.AddAttribute(16, "class", "table table-sm order-lines");
            builder.AddMarkupContent(17, "<thead><tr><th>Material</th><th>Size</th><th>Warehouse</th><th>Qty</th><th>Price</th><th>Subtotal</th></tr></thead>");
            builder.OpenElement(18, "tbody");
            // A null line list renders an empty table body instead of throwing.
            foreach (var line in lines ?? new())
            {
                builder.OpenElement(19, "tr");
                // A null Plant yields a null cell value, which renders as an empty cell.
                foreach (var cell in new[] { line.ItemMaterialNumber, line.ItemSize, line.Plant?.ToPlantName(), line.Quantity.ToString("0"), line.ItemValue, line.LineSubTotal })
                {
                    builder.OpenElement(20, "td");
                    builder.AddContent(21, cell);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // lines?.Count > 0 is false for both null and empty, so the ship dates component only
            // ever receives a non-empty list.
            if (lines?.Count > 0)
            {
                builder.OpenComponent<ExpectedShipDatesComponent>(22);
                builder.AddAttribute(23, "OrderLines", lines);
                builder.CloseComponent();
            }
        }

        private static void Field(RenderTreeBuilder builder, int sequence, string label, string? value)
        {
            // The region gives each field its own sequence space, so the fixed numbers 0 to 5
            // inside repeat on every call without clashing with the caller's sequence numbers.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "dt");
            builder.AddAttribute(1, "class", "col-sm-3");
            builder.AddContent(2, label);
            builder.CloseElement();
            builder.OpenElement(3, "dd");
            builder.AddAttribute(4, "class", "col-sm-9");
            builder.AddContent(5, value);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Removes the hook in case the page goes away before AppState finishes initializing, so
        /// the event never calls Load on a disposed component.
        /// </summary>
        public void Dispose() => appState.OnInitializedAsync -= Load;
    }
}

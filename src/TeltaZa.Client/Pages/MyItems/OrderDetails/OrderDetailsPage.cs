/*
 * Shows one order's details on a routed page. OnInitializedAsync fetches the order as JSON using
 * the order number from the URL. GetTrackerDetails then splits the order's lines into lists that
 * share a tracker status and plant. BuildRenderTree draws the page by hand: a summary, a reorder
 * button, a shipment tracking table when there are shipments, and one status block and item table
 * for each list. The lists' reference hash codes are the keys of a dictionary that holds each
 * list's show/hide toggle, which ShowAllItems flips and GetShowHideText reads.
 */
using TeltaZa.Client.Code;
using TeltaZa.Client.Shared;
using TeltaZa.Shared.OrderDetails.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace TeltaZa.Client.Pages.MyItems.OrderDetails
{
    /// <summary>
    /// The route binds the URL segment after "/orderdetail/" to OrderNumber, and the layout wraps
    /// the page in AuthenticatedLayout.
    /// </summary>
    [Layout(typeof(AuthenticatedLayout))]
    [Route("/orderdetail/{OrderNumber}")]
    public class OrderDetailsPage : ComponentBase
    {
        #region Global Variables
        [Parameter] public string OrderNumber { get; set; }
        /// <summary>
        /// Stays null until a fetch succeeds; BuildRenderTree checks it first, so a loaded order is
        /// shown even if a loading or failure flag were also set.
        /// </summary>
        public DetailedOrder orderDetail;
        private bool showAll;
        /// <summary>
        /// Set true before the request is awaited, so a render during the fetch falls into the
        /// spinner branch of BuildRenderTree.
        /// </summary>
        private bool orderDetailsIsLoading;
        private bool orderDetailsLoadFailed;
        private bool reorderAllLoading;
        #endregion

        #region Private Variables
        private string accountName = string.Empty;
        private AuthenticationState authState { get; set; }
        #endregion

        #region Private Dictionaries
        /// <summary>
        /// Keyed by the string form of each tracked list's GetHashCode; List&lt;T&gt; does not
        /// override it, so the key follows the list instance, not its contents.
        /// </summary>
        private Dictionary<string, bool> showAllItemsState = new();
        private Dictionary<int, string> processOptions = new Dictionary<int, string>()
        {
            { 100, "Not Processed" },
            { 200, "Processed" }
        };
        #endregion

        #region Dependency Injection
        [Inject] private AppState appState {get; set;}
        [Inject] private HttpClient httpClient { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        #endregion

        /// <summary>
        /// One inner list per (TrackerStatus, Plant) group, in the order GroupBy first meets each
        /// key.
        /// </summary>
        private List<List<OrderTrackingItem>> trackedItemLists;

        #region Protected Methods
        protected override async Task OnInitializedAsync()
        {
            // The order is assigned and the tracked lists built with no await between them, so no
            // render can see orderDetail set while trackedItemLists is still null.
            orderDetail = await GetOrderDetails();
            // When the load failed, an empty list is kept instead of grouping a null order.
            trackedItemLists = orderDetail != null ? GetTrackerDetails() : new();
            StateHasChanged();
        }

        /// <summary>
        /// Returns the parsed order, or null on any failure; callers tell a failure apart by
        /// orderDetailsLoadFailed, not by the return value.
        /// </summary>
        private async Task<DetailedOrder> GetOrderDetails()
        {
            try
            {
                orderDetailsIsLoading = true;
                orderDetailsLoadFailed = false;

                // The order number is left-padded with zeros to ten characters, so "12345" is
                // requested as "0000012345"; a longer value is sent unchanged.
                var request = new HttpRequestMessage(HttpMethod.Get, $"apis/orderhistory/OrderDetails/{OrderNumber.PadLeft(10, '0')}");
                var response = await httpClient.SendAsync(request);

                if (response.IsSuccessStatusCode)
                    return await response.Content.ReadFromJsonAsync<DetailedOrder>();

                // A non-success status is turned into an exception so it takes the same catch path
                // as network and JSON errors and sets the failure flag.
                throw new Exception();
            }
            catch (Exception e)
            {
                orderDetailsLoadFailed = true;
                return null;
            }
            finally
            {
                // Runs on success and failure alike, so the spinner is always cleared and the page
                // re-rendered with the final flags.
                orderDetailsIsLoading = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Reads orderDetail.Details, so it must only run after a successful load. Lines with
        /// statuses and plants (6,A), (6,A), (2,B) become two lists of two and one
        /// OrderTrackingItem, each built with the whole order. Every list's toggle starts as false,
        /// meaning "Show All".
        /// </summary>
        protected List<List<OrderTrackingItem>> GetTrackerDetails()
        {
            var trackingStateLists = orderDetail.Details
                .GroupBy(x => new { x.TrackerStatus, x.Plant })
                .Select(grp => grp
                    .Select(x => new OrderTrackingItem(x, orderDetail))
                    .ToList())
                .ToList();

            // Add throws if a key is already present, so each call must meet a dictionary that
            // holds none of these lists' keys.
            trackingStateLists.ForEach(x => showAllItemsState.Add(x.GetHashCode().ToString(), false));

            return trackingStateLists;
        }
        #endregion
        /// <summary>
        /// decimal.ToInt32 drops the fraction toward zero, so 12.9 shows as 12; a value outside the
        /// int range throws OverflowException.
        /// </summary>
        private int TotalUnitsToInt(decimal headerTotalUnits) => decimal.ToInt32(headerTotalUnits);

        /// <summary>
        /// Status 6 selects the "Shipped On" column heading; every other status, including unknown
        /// ones, gets "Scheduled To Ship".
        /// </summary>
        private string CheckTrackingState(int trackerStatus) => trackerStatus switch
        {
            6 => "Shipped On",
            _ => "Scheduled To Ship"
        };

        /// <summary>
        /// Flips one list between all shown and the default view. A missing key reads as false, so
        /// the first click sets every item's IsVisible to true and stores true; the next click sets
        /// them all false again.
        /// </summary>
        private void ShowAllItems(List<OrderTrackingItem> trackingItems)
        {
            // TryGetValue leaves currentState false when the key is absent, which treats an
            // unknown list as collapsed.
            showAllItemsState.TryGetValue(trackingItems.GetHashCode().ToString(), out var currentState);

            foreach (var item in trackingItems)
            {
                item.IsVisible = !currentState;
            }

            showAllItemsState[trackingItems.GetHashCode().ToString()] = !currentState;
        }

        /// <summary>
        /// Reads the same toggle as ShowAllItems, so the button text is "Hide All" right after
        /// items were made visible.
        /// </summary>
        private string GetShowHideText(List<OrderTrackingItem> trackingItems)
        {
            showAllItemsState.TryGetValue(trackingItems.GetHashCode().ToString(), out var currentState);
            return currentState ? "Hide All" : "Show All";
        }

        /// <summary>
        /// Builds a carrier tracking link from the shipment's Tracker name and CHTRKN value,
        /// matched case-sensitively against four exact carrier strings. Any other name throws
        /// NotImplementedException, which the catch turns into an empty string, so the table still
        /// renders with an empty href.
        /// </summary>
        private string GetShippingUrl(TrackingDetail Tracking)
        {
            try
            {
                var carrierService = Tracking.Tracker;
                // The first switch rejects an unknown carrier before the URL switch is reached.
                string newLine = carrierService switch
                {
                    "UPS" => "%0D%0A",
                    "FEDEX" => ",",
                    "UNITED" => ",",
                    "PUROLATOR" => ",",
                    _ => throw new NotImplementedException($"Carrier Service {carrierService} is not currently supported.")
                };

                Func<string, string> url = carrierService switch
                {
                    "UPS" => (string delimitedTrackingStrings) => $"https://wwwapps.ups.com/WebTracking/track?trackNums={delimitedTrackingStrings}&track.x=Track",
                    "FEDEX" => (string delimitedTrackingStrings) => $"https://www.fedex.com/fedextrack/summary?trknbr={delimitedTrackingStrings}",
                    "UNITED" => (string delimitedTrackingStrings) => $"https://tools.usps.com/go/TrackConfirmAction_input?tLabels={delimitedTrackingStrings}",
                    "PUROLATOR" => (string delimitedTrackingStrings) => $"https://www.purolator.com/purolator/ship-track/tracking-details.page?pin={delimitedTrackingStrings}",
                    _ => throw new NotImplementedException($"Carrier Service {carrierService} is not currently supported.")
                };

                // Trimmed, then placed into the query string as is, without URL encoding.
                string delimitedTrackingString = Tracking.CHTRKN.Trim();
                
                return url(delimitedTrackingString);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The flag disables the button and swaps its tooltip for a spinner while the cart reorder
        /// runs; the EventCallback re-renders the page when the handler finishes, which clears the
        /// spinner.
        /// </summary>
        private async Task OnReorderClick()
        {
            reorderAllLoading = true;
            await this.appState.CartState.ReOrder(orderDetail.Header.OrderNum);
            reorderAllLoading = false;
        }

        #region Rendering
        /// <summary>
        /// Each top-level piece gets its own sequence number, and each helper opens a region with
        /// it, so the helpers can restart their internal numbering at 0 without clashing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (orderDetail != null)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "container");
                RenderOrderSummary(builder, 2);
                RenderReorderButton(builder, 3);
                // The tracking table is skipped when there are no shipments, so no empty header
                // row is drawn.
                if (orderDetail.Tracking.Count > 0)
                    RenderTrackingTable(builder, 4);
                // The same sequence number is reused on every loop pass, which is how Blazor
                // expects repeated content from one code site to be numbered.
                foreach (var trackedItemList in trackedItemLists)
                    RenderTrackedItemList(builder, 5, trackedItemList);
                builder.CloseElement();
            }
            else if (orderDetailsIsLoading)
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "d-flex justify-content-center");
                builder.OpenComponent<LoadingSpinner>(8);
                builder.AddAttribute(9, "Text", "Loading Order");
                builder.CloseComponent();
                builder.CloseElement();
            }
            else if (orderDetailsLoadFailed)
            {
                // No branch matches when all three states are false, and nothing is rendered then.
                builder.AddMarkupContent(10, "<p class=\"text-danger\">An error occured while loading order details. Please refresh the page and visit Customer Support if the problem persists.</p>");
            }
        }

        /// <summary>
        /// Builds a row of three col-4 columns: order facts with invoice links, then the sold-to
        /// and ship-to address columns.
        /// </summary>
        private void RenderOrderSummary(RenderTreeBuilder builder, int sequence)
        {
            var header = orderDetail.Header;

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row mt-5 section");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-4");
            AddLabeledRow(builder, 4, "Order Number:", header.SearchOrder);
            AddLabeledRow(builder, 5, "Purchase Order:", header.PONumber);
            AddLabeledRow(builder, 6, "Ordered On:", header.EntryDateString);
            // The unit total is shown as a whole number through TotalUnitsToInt.
            AddLabeledRow(builder, 7, "Total Confirmed Units:", TotalUnitsToInt(header.TotalUnits));

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "row");
            builder.AddMarkupContent(10, "<div class=\"col-sm-6 text-end cta\">Invoice(s)</div>");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "col-sm-6 details");
            foreach (string invoiceNumber in header.InvoiceNumbers)
            {
                builder.OpenElement(13, "div");
                builder.OpenElement(14, "a");
                builder.AddAttribute(15, "target", "_blank");
                builder.AddAttribute(16, "class", "btn-link-cb-primary");
                // The invoice number is appended to the relative link as is; each invoice gets its
                // own div and link, and an empty InvoiceNumbers list leaves the Invoice(s) cell
                // blank.
                builder.AddAttribute(17, "href", "api/Orders/Invoice?InvoiceNum=" + invoiceNumber);
                // The two-argument AddAttribute adds download as a boolean attribute with no
                // value.
                builder.AddAttribute(18, "download");
                builder.AddContent(19, invoiceNumber);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            AddAddressColumn(builder, 20, "Sold-To:", header.SoldTo,
                header.Billto_Name1, header.Billto_Name2, header.Billto_Address1, header.Billto_Address2,
                header.Billto_City, header.Billto_State, header.Billto_Zipcode);
            AddAddressColumn(builder, 21, "Ship-To:", header.ShipTo,
                header.Shipto_Name1, header.Shipto_Name2, header.Shipto_Address1, header.Shipto_Address2,
                header.Shipto_City, header.Shipto_State, header.Shipto_Zipcode);

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The label is inserted as raw markup, while the value goes through AddContent, so it is
        /// rendered as encoded text using its string form.
        /// </summary>
        private void AddLabeledRow(RenderTreeBuilder builder, int sequence, string label, object value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.AddMarkupContent(2, $"<div class=\"col-sm-6 text-end cta\">{label}</div>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-sm-6 details");
            builder.AddContent(5, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Writes a label with the party number, then one details div for every entry of lines in
        /// the order given, including empty ones.
        /// </summary>
        private void AddAddressColumn(RenderTreeBuilder builder, int sequence, string label, string partyNumber, params string[] lines)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-4");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "details");
            builder.AddMarkupContent(4, $"<span class=\"cta\">{label}</span>");
            // Leading zeros are stripped for display, so "0000123456" shows as "123456".
            builder.AddContent(5, partyNumber.TrimStart('0'));
            builder.CloseElement();
            foreach (var line in lines)
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "details");
                builder.AddContent(8, line);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderReorderButton(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row section justify-content-end");
            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "class", "btn btn-sm btn-primary w-auto reorderBtn");
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnReorderClick));
            // Blazor leaves out a boolean attribute whose value is false, so the button is only
            // disabled while a reorder is running.
            builder.AddAttribute(5, "disabled", reorderAllLoading);
            builder.AddContent(6, "Reorder All ");
            if (reorderAllLoading)
            {
                builder.AddMarkupContent(7, "<div class=\"spinner-border\" style=\"width: 1rem; height: 1rem; margin-left: 0.5rem\" role=\"status\"></div>");
            }
            else
            {
                builder.AddMarkupContent(8, "<span class=\"messagetip\"><div>Reordering will add all items and quantities from this order to your cart.<br><br>Edit sizes and quantities in your cart.</div></span>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// One row per shipment: ship date, ship type, and the tracking number linked through
        /// GetShippingUrl in a new tab.
        /// </summary>
        private void RenderTrackingTable(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "table-container mt-2");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "div-table-scrollable");
            builder.AddMarkupContent(4, "<div class=\"row header\"><div class=\"col\">Ship Date</div><div class=\"col\">Ship Method</div><div class=\"col\">Tracking Number</div></div>");
            foreach (TrackingDetail tracking in orderDetail.Tracking)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "row");
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "col");
                builder.AddContent(9, tracking.ShipDateText);
                builder.CloseElement();
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "col");
                builder.AddContent(12, tracking.ShipType);
                builder.CloseElement();
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "col");
                builder.OpenElement(15, "a");
                builder.AddAttribute(16, "target", "_blank");
                builder.AddAttribute(17, "href", GetShippingUrl(tracking));
                builder.AddContent(18, tracking.CHTRKN);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The list comes from GroupBy, so it is never empty and First does not throw. Its first
        /// item stands for the group in the OrderStatus block and picks the date column heading,
        /// since all items in the list share one tracker status.
        /// </summary>
        private void RenderTrackedItemList(RenderTreeBuilder builder, int sequence, List<OrderTrackingItem> trackedItemList)
        {
            var firstItem = trackedItemList.First();

            builder.OpenRegion(sequence);
            builder.OpenComponent<OrderStatus>(0);
            builder.AddAttribute(1, "TrackedItem", firstItem);
            builder.AddAttribute(2, "OrderDetail", orderDetail);
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row mt-5 section");
            builder.OpenElement(5, "table");
            builder.AddAttribute(6, "class", "table table-borderless table-striped");

            builder.OpenElement(7, "thead");
            builder.OpenElement(8, "tr");
            builder.AddMarkupContent(9, "<th>Style Number</th><th>Qty</th>");
            builder.OpenElement(10, "th");
            builder.AddContent(11, CheckTrackingState(firstItem.TrackerStatus));
            builder.CloseElement();
            builder.AddMarkupContent(12, "<th>Status</th><th>Shipping From</th><th>Tracking</th>");
            builder.OpenElement(13, "th");
            builder.OpenElement(14, "button");
            builder.AddAttribute(15, "type", "button");
            builder.AddAttribute(16, "class", "btn btn-link");
            // The lambda captures this list, so each group's button toggles only its own items and
            // dictionary entry.
            builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowAllItems(trackedItemList)));
            builder.AddContent(18, GetShowHideText(trackedItemList));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(19, "tbody");
            foreach (OrderTrackingItem item in trackedItemList)
            {
                // One OrderItem component per tracked item, passed the routed OrderNumber and the
                // item whose IsVisible ShowAllItems changes.
                builder.OpenComponent<OrderItem>(20);
                builder.AddAttribute(21, "OrderNumber", OrderNumber);
                builder.AddAttribute(22, "Item", item);
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }
        #endregion
    }
}

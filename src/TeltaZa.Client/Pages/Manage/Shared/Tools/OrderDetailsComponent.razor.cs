/*
 * Blazor component for a Blazored modal that loads one order by number and renders its header,
 * drop-ship address, material lines and logos as hand-built markup. OnInitializedAsync fetches the
 * order detail first, then the account name for the header's AccountID, and stores both in fields
 * that BuildRenderTree reads. Until the order detail is stored, rendering produces nothing. The
 * static helpers wrap their output in regions, so inner sequence numbers restart at zero and do
 * not clash with the caller's numbers.
 */
#nullable disable
using System.Globalization;
using System.Net.Http.Json;
using Blazored.Modal;
using Blazored.Modal.Services;
using TeltaZa.Shared.Models.General;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TeltaZa.Client.Pages.Manage.Shared.Tools;

public class OrderDetailsComponent : ComponentBase
{
    #region Attributes
    #region Private
    /// <summary>
    /// Stays null until a request succeeds with a non-null result, so a failed load leaves the
    /// modal empty.
    /// </summary>
    private TeltaZa.Shared.Models.Orders.OrderDetail? orderDetail = null;
    /// <summary>
    /// Maps OrderStatus codes to labels. A code not listed makes GetValueOrDefault return null,
    /// which interpolates as empty text, so a status of 300 shows as " (300)".
    /// </summary>
    private Dictionary<int, string> processOptions = new()
    {
        { 100, "Not Processed" },
        { 200, "Processed" },
    };
    /// <summary>
    /// Stays empty if the account lookup fails, so the Account ID field then reads " (id)" with no
    /// name in front.
    /// </summary>
    private string accountName = string.Empty;
    #endregion

    #region Public
    [CascadingParameter]
    public BlazoredModalInstance blazoredModal { get; set; }

    [CascadingParameter]
    public IModalService Modal { get; set; }

    /// <summary>
    /// Interpolated into the request path with default formatting, so 12345 requests
    /// "/api/Orders/OrderDetail/12345".
    /// </summary>
    [Parameter, EditorRequired]
    public decimal OrderNumber { get; set; }

    [Inject]
    private HttpClient httpClient { get; set; }
    #endregion
    #endregion

    #region Methods

    /// <summary>
    /// The two requests run one after the other because the second needs the AccountID from the
    /// first. A non-success HTTP status makes GetFromJsonAsync throw, and nothing here catches it.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        var getOrderDetail = await httpClient.GetFromJsonAsync<ApiResponseResult<TeltaZa.Shared.Models.Orders.OrderDetail>>($"/api/Orders/OrderDetail/{OrderNumber}");
        if (getOrderDetail != null && getOrderDetail.Success && getOrderDetail.Result != null)
        {
            // Stored before the account lookup, so the order still renders when that second call
            // returns Success false or a null result.
            orderDetail = getOrderDetail.Result;
            var getAccountName = await httpClient.GetFromJsonAsync<ApiResponseResult<string>>($"/account/AccountName/{orderDetail.OrderHeader!.AccountID}");
            if (getAccountName != null && getAccountName.Success && getAccountName.Result != null)
            {
                accountName = getAccountName.Result;
            }
        }
    }
    private async Task Cancel()
    {
        await blazoredModal.CancelAsync();
    }

    /// <summary>
    /// Sequence numbers are fixed literals so the diffing matches frames across renders. Each
    /// OpenElement must be paired with a CloseElement in nesting order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Nothing is emitted before OnInitializedAsync has stored the order, which also covers a
        // failed load.
        if (orderDetail == null)
        {
            return;
        }

        var header = orderDetail.OrderHeader;

        // This container div is closed only by the final CloseElement, after all sections.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container");

        if (header != null)
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row");
            builder.AddMarkupContent(4, "<div class=\"col-auto\"><h3>Details</h3></div>");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "col-auto");
            builder.AddContent(7, header.ShipCustomerReference);
            builder.CloseElement();
            builder.CloseElement();

            // OpenRow leaves a row div open; the CloseElement after each pair of fields closes it.
            OpenRow(builder, 8);
            AddField(builder, 9, "Cart ID", header.CartID);
            AddField(builder, 10, "PO#", header.PurchaseOrderNumber);
            builder.CloseElement();

            OpenRow(builder, 11);
            AddField(builder, 12, "Account ID", accountName + " (" + header.AccountID.ToString() + ")");
            AddField(builder, 13, "Sub Total", header.OrderSubTotal);
            builder.CloseElement();

            OpenRow(builder, 14);
            AddField(builder, 15, "SiteID", header.SiteID);
            AddField(builder, 16, "Ship Via", header.ShipViaCode);
            builder.CloseElement();

            OpenRow(builder, 17);
            // Status 200 gets green text, 100 gets red, and any other code gets no extra class.
            // For example, 100 renders "Not Processed (100)" with class "col text-danger".
            var statusClass = header.OrderStatus == 200 ? "text-success" : header.OrderStatus == 100 ? "text-danger" : "";
            AddField(builder, 18, "Order Status", $"{processOptions.GetValueOrDefault(header.OrderStatus)} ({header.OrderStatus})", "col " + statusClass);
            AddField(builder, 19, "Order Reason", header.OrderReason);
            builder.CloseElement();

            OpenRow(builder, 20);
            AddField(builder, 21, "Submitted", header.DateSubmitted);
            AddField(builder, 22, "Back Order", header.AllowBackOrder);
            builder.CloseElement();

            OpenRow(builder, 23);
            // Built inline rather than through AddField because the value needs a span with a
            // conditional class. Inside the region, numbering restarts at 0. A null TestOrder
            // renders empty content and no bg-info class.
            builder.OpenRegion(24);
            builder.AddMarkupContent(0, "<div class=\"col text-end\"><h3>Test Order</h3></div>");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "col");
            builder.OpenElement(3, "span");
            builder.AddAttribute(4, "class", header.TestOrder.HasValue && header.TestOrder.Value ? "bg-info" : "");
            builder.AddContent(5, header.TestOrder);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
            AddField(builder, 25, "Terms", header.PaymentTerms);
            builder.CloseElement();

            OpenRow(builder, 26);
            AddField(builder, 27, "Ship To", header.ShipTo);
            AddField(builder, 28, "Sold To", header.SoldTo);
            builder.CloseElement();

            OpenRow(builder, 29);
            AddField(builder, 30, "Start Date", FormatCustomerDate(header.CustomerStartDate));
            AddField(builder, 31, "End Date", FormatCustomerDate(header.CustomerCompleteDate));
            builder.CloseElement();
        }

        // The whole address block depends on ShipAddress1 being non-empty. Name and second line
        // are added only when present.
        if (header != null && !string.IsNullOrEmpty(header.ShipAddress1))
        {
            builder.AddMarkupContent(32, "<div class=\"row pt-3\"><div class=\"col-auto\"><h3>Drop Ship Address</h3></div></div>");
            OpenRow(builder, 33);
            if (!string.IsNullOrEmpty(header.ShipName))
            {
                AddAddressLine(builder, 34, header.ShipName);
            }
            if (!string.IsNullOrEmpty(header.ShipAddress1))
            {
                AddAddressLine(builder, 35, header.ShipAddress1);
            }
            if (!string.IsNullOrEmpty(header.ShipAddress2))
            {
                AddAddressLine(builder, 36, header.ShipAddress2);
            }
            // Always added once the block shows, even if some parts are empty, giving text like
            // "Town, ST 12345 US" or ", " with no data.
            AddAddressLine(builder, 37, $"{header.ShipCity}, {header.ShipStateRegion} {header.ShipPostalCode} {header.ShipCountry}");
            builder.CloseElement();
        }

        // Each table is emitted only when its collection has at least one entry, so an order
        // without lines shows no Materials heading.
        if (orderDetail.OrderLines.Count() > 0)
        {
            builder.AddMarkupContent(38, "<div class=\"row pt-3\"><div class=\"col-auto\"><h3>Materials</h3></div></div>");
            builder.OpenElement(39, "table");
            builder.AddAttribute(40, "class", "table table-striped");
            builder.AddMarkupContent(41, "<thead><tr><th scope=\"col\">Material #</th><th scope=\"col\">Size</th><th scope=\"col\">Value</th><th scope=\"col\">Quantity</th><th scope=\"col\">Sub Total</th><th scope=\"col\">Plant</th><th scope=\"col\">Ship Date</th><th scope=\"col\">Cart Line ID</th></tr></thead>");
            builder.OpenElement(42, "tbody");
            // Every row reuses sequences 43 to 51. Without keys, rows are matched by position when
            // the list changes.
            foreach (var line in orderDetail.OrderLines)
            {
                builder.OpenElement(43, "tr");
                AddCell(builder, 44, "th", line.ItemMaterialNumber);
                AddCell(builder, 45, "td", line.ItemSize);
                AddCell(builder, 46, "td", line.ItemValue);
                AddCell(builder, 47, "td", line.Quantity);
                AddCell(builder, 48, "td", line.LineSubTotal);
                AddCell(builder, 49, "td", line.Plant);
                // Formatted with the current culture's short date pattern, matching
                // FormatCustomerDate's output.
                AddCell(builder, 50, "td", line.ShipDate.ToShortDateString());
                AddCell(builder, 51, "td", line.CartDetailID);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        if (orderDetail.OrderLogos.Count() > 0)
        {
            builder.AddMarkupContent(52, "<div class=\"row pt-3\"><div class=\"col-auto\"><h3>Logos</h3></div></div>");
            builder.OpenElement(53, "table");
            builder.AddAttribute(54, "class", "table table-striped");
            builder.AddMarkupContent(55, "<thead><tr><th scope=\"col\">Material</th><th scope=\"col\">Field 1</th><th scope=\"col\">Field 2</th><th scope=\"col\">Notes</th><th scope=\"col\">Cart Line ID</th></tr></thead>");
            builder.OpenElement(56, "tbody");
            // Same layout as the materials table, with sequences 57 to 62 repeated for each logo.
            foreach (var logo in orderDetail.OrderLogos)
            {
                builder.OpenElement(57, "tr");
                AddCell(builder, 58, "th", logo.LogoMaterial);
                AddCell(builder, 59, "td", logo.LogoField1);
                AddCell(builder, 60, "td", logo.LogoField2);
                AddCell(builder, 61, "td", logo.Notes);
                AddCell(builder, 62, "td", logo.CartDetailID);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Leaves a row div open, and the caller must close it. The div and its class attribute both
    /// use the caller's sequence number.
    /// </summary>
    private static void OpenRow(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.CloseRegion();
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence, "class", "row");
    }

    /// <summary>
    /// The region lets the label and value frames use 0 to 3 whatever number the caller passes. The
    /// label is inserted as raw markup without encoding. The value goes through AddContent, so it
    /// is shown as text and a null value shows nothing.
    /// </summary>
    private static void AddField(RenderTreeBuilder builder, int sequence, string label, object value, string cssClass = "col")
    {
        builder.OpenRegion(sequence);
        builder.AddMarkupContent(0, $"<div class=\"col text-end\"><h3>{label}</h3></div>");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", cssClass);
        builder.AddContent(3, value);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Each address line is a full-width column inside the row opened by the caller.
    /// </summary>
    private static void AddAddressLine(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-12");
        builder.AddContent(2, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// The tag parameter lets the first cell of each row be a th header cell and the rest td. The
    /// value is added as encoded text content.
    /// </summary>
    private static void AddCell(RenderTreeBuilder builder, int sequence, string tag, object value)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, tag);
        builder.AddContent(1, value);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Expects exactly eight digits in year, month, day order, e.g. "19991231". Anything else is
    /// shown as given, with null shown as empty text. The output uses the current culture's short
    /// date pattern.
    /// </summary>
    private static string FormatCustomerDate(string value)
    {
        if (!DateTime.TryParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed))
        {
            return value ?? string.Empty;
        }
        return parsed.Date.ToShortDateString();
    }
    #endregion
}

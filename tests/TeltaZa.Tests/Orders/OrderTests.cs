using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using ApiServer.Store;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using TeltaZa.Client.Code;
using TeltaZa.Client.Pages.MyItems;
using TeltaZa.Client.Pages.MyItems.OrderDetails;
using TeltaZa.Shared.Enums.Orders;
using TeltaZa.Shared.Models.Orders;
using TeltaZa.Shared.OrderDetails.Models;
using TeltaZa.Tests.Client;
using TeltaZa.Tests.Server;
using MyOrdersPage = TeltaZa.Client.Pages.MyOrders.Index;
using Page = Bunit.IRenderedComponent<Blazored.Modal.CascadingBlazoredModal>;

namespace TeltaZa.Tests.Orders;

/// <summary>Order detail, Reorder All, My Orders and My Items through the client's pages, and the
/// order endpoints' rules, against the stand-in server's seeded orders.</summary>
public class OrderTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

    private static async Task<(ClientHarness ctx, AppState app)> SignedInAsync(string login)
    {
        var ctx = await ClientHarness.CreateAsync(login);
        var app = ctx.Services.GetRequiredService<AppState>();
        await app.Initialize();
        return (ctx, app);
    }

    private static Page Detail(ClientHarness ctx, string order) =>
        ctx.RenderPage<OrderDetailsPage>(new Dictionary<string, object?> { ["OrderNumber"] = order });

    private static void Act(Page page, Action act) => page.InvokeAsync(act).Wait();

    private static string[] OrderRows(Page page) => page.FindAll("tbody tr").Select(r => r.QuerySelector("td")!.TextContent.Trim()).ToArray();

    [Fact]
    public async Task OrderDetailShowsTheLinesSizesLogosAndCarrierLink()
    {
        var (ctx, _) = await SignedInAsync(ServerFactory.Customer);
        await using var _ctx = ctx;
        var page = Detail(ctx, "80001001");

        page.WaitForAssertion(() => Assert.Contains("MCD10010BLK400101", page.Markup), Wait);
        Assert.Contains("MRK01001WHT", page.Markup);
        Assert.Contains("NW-2041", page.Markup);
        Assert.Equal("api/Orders/Invoice?InvoiceNum=0090001001", page.Find("a[download]").GetAttribute("href"));
        var link = page.FindAll("a").First(a => a.TextContent == "1Z4A71F30312345678");
        Assert.Equal("https://wwwapps.ups.com/WebTracking/track?trackNums=1Z4A71F30312345678&track.x=Track", link.GetAttribute("href"));
        // The line's logo loads its picture from the stand-in.
        page.WaitForAssertion(() => Assert.StartsWith("data:image/png;base64", page.Find("img.img-thumbnail").GetAttribute("src")), Wait);
    }

    [Fact]
    public async Task ReorderAllCopiesEveryLineIntoTheCart()
    {
        var (ctx, app) = await SignedInAsync(ServerFactory.Customer);
        await using var _ctx = ctx;
        var page = Detail(ctx, "80001001");
        page.WaitForAssertion(() => Assert.Contains("Reorder All", page.Markup), Wait);

        Act(page, () => page.Find("button.reorderBtn").Click());

        page.WaitForAssertion(() => Assert.Equal(2, app.CartState.CartDisplays.Count), Wait);
        var lines = ctx.Server.Get<CartStore>().Find(app.CartState.CartID!.Value)!.Lines()
            .Select(l => (l.ItemMaterialNumber, l.ItemSize, l.Quantity)).OrderBy(l => l).ToList();
        var ordered = ctx.Server.Get<OrderStore>().FindOrder("80001001")!.Lines
            .SelectMany(l => l.Qty.Select(q => (l.MaterialColor, q.Key, q.Value))).OrderBy(l => l).ToList();
        Assert.Equal(ordered, lines.Select(l => (l.ItemMaterialNumber!, l.ItemSize!, l.Quantity)));
    }

    [Fact]
    public async Task MyOrdersLast60DaysLeavesOutTheExcludedStatus()
    {
        var (ctx, _) = await SignedInAsync(ServerFactory.Customer);
        await using var _ctx = ctx;
        var page = ctx.RenderPage<MyOrdersPage>();
        page.WaitForAssertion(() => Assert.Contains("80001003", OrderRows(page)), Wait);

        Act(page, () => page.Find("select").Change("Last 60 Days"));
        Act(page, () => page.FindAll("label.form-check").First(l => l.TextContent.Contains("Partially Shipped")).QuerySelector("input")!.Change(true));
        Act(page, () => page.Find("form").Submit());

        page.WaitForAssertion(() => Assert.Equal(new[] { "80001002" }, OrderRows(page)), Wait);
        Assert.Equal("/orderdetail/80001002", page.Find("tbody a").GetAttribute("href"));
    }

    [Fact]
    public async Task MyOrdersEndDateBeforeStartDateShowsTheMessageAndDoesNotSearch()
    {
        var (ctx, _) = await SignedInAsync(ServerFactory.Customer);
        await using var _ctx = ctx;
        var page = ctx.RenderPage<MyOrdersPage>();
        page.WaitForAssertion(() => Assert.Contains("80001001", OrderRows(page)), Wait);
        var listed = OrderRows(page);

        Act(page, () => page.Find("select").Change("Entered Between"));
        Act(page, () => page.FindAll("input[type=date]")[0].Change("2026-03-10"));
        Act(page, () => page.FindAll("input[type=date]")[1].Change("2026-03-01"));
        Act(page, () => page.Find("form").Submit());

        page.WaitForAssertion(() => Assert.Contains("The starting date must be before the ending date.", page.Markup), Wait);
        Assert.Contains("The ending date must be after the starting date.", page.Markup);
        Assert.Equal(listed, OrderRows(page));
    }

    [Fact]
    public async Task MyItemsAsTheRepListsTheChosenAccountsItemsWithTheirLogos()
    {
        var (ctx, _) = await SignedInAsync(ServerFactory.SalesRep);
        await using var _ctx = ctx;
        var page = ctx.RenderPage<MyItemsPage>();
        // The rep's first account is chosen and listed first.
        page.WaitForAssertion(() => Assert.Equal(6, page.FindAll("table.my-items > tbody > tr").Count), Wait);

        Act(page, () => page.FindAll(".select-search select").Last().Change("0000200200"));

        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("table.my-items > tbody > tr").Count), Wait);
        Assert.All(page.FindAll("table.my-items > tbody > tr"), r => Assert.Contains("80001004", r.TextContent));
        Assert.Contains("UOH40040BLK", page.Markup);
        Assert.Contains("Center Chest", page.Markup);
    }

    [Fact]
    public async Task OrdersAreSeenOnlyOnTheCallersAccounts()
    {
        await using var server = new ServerFactory();
        var customer = await server.SignedInClientAsync(ServerFactory.Customer);
        var rep = await server.SignedInClientAsync(ServerFactory.SalesRep);
        var all = new OrderSearchParameters { SearchPeriod = SearchPeriod.All };

        var mine = await (await customer.PostAsJsonAsync("/apis/orderhistory/Search", all)).Content.ReadFromJsonAsync<OrderSearchPage>();
        // The seeded cart order WX1005 has no SAP order yet and is listed by its reference.
        Assert.Equal(new[] { "0080001002", "0080001003", "0080001001", "0000001005" }, mine!.Orders.Select(o => o.OrderNumber));
        Assert.Equal(HttpStatusCode.NotFound, (await customer.GetAsync("/apis/orderhistory/OrderDetails/80001004")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await customer.GetAsync("/api/Orders/Invoice?InvoiceNum=0090001004")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await customer.GetAsync("/apis/orderhistory/MyItems?SAPNumber=0000200200")).StatusCode);
        var repOrders = await (await rep.PostAsJsonAsync("/apis/orderhistory/Search", all)).Content.ReadFromJsonAsync<OrderSearchPage>();
        Assert.Contains("0080001004", repOrders!.Orders.Select(o => o.OrderNumber));
    }

    [Fact]
    public async Task InvoiceIsAFileOfTheShippedLines()
    {
        await using var server = new ServerFactory();
        var customer = await server.SignedInClientAsync(ServerFactory.Customer);

        var response = await customer.GetAsync("/api/Orders/Invoice?InvoiceNum=0090001003");

        Assert.Equal("attachment", response.Content.Headers.ContentDisposition?.DispositionType);
        var text = await response.Content.ReadAsStringAsync();
        Assert.Contains("MQK20020NVY", text);
        Assert.DoesNotContain("MQK20020HGY", text); // not shipped yet
        Assert.Contains("Total 1296.00", text);
    }

    [Fact]
    public async Task ASubmittedCartIsFoundAsAReceivedOrderWithItsDetail()
    {
        await using var server = new ServerFactory();
        var customer = await server.SignedInClientAsync(ServerFactory.Customer);
        server.Get<OrderStore>().WebOrders.Add(new OrderDetail
        {
            OrderHeader = new ExtranetOrderHeader
            {
                ExtranetOrderReferenceNo = 1077, CartID = 9077, AccountID = 1003, DateSubmitted = DateTime.Now, SoldTo = "0000100100", ShipTo = "0000100100", PurchaseOrderNumber = "NEW-1",
            },
            OrderLines = new()
            {
                new() { ItemMaterialNumber = "MCD10010RED", ItemSize = "S", Quantity = 4, ItemValue = "24.00", Plant = "0010" },
                new() { ItemMaterialNumber = "MCD10010RED", ItemSize = "M", Quantity = 2, ItemValue = "24.00", Plant = "0010" },
            },
            OrderLogos = new(),
        });

        var found = await (await customer.PostAsJsonAsync("/apis/orderhistory/Search", new OrderSearchParameters { SearchText = "WX1077", SearchPeriod = SearchPeriod.Last60Days }))
            .Content.ReadFromJsonAsync<OrderSearchPage>();
        var order = Assert.Single(found!.Orders);
        Assert.Equal((TrackerStatus.Received, 6m), (order.TrackerStatus, order.Units));
        var detail = await customer.GetFromJsonAsync<DetailedOrder>("/apis/orderhistory/OrderDetails/" + order.OrderNumber.TrimStart('0'));
        Assert.Equal(new Dictionary<string, int> { ["S"] = 4, ["M"] = 2 }, Assert.Single(detail!.Details).QtyTable);
    }

    [Fact]
    public void SearchPeriodTravelsAsItsText()
    {
        var json = JsonSerializer.Serialize(new OrderSearchParameters { SearchPeriod = SearchPeriod.Last60Days });

        Assert.Contains("\"SearchPeriod\":\"Last 60 Days\"", json);
        Assert.True(JsonSerializer.Deserialize<OrderSearchParameters>(json)!.SearchPeriod == SearchPeriod.Last60Days);
        Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<OrderSearchParameters>("{\"SearchPeriod\":\"Someday\"}"));
    }
}

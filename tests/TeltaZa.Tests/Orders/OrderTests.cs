/*
 * Each test signs in through SignedInAsync, which calls AppState.Initialize before any page
 * renders, so the page and the test share an initialized AppState and its CartState. Detail
 * renders the order details page for one order number. OrderRows reads the first cell of each
 * listed order. The last test renders nothing and checks only how SearchPeriod serializes to JSON.
 */
using System.Text.Json;
using ApiServer.Store;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using TeltaZa.Client.Code;
using TeltaZa.Client.Pages.MyItems;
using TeltaZa.Client.Pages.MyItems.OrderDetails;
using TeltaZa.Shared.Models.Orders;
using TeltaZa.Tests.Client;
using TeltaZa.Tests.Server;
using MyOrdersPage = TeltaZa.Client.Pages.MyOrders.Index;
using Page = Bunit.IRenderedComponent<Blazored.Modal.CascadingBlazoredModal>;

namespace TeltaZa.Tests.Orders;

/// <summary>Order detail, Reorder All, My Orders and My Items through the client's pages, against
/// the stand-in server's seeded orders; a customer sees only the orders of its own accounts.</summary>
public class OrderTests
{
    private static async Task<(ClientHarness ctx, AppState app)> SignedInAsync(string login)
    {
        var ctx = await ClientHarness.CreateAsync(login);
        var app = ctx.Services.GetRequiredService<AppState>();
        await app.Initialize();
        return (ctx, app);
    }

    /// <summary>
    /// Renders a fresh details page each call. The test reads the first and second results
    /// separately.
    /// </summary>
    private static Page Detail(ClientHarness ctx, string order) =>
        ctx.RenderPage<OrderDetailsPage>(new Dictionary<string, object?> { ["OrderNumber"] = order });

    /// <summary>
    /// The first cell is trimmed because the order number in it may carry surrounding whitespace.
    /// </summary>
    private static string[] OrderRows(Page page) => page.FindAll("tbody tr").Select(r => r.QuerySelector("td")!.TextContent.Trim()).ToArray();

    [Fact]
    public async Task OrderDetailShowsTheLinesSizesLogosAndCarrierLinkOfOwnOrdersOnly()
    {
        var (ctx, _) = await SignedInAsync(ServerFactory.Customer);
        await using var _ctx = ctx;
        var page = Detail(ctx, "80001001");

        page.Until(() => Assert.Contains("MCD10010BLK400101", page.Markup));
        Assert.Contains("MRK01001WHT", page.Markup);
        Assert.Contains("NW-2041", page.Markup);
        // The download link points at the invoice endpoint with the invoice number as its query.
        Assert.Equal("api/Orders/Invoice?InvoiceNum=0090001001", page.Find("a[download]").GetAttribute("href"));
        var link = page.FindAll("a").First(a => a.TextContent == "1Z4A71F30312345678");
        // The tracking number links to the carrier's tracking page with that number filled in.
        Assert.Equal("https://wwwapps.ups.com/WebTracking/track?trackNums=1Z4A71F30312345678&track.x=Track", link.GetAttribute("href"));
        // The line's logo loads its picture from the stand-in.
        page.Until(() => Assert.StartsWith("data:image/png;base64", page.Find("img.img-thumbnail").GetAttribute("src")));

        // 80001004 is Maple Promo's order.
        var other = Detail(ctx, "80001004");
        // The other account's order fails to load, and none of its lines leak into the markup.
        other.Until(() => Assert.Contains("An error occured while loading order details.", other.Markup));
        Assert.DoesNotContain("UOH40040BLK", other.Markup);
    }

    [Fact]
    public async Task ReorderAllCopiesEveryLineIntoTheCart()
    {
        var (ctx, app) = await SignedInAsync(ServerFactory.Customer);
        await using var _ctx = ctx;
        var page = Detail(ctx, "80001001");
        page.Until(() => Assert.Contains("Reorder All", page.Markup));

        page.Act(() => page.Find("button.reorderBtn").Click());

        page.Until(() => Assert.Equal(2, app.CartState.CartDisplays.Count));
        // Cart lines are reduced to (material, size, quantity) and sorted, so the comparison
        // ignores line order.
        var lines = ctx.Server.Get<CartStore>().Find(app.CartState.CartID!.Value)!.Lines()
            .Select(l => (l.ItemMaterialNumber, l.ItemSize, l.Quantity)).OrderBy(l => l).ToList();
        // Each order line's Qty maps size to quantity, and each entry becomes one expected cart
        // line.
        var ordered = ctx.Server.Get<OrderStore>().FindOrder("80001001")!.Lines
            .SelectMany(l => l.Qty.Select(q => (l.MaterialColor, q.Key, q.Value))).OrderBy(l => l).ToList();
        // The ! drops the nullability of the cart's fields so the two tuple lists can be compared.
        Assert.Equal(ordered, lines.Select(l => (l.ItemMaterialNumber!, l.ItemSize!, l.Quantity)));
    }

    [Fact]
    public async Task MyOrdersListsOnlyOwnOrdersAndLast60DaysLeavesOutTheExcludedStatus()
    {
        var (ctx, _) = await SignedInAsync(ServerFactory.Customer);
        await using var _ctx = ctx;
        var page = ctx.RenderPage<MyOrdersPage>();
        page.Until(() => page.Find("table"));

        // Not Maple Promo's 80001004; the seeded cart order WX1005, not in SAP yet, by its reference.
        page.Act(() => page.Find("select").Change("All"));
        page.Act(() => page.Find("form").Submit());
        // All periods show the three own SAP orders and, last, the cart order under its number
        // 1005.
        page.Until(() => Assert.Equal(new[] { "80001002", "80001003", "80001001", "1005" }, OrderRows(page)));

        page.Act(() => page.Find("select").Change("Last 60 Days"));
        // Ticking Partially Shipped excludes that status, leaving only 80001002 within the last 60
        // days.
        page.Act(() => page.FindAll("label.form-check").First(l => l.TextContent.Contains("Partially Shipped")).QuerySelector("input")!.Change(true));
        page.Act(() => page.Find("form").Submit());

        page.Until(() => Assert.Equal(new[] { "80001002" }, OrderRows(page)));
        // Each row links to its order's details page.
        Assert.Equal("/orderdetail/80001002", page.Find("tbody a").GetAttribute("href"));
    }

    [Fact]
    public async Task MyOrdersEndDateBeforeStartDateShowsTheMessageAndDoesNotSearch()
    {
        var (ctx, _) = await SignedInAsync(ServerFactory.Customer);
        await using var _ctx = ctx;
        var page = ctx.RenderPage<MyOrdersPage>();
        page.Until(() => page.Find("table"));
        var listed = OrderRows(page);

        page.Act(() => page.Find("select").Change("Entered Between"));
        page.Act(() => page.FindAll("input[type=date]")[0].Change("2026-03-10"));
        // The end date falls before the start date, which the form must reject.
        page.Act(() => page.FindAll("input[type=date]")[1].Change("2026-03-01"));
        page.Act(() => page.Find("form").Submit());

        page.Until(() => Assert.Contains("The starting date must be before the ending date.", page.Markup));
        Assert.Contains("The ending date must be after the starting date.", page.Markup);
        // No search runs, so the listed orders stay the ones shown before the submit.
        Assert.Equal(listed, OrderRows(page));
    }

    [Fact]
    public async Task MyItemsAsTheRepListsTheChosenAccountsItemsWithTheirLogos()
    {
        var (ctx, _) = await SignedInAsync(ServerFactory.SalesRep);
        await using var _ctx = ctx;
        var page = ctx.RenderPage<MyItemsPage>();
        // The rep's first account is chosen and listed first.
        page.Until(() => Assert.Equal(6, page.FindAll("table.my-items > tbody > tr").Count));

        // The last select in the search box picks the rep's account 0000200200, replacing the
        // first account's six rows.
        page.Act(() => page.FindAll(".select-search select").Last().Change("0000200200"));

        page.Until(() => Assert.Equal(2, page.FindAll("table.my-items > tbody > tr").Count));
        // All of that account's items come from order 80001004 and show their logo placement.
        Assert.All(page.FindAll("table.my-items > tbody > tr"), r => Assert.Contains("80001004", r.TextContent));
        Assert.Contains("UOH40040BLK", page.Markup);
        Assert.Contains("Center Chest", page.Markup);
    }

    [Fact]
    public void SearchPeriodTravelsAsItsText()
    {
        var json = JsonSerializer.Serialize(new OrderSearchParameters { SearchPeriod = SearchPeriod.Last60Days });

        // SearchPeriod is written as its display text, not as a number.
        Assert.Contains("\"SearchPeriod\":\"Last 60 Days\"", json);
        Assert.True(JsonSerializer.Deserialize<OrderSearchParameters>(json)!.SearchPeriod == SearchPeriod.Last60Days);
        // Text that matches no period fails deserialization instead of falling back to a default.
        Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<OrderSearchParameters>("{\"SearchPeriod\":\"Someday\"}"));
    }
}

using System.Net.Http.Json;
using ApiServer.Store;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using TeltaZa.Client.Code;
using TeltaZa.Client.Models;
using TeltaZa.Client.Pages;
using TeltaZa.Client.Shared.Cart;
using TeltaZa.Shared.Models.Cart;
using TeltaZa.Tests.Client;
using TeltaZa.Tests.Server;

namespace TeltaZa.Tests.Cart;

/// <summary>The cart jobs through the client's own components, against the stand-in server.</summary>
public class CartPageTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

    private static async Task<(ClientHarness ctx, AppState app)> SignedInAsync(string login)
    {
        var ctx = await ClientHarness.CreateAsync(login);
        var app = ctx.Services.GetRequiredService<AppState>();
        await app.Initialize();
        return (ctx, app);
    }

    private static void Click(IRenderedComponent<Blazored.Modal.CascadingBlazoredModal> page, string text) =>
        page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Trim() == text).Click()).Wait();

    private static void Enter(IRenderedComponent<Blazored.Modal.CascadingBlazoredModal> page, string selector, int index, string value) =>
        page.InvokeAsync(() => page.FindAll(selector)[index].Input(value)).Wait();

    [Fact]
    public async Task AddToCartSavesTheQuantitiesAndCapsThemAtStock()
    {
        var (ctx, app) = await SignedInAsync(ServerFactory.Customer);
        await using var _ = ctx;
        ctx.JSInterop.Setup<int>("browserResize.getInnerWidth").SetResult(1280);
        var page = ctx.RenderPage<AddToCartComponent>(new Dictionary<string, object?>
        {
            ["Params"] = new AddToCartParameters { CartId = app.CartState.CartID, MaterialColor = "MCD10010RED", Logos = "[]", ShowColorDropDown = false },
        });
        page.WaitForAssertion(() => Assert.Contains("Sport Red", page.Markup), Wait);
        // Sizes that only arrive later are laid out too.
        Assert.Equal(new[] { "Total", "S", "M", "L", "XL", "XXL", "XXXL" }, page.Find("thead").QuerySelectorAll("th").Skip(1).Select(th => th.TextContent));

        // Renton holds 60 of size S (10 now, 50 incoming): 61 is refused and flagged, nothing is saved.
        Enter(page, "input.form-control-sm", 0, "61");
        Click(page, "Add To Cart");
        page.WaitForAssertion(() => Assert.Contains("is-invalid", page.FindAll("input.form-control-sm")[0].ClassName), Wait);
        Assert.Empty(ctx.Server.Get<CartStore>().Find(app.CartState.CartID!.Value)!.Displays);

        Enter(page, "input.form-control-sm", 0, "4");
        Enter(page, "input.form-control-sm", 1, "2");
        Click(page, "Add To Cart");
        page.WaitForAssertion(() => Assert.Equal(6, app.CartState.CartDisplays.Single().TotalUnits), Wait);
        var stored = ctx.Server.Get<CartStore>().Find(app.CartState.CartID!.Value)!;
        Assert.Equal(new[] { ("S", 4), ("M", 2) }, stored.Lines().Select(l => (l.ItemSize!, l.Quantity)));
        Assert.Equal(6, await app.CartState.GetCartCount());
    }

    [Fact]
    public async Task QuickAddOfTwoColoursPutsBothInTheCart()
    {
        var (ctx, app) = await SignedInAsync(ServerFactory.Customer);
        await using var _ = ctx;
        var page = ctx.RenderPage<QuickAddComponent>();
        page.WaitForElement(".qaSearch input", Wait);
        page.InvokeAsync(() => page.Find(".qaSearch input").Change("LCD10010")).Wait();
        page.InvokeAsync(() => page.Find("#button-addon2").Click()).Wait();
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".qaItem").Count), Wait);
        for (var i = 0; i < 2; i++) page.InvokeAsync(() => page.FindAll(".qaItem")[i].Click()).Wait();
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".qaSelected").Count), Wait);
        Click(page, "Add (2) Items  To Cart");

        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("button").Count(b => b.TextContent == "Add To Cart")), Wait);
        Enter(page, "input.form-control-sm:not([disabled])", 0, "3");
        Click(page, "Add To Cart");
        page.WaitForAssertion(() => Assert.Single(page.FindAll("button"), b => b.TextContent == "Add To Cart"), Wait);
        Assert.Single(app.CartState.CartDisplays);
        Enter(page, "input.form-control-sm:not([disabled])", 0, "2");
        Click(page, "Add To Cart");
        page.WaitForAssertion(() => Assert.Equal(new[] { "BLK", "WHT" }, app.CartState.CartDisplays.Select(d => d.Color).OrderBy(c => c)), Wait);
        page.WaitForElement(".qaSearch input", Wait);
    }

    [Fact]
    public async Task TheRepPicksMainAndLocalAccountAndTheCartHeaderKeepsThem()
    {
        var (ctx, app) = await SignedInAsync(ServerFactory.SalesRep);
        await using var _ = ctx;
        var page = ctx.RenderPage<TeltaZa.Client.Pages.Cart>();
        var header = () => ctx.Server.Get<CartStore>().Find(app.CartState.CartID!.Value)!.Header;
        page.WaitForAssertion(() => Assert.Equal(("0000100100", "0000100100"), (header().SoldTo, header().ShipTo)), Wait);
        Assert.Equal("Northwind Screen Works, 100 Harbor Way, Seattle, WA, 98101, US", string.Join(", ",
            new[] { header().ShipName, header().ShipAddress1, header().ShipCity, header().ShipStateRegion, header().ShipPostalCode, header().ShipCountry }));

        // Step 1 without items passes; step 2 shows why it can't go on.
        Click(page, "Continue");
        page.WaitForAssertion(() => Assert.Contains("show", page.Find("#collapseStep2").ClassName), Wait);
        Assert.Equal(new[] { "Cart is empty." }, await app.CartState.VerifyCartCanSubmit(2));
    }

    [Fact]
    public async Task SubmittingOnAccountPlacesTheOrderAndTheSummaryShowsItsLines()
    {
        var (ctx, app) = await SignedInAsync(ServerFactory.Customer);
        await using var _ = ctx;
        var cartId = app.CartState.CartID!.Value;
        await app.CartState.SaveCartDisplay(new CartDisplay { Material = "MCD10010", Color = "BLK", NewQtyTable = { "MCD10010BLK_M_0010_5", "MCD10010BLK_L_0020_3" } });
        app.CartState.CartHeader.SoldTo = app.CartState.CartHeader.ShipTo = "0000100100";
        app.CartState.CartHeader.ShipViaCode = "UG";
        app.CartState.CartHeader.FreightOptionKey = 2;
        app.CartState.CartHeader.PaymentTerms = "OA";
        await app.CartState.UpdateCartHeader();

        var page = ctx.RenderPage<OrderSummary>();
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".order-lines tbody tr").Count), Wait);
        Assert.Equal("MCD10010BLK M Seattle, WA 5 24.00 120.00", string.Join(" ", page.FindAll(".order-lines tbody tr")[0].Children.Select(c => c.TextContent)));
        Assert.Contains("192.00", page.Find(".order-header").TextContent);
        var order = ctx.Server.Get<OrderStore>().FindWebOrder(cartId)!;
        Assert.Equal(8, order.OrderLines.Sum(l => l.Quantity));
        page.WaitForAssertion(() => Assert.NotEqual(cartId, app.CartState.CartID), Wait);
    }
}

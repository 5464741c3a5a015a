using AngleSharp.Dom;
using ApiServer.Store;
using Blazored.Modal;
using Bunit;
using Microsoft.AspNetCore.Components;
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
    /// <summary>
    /// Initialize has to finish before any test reads app.CartState.CartID; Stored dereferences
    /// CartID!.Value and throws when the client has no cart.
    /// </summary>
    private static async Task<(ClientHarness ctx, AppState app)> SignedInAsync(string login)
    {
        var ctx = await ClientHarness.CreateAsync(login);
        var app = ctx.Services.GetRequiredService<AppState>();
        await app.Initialize();
        return (ctx, app);
    }

    /// <summary>The stand-in server's record of the client's current cart.</summary>
    private static CartRecord Stored(ClientHarness ctx, AppState app) => ctx.Server.Get<CartStore>().Find(app.CartState.CartID!.Value)!;

    /// <summary>The first enabled button of that text.</summary>
    private static IElement Button(IRenderedComponent<CascadingBlazoredModal> page, string text) =>
        page.FindAll("button").First(b => b.TextContent.Trim() == text && !b.HasAttribute("disabled"));

    /// <summary>The customer's cart page, through steps 1 and 2 to the shipping step.</summary>
    private static async Task<IRenderedComponent<CascadingBlazoredModal>> ToShippingStepAsync(ClientHarness ctx, AppState app)
    {
        // The caller must have put at least one line in the cart beforehand; each test that uses
        // this helper saves a display first.
        var page = ctx.RenderPage<TeltaZa.Client.Pages.Cart>();
        // Continue is enabled once the local account is chosen, before the main account is set.
        page.Until(() => Assert.Equal("0000100100", app.CartState.CartHeader.SoldTo));
        // Button takes only enabled buttons, so clicking before the wait above has passed would
        // make First throw instead of clicking a disabled Continue.
        await page.ActAsync(() => Button(page, "Continue").ClickAsync(new()));
        // Step 2 to step 3; the wait below confirms that the shipping step's panel has opened.
        await page.ActAsync(() => Button(page, "Continue to Shipping").ClickAsync(new()));
        page.Until(() => Assert.Contains("show", page.Find("#collapseStep3").ClassName));
        return page;
    }

    /// <summary>Pre-paid UPS Ground, confirmed, then on to the payment step (when the cart passes its checks).</summary>
    private static async Task ToPaymentStepAsync(IRenderedComponent<CascadingBlazoredModal> page, bool passes = true)
    {
        // Chooses pre-paid freight, then option value 2 in the Freight Options card; Confirm must
        // be clicked before Continue to Payment.
        page.Act(() => page.Find("#pre-pay-freight").Click());
        page.Act(() => page.Find(".card:contains('Freight Options') select").Change("2"));
        await page.ActAsync(() => Button(page, "Confirm").ClickAsync(new()));
        await page.ActAsync(() => Button(page, "Continue to Payment").ClickAsync(new()));
        // With passes false the caller checks for itself that the page stays on the shipping step.
        if (passes) page.Until(() => Assert.Contains("show", page.Find("#collapseStep4").ClassName));
    }

    [Fact]
    public async Task AddToCartSavesTheQuantitiesAndCapsThemAtStock()
    {
        var (ctx, app) = await SignedInAsync(ServerFactory.Customer);
        await using var _ = ctx;
        // The component asks the browser's width through JS interop, and bUnit's strict interop
        // throws on a call that has no setup, so each test that renders it sets 1280.
        ctx.JSInterop.Setup<int>("browserResize.getInnerWidth").SetResult(1280);
        var page = ctx.RenderPage<AddToCartComponent>(new Dictionary<string, object?>
        {
            ["Params"] = new AddToCartParameters { CartId = app.CartState.CartID, MaterialColor = "MCD10010RED", Logos = "[]", ShowColorDropDown = false },
        });
        // The colour name shows once the style data has loaded; the size columns are read only
        // after this point.
        page.Until(() => Assert.Contains("Sport Red", page.Markup));
        // Sizes that only arrive later are laid out too.
        Assert.Equal(new[] { "Total", "S", "M", "L", "XL", "XXL", "XXXL" }, page.Find("thead").QuerySelectorAll("th").Skip(1).Select(th => th.TextContent));

        // Renton holds 60 of size S (10 now, 50 incoming): 61 is refused and flagged, nothing is saved.
        page.Act(() => page.FindAll("input.form-control-sm")[0].Input("61"));
        page.Act(() => Button(page, "Add To Cart").Click());
        // 61 is one more than Renton's 60 for size S, so the field is marked invalid and the empty
        // store shows that nothing was saved.
        page.Until(() => Assert.Contains("is-invalid", page.FindAll("input.form-control-sm")[0].ClassName));
        Assert.Empty(Stored(ctx, app).Displays);

        page.Act(() => page.FindAll("input.form-control-sm")[0].Input("4"));
        page.Act(() => page.FindAll("input.form-control-sm")[1].Input("2"));
        page.Act(() => Button(page, "Add To Cart").Click());
        // 4 of S plus 2 of M gives 6 units on the cart's one display.
        page.Until(() => Assert.Equal(6, app.CartState.CartDisplays.Single().TotalUnits));
        var stored = Stored(ctx, app);
        // The stored lines keep each size with its own quantity, in entry order.
        Assert.Equal(new[] { ("S", 4), ("M", 2) }, stored.Lines().Select(l => (l.ItemSize!, l.Quantity)));
        Assert.Equal(6, await app.CartState.GetCartCount());
    }

    [Fact]
    public async Task ABasicsSizeVariantAddsToOneLineWithEverySize()
    {
        var (ctx, app) = await SignedInAsync(ServerFactory.Customer);
        await using var _ = ctx;
        // The first pass saves 2 units and the second 3. Each pass still finds a single display,
        // whose total is the latest quantity (3, not 5).
        ctx.JSInterop.Setup<int>("browserResize.getInnerWidth").SetResult(1280);
        // The card and the product page send the search result's material, size variant 1.
        foreach (var qty in new[] { "2", "3" })
        {
            var page = ctx.RenderPage<AddToCartComponent>(new Dictionary<string, object?>
            {
                ["Params"] = new AddToCartParameters { CartId = app.CartState.CartID, MaterialColor = "MRK01001BLK", Logos = "[]", ShowColorDropDown = false },
            });
            page.Until(() => Assert.Equal(new[] { "Total", "S", "M", "L", "XL", "XXL", "XXXL", "4XL", "5XL" },
                page.Find("thead").QuerySelectorAll("th").Skip(1).Select(th => th.TextContent)));
            page.Act(() => page.FindAll("input.form-control-sm")[0].Input(qty));
            page.Act(() => Button(page, "Add To Cart").Click());
            page.Until(() => Assert.Equal(int.Parse(qty), Assert.Single(app.CartState.CartDisplays).TotalUnits));
        }
        // The material sent was MRK01001; the display is stored under MRK01000.
        Assert.Equal("MRK01000", app.CartState.CartDisplays.Single().Material);
    }

    [Fact]
    public async Task ARepOnTheCanadianAccountAddsFromTheProductPageAtItsCADPrice()
    {
        var (ctx, app) = await SignedInAsync(ServerFactory.SalesRep);
        await using var _ = ctx;
        ctx.JSInterop.Setup<int>("browserResize.getInnerWidth").SetResult(1280);
        // The US account's cart is kept so the test can see the account change switch the client
        // to a different cart.
        var usCart = app.CartState.CartID;
        var page = ctx.RenderPage<ProductPage>(new Dictionary<string, object?> { ["Product"] = "MQK20020NVY" });
        page.Until(() => Assert.Equal("$36.00", page.Find(".sale-price").TextContent));
        page.Act(() => page.Find("select.customer-account").Change("0000200200"));
        page.Until(() => Assert.NotEqual(usCart, app.CartState.CartID));
        // The same product's price changes from $36.00 to CAD $46.50 once the Canadian account is
        // chosen.
        page.Until(() => Assert.Equal("CAD $46.50", page.Find(".sale-price").TextContent));

        page.Act(() => page.Find(".cart-btn").Click());
        page.Until(() => Assert.Contains("CAD $46.50", page.Find(".flex-fill:contains('Per Unit')").TextContent));
        page.Act(() => page.FindAll("input.form-control-sm")[0].Input("2"));
        page.Act(() => Button(page, "Add To Cart").Click());
        page.Until(() => Assert.Single(app.CartState.CartDisplays));

        // The cart page makes the chosen account the cart's main account, whose prices stay.
        var cart = ctx.RenderPage<TeltaZa.Client.Pages.Cart>();
        // Rendering the cart page is enough to make the chosen account the stored cart's sold-to.
        cart.Until(() => Assert.Equal("0000200200", Stored(ctx, app).Header.SoldTo));
        // 2 units at CAD 46.50 give 93.00, showing the Canadian price survived the switch of main
        // account.
        Assert.Equal(93.00m, await app.CartState.GetCartDisplayTotalPriceAsync(app.CartState.CartID, app.CartState.CartDisplays[0].CartDisplayID, default));
    }

    [Fact]
    public async Task QuickAddOfTwoColoursPutsBothInTheCart()
    {
        var (ctx, app) = await SignedInAsync(ServerFactory.Customer);
        await using var _ = ctx;
        var page = ctx.RenderPage<QuickAddComponent>();
        page.WaitForElement(".qaSearch input", PageSteps.Wait);
        page.Act(() => page.Find(".qaSearch input").Change("LCD10010"));
        page.Act(() => page.Find("#button-addon2").Click());
        // LCD10010 finds two items, one for each colour; both are selected before the combined
        // add.
        page.Until(() => Assert.Equal(2, page.FindAll(".qaItem").Count));
        for (var i = 0; i < 2; i++) page.Act(() => page.FindAll(".qaItem")[i].Click());
        page.Until(() => Assert.Equal(2, page.FindAll(".qaSelected").Count));
        // The button text must match exactly, including its double space.
        page.Act(() => Button(page, "Add (2) Items  To Cart").Click());

        // One add form is shown for each selected item; each successful add removes its form.
        page.Until(() => Assert.Equal(2, page.FindAll("button").Count(b => b.TextContent == "Add To Cart")));
        // Only enabled quantity inputs are counted, so index 0 is the first size field of the form
        // still on screen.
        page.Act(() => page.FindAll("input.form-control-sm:not([disabled])")[0].Input("3"));
        page.Act(() => Button(page, "Add To Cart").Click());
        page.Until(() => Assert.Single(page.FindAll("button"), b => b.TextContent == "Add To Cart"));
        Assert.Single(app.CartState.CartDisplays);
        page.Act(() => page.FindAll("input.form-control-sm:not([disabled])")[0].Input("2"));
        page.Act(() => Button(page, "Add To Cart").Click());
        page.Until(() => Assert.Equal(new[] { "BLK", "WHT" }, app.CartState.CartDisplays.Select(d => d.Color).OrderBy(c => c)));
        // Once both forms are gone, the search box is shown again.
        page.WaitForElement(".qaSearch input", PageSteps.Wait);
    }

    [Fact]
    public async Task TheRepPicksMainAndLocalAccountAndTheCartHeaderKeepsThem()
    {
        var (ctx, app) = await SignedInAsync(ServerFactory.SalesRep);
        await using var _ = ctx;
        var page = ctx.RenderPage<TeltaZa.Client.Pages.Cart>();
        var header = () => Stored(ctx, app).Header;
        // Builds a selector for the select inside the .select-search element next to a label with
        // that text.
        Func<string, string> select = label => $"label:contains('{label}') ~ .select-search select";
        page.Until(() => Assert.Equal(("0000100100", "0000100100"), (header().SoldTo, header().ShipTo)));

        // Finding the option first makes the test fail when the choice is not offered; the change
        // is then made on its parent select.
        page.Act(() => page.Find(select("Sales Representative") + " option[value='0000900001']").ParentElement!.Change("0000900001"));
        page.Act(() => page.Find(select("Main Account") + " option[value='0000200200']").ParentElement!.Change("0000200200"));
        // The main account's own local account comes first.
        page.Until(() => Assert.Equal(("0000200200", "0000200200"), (header().SoldTo, header().ShipTo)));
        page.Act(() => page.Find(select("Local Account") + " option[value='0000200201']").ParentElement!.Change("0000200201"));

        page.Until(() => Assert.Equal(("0000200200", "0000200201"), (header().SoldTo, header().ShipTo)));
        // The ship-to name and address fields are joined with commas, so every one of them must
        // come from the local account 0000200201.
        page.Until(() => Assert.Equal("Maple Promo Ltd - Store 2, 9 Front St, Mississauga, ON, L5B 2C9, CA", string.Join(", ",
            new[] { header().ShipName, header().ShipAddress1, header().ShipCity, header().ShipStateRegion, header().ShipPostalCode, header().ShipCountry })));
        page.Act(() => Button(page, "Continue").Click());
        page.Until(() => Assert.Contains("show", page.Find("#collapseStep2").ClassName));
    }

    [Fact]
    public async Task StepOneSummaryShowsTheChosenStartDateAndPO()
    {
        var (ctx, app) = await SignedInAsync(ServerFactory.Customer);
        await using var _ = ctx;
        await app.CartState.SaveCartDisplay(new CartDisplay { Material = "MCD10010", Color = "BLK", NewQtyTable = { "MCD10010BLK_M_0010_5" } });
        var page = ctx.RenderPage<TeltaZa.Client.Pages.Cart>();
        // The page has stored the local account and loaded its summary, and its sold-to choice has saved
        // the header (distribution 01): the last header write of its start, which could land after the date.
        var header = () => Stored(ctx, app).Header;
        // All three must hold before the date is typed, so that the page's start-up header save
        // cannot overwrite it.
        page.Until(() => Assert.Equal(("0000100100", true, "01"), (header().ShipTo, app.CartState.CartPagePricingParametersLoaded, header().DistributionValue)));
        var start = DateTime.Today.AddDays(12);
        // Date inputs carry their value as yyyy-MM-dd; the summary then shows it in the current
        // culture's short format.
        await page.ActAsync(() => page.Find("input.start-date").ChangeAsync(new() { Value = start.ToString("yyyy-MM-dd") }));
        page.Act(() => page.Find("input[maxlength='20']").Change("CUST-PO-1"));
        await page.ActAsync(() => Button(page, "Continue").ClickAsync(new()));

        page.Until(() => Assert.Contains("CUST-PO-1", page.Find(".col-auto:contains('PO #:')").TextContent));
        Assert.Contains(start.ToShortDateString(), page.Find(".col-auto:contains('Start Date:')").TextContent);
    }

    [Fact]
    public async Task AnotherOrderStatusEmailTypedTheSameInBothFieldsIsSavedToTheCart()
    {
        var (ctx, app) = await SignedInAsync(ServerFactory.Customer);
        await using var _ = ctx;
        var page = ctx.RenderPage<TeltaZa.Client.Pages.Cart>();
        var header = () => Stored(ctx, app).Header;
        page.Until(() => Assert.Equal(("0000100100", "01"), (header().ShipTo, header().DistributionValue)));
        page.Act(() => Button(page, "Add Another Email").Click());
        // Typed, without leaving the fields.
        page.Act(() => page.Find("label:contains('Email Addreess') + input").Input("buyer@example.com"));
        page.Act(() => page.Find("label:contains('Veryify Email') + input").Input("buyer@example.com"));
        page.Act(() => Button(page, "Save").Click());
        // The e-mail's own header save is not awaited; the PO number's, awaited, writes the same header.
        await page.ActAsync(() => page.Find("input[maxlength='20']").ChangeAsync(new() { Value = "CUST-PO-2" }));
        // The new address is appended after a semicolon to whatever confirmation list the header
        // already held.
        Assert.EndsWith(";buyer@example.com", header().ConfirmationEmails);
    }

    [Fact]
    public async Task WithTheShipToInPuertoRicoAChosenSuggestionForAUSAddressKeepsItsCountryAndCompletesTheEdit()
    {
        var (ctx, app) = await SignedInAsync(ServerFactory.Customer);
        await using var _ = ctx;
        // The object comes from the server's store, so changing its fields moves the ship-to for
        // every later request.
        var shipTo = ctx.Server.Get<CoreStore>().SAPAccounts.Single(a => a.SAPNumber == "0000100100");
        (shipTo.City, shipTo.State, shipTo.PostalCode, shipTo.CountryCode) = ("San Juan", "PR", "00901", "PR");
        // The focus enters the address card (Continue to Payment waits for the edit) and stays there while
        // typing; the card is on screen, so the address is validated.
        ctx.JSInterop.Setup<bool>("isChildFocused", _ => true).SetResult(true);
        ctx.JSInterop.Setup<bool>("isElementVisible", _ => true).SetResult(true);
        await app.CartState.SaveCartDisplay(new CartDisplay { Material = "MCD10010", Color = "BLK", NewQtyTable = { "MCD10010BLK_M_0010_5" } });
        var page = await ToShippingStepAsync(ctx, app);
        // Returns the i-th element after that label in step 3's address editor; Address has two,
        // so index 1 is the second street line.
        var field = (string label, int i) => page.FindAll($"#collapseStep3 .start-n15 label:contains('{label}') ~ *")[i];
        page.Act(() => field("Country", 0).FocusIn());
        page.Act(() => field("Country", 0).Input("US"));
        page.Act(() => field("Country", 0).Change("US"));
        page.Act(() => field("State", 0).Input("WA"));
        // The street in the second line, the city in lower case: the suggestion is the same address.
        page.Act(() => field("Address", 0).Change(""));
        page.Act(() => field("Address", 1).Change("100 Harbor Way"));
        page.Act(() => field("City", 0).Change("seattle"));
        page.Act(() => field("Zip", 0).Change("98101"));
        // Enter in the Zip field brings up the address suggestions, and the second one is chosen.
        page.Act(() => field("Zip", 0).KeyUp(Key.Enter));
        await page.ActAsync(() => page.FindAll(".address-suggestion")[1].ClickAsync(new()));

        // The stored ship-to country must follow the chosen suggestion, and Continue to Payment
        // must be enabled again once the edit is done.
        page.Until(() => Assert.Equal(("US", false), (Stored(ctx, app).Header.ShipCountry, page.Find("button:contains('Continue to Payment')").HasAttribute("disabled"))));
    }

    [Fact]
    public async Task SubmittingOnAccountPlacesTheOrderAndTheSummaryShowsItsLines()
    {
        var (ctx, app) = await SignedInAsync(ServerFactory.Customer);
        await using var _ = ctx;
        var cartId = app.CartState.CartID!.Value;
        // Each entry reads as material and colour, size, stock key and quantity: the summary below
        // shows 0010 as Seattle and 0020 as Cincinnati.
        await app.CartState.SaveCartDisplay(new CartDisplay { Material = "MCD10010", Color = "BLK", NewQtyTable = { "MCD10010BLK_M_0010_5", "MCD10010BLK_L_0020_3" } });
        var page = await ToShippingStepAsync(ctx, app);
        // The customer's order types.
        page.Until(() => Assert.Equal(new[] { "001 Standard Order" }, page.FindAll("#collapseStep3 select.form-control option").Select(o => o.TextContent)));
        // Cincinnati has sold all but one L meanwhile: the server's check holds the cart at the shipping step.
        var cincinnati = ctx.Server.Get<CatalogStore>().FindStyle("MCD10010")!.Colors[0].Stock["0020"];
        // Index 2 of the 0020 stock list is the L count the check reads; it is saved so the seeded
        // value can be put back once the refusal has been checked.
        var seeded = cincinnati[2];
        cincinnati[2] = 1;
        await ToPaymentStepAsync(page, passes: false);
        // 3 L are ordered against 1 now available, so the server names the line and the page keeps
        // step 4 closed.
        page.Until(() => Assert.Contains("MCD10010BLK size L: 3 ordered, 1 available at Cincinnati, OH.", page.Markup));
        Assert.DoesNotContain("show", page.Find("#collapseStep4").ClassName);
        cincinnati[2] = seeded;
        // With stock restored, the same click passes the check.
        await page.ActAsync(() => Button(page, "Continue to Payment").ClickAsync(new()));
        page.Until(() => Assert.Contains("show", page.Find("#collapseStep4").ClassName));
        await page.ActAsync(() => page.Find("#on-account-payment").ChangeAsync(new()));
        await page.ActAsync(() => Button(page, "Submit").ClickAsync(new()));

        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        Assert.EndsWith("/OrderSummary", navigation.Uri);
        var summary = ctx.RenderPage<OrderSummary>();
        // 5 × 24.00 = 120.00 and 3 × 24.00 = 72.00; together they give the 192.00 in the header.
        summary.Until(() => Assert.Equal(new[] { "MCD10010BLK M Seattle, WA 5 24.00 120.00", "MCD10010BLK L Cincinnati, OH 3 24.00 72.00" },
            summary.FindAll(".order-lines tbody tr").Select(r => string.Join(" ", r.Children.Select(c => c.TextContent)))));
        Assert.Contains("192.00", summary.Find(".order-header").TextContent);
        var order = ctx.Server.Get<OrderStore>().FindWebOrder(cartId)!.OrderHeader;
        // On-account payment gives terms OA, and the freight chosen in ToPaymentStepAsync is
        // stored as ship-via UG.
        Assert.Equal(("OA", "UG", "0000100100"), (order.PaymentTerms, order.ShipViaCode, order.SoldTo));
        // Once the order is placed, the client moves on to a new cart.
        summary.Until(() => Assert.NotEqual(cartId, app.CartState.CartID));
    }

    [Fact]
    public async Task APromoCodeAppliesWithinItsRulesAndItsFreightIsChosen()
    {
        var (ctx, app) = await SignedInAsync(ServerFactory.Customer);
        await using var _ = ctx;
        await app.CartState.SaveCartDisplay(new CartDisplay { Material = "MCD10010", Color = "BLK", NewQtyTable = { "MCD10010BLK_M_0010_12" } });
        var page = await ToShippingStepAsync(ctx, app);
        var promo = () => page.Find("#collapseStep3 .input-group");

        page.Act(() => promo().QuerySelector("input")!.Input("SPRING"));
        await page.ActAsync(() => promo().QuerySelector("button")!.ClickAsync(new()));
        // SPRING is refused with an error below the promo input, and the input stays enabled.
        page.Until(() => Assert.StartsWith("Error", page.Find("#collapseStep3 .input-group + .row .text-danger").TextContent));

        page.Act(() => promo().QuerySelector("input")!.Input("freeship"));
        await page.ActAsync(() => promo().QuerySelector("button")!.ClickAsync(new()));
        // freeship is accepted; the input locks and the header takes the promo's own freight, FG
        // with option key 1.
        page.Until(() => Assert.True(promo().QuerySelector("input")!.HasAttribute("disabled")));
        Assert.Equal(("FG", 1), (app.CartState.CartHeader.ShipViaCode, app.CartState.CartHeader.FreightOptionKey));
    }

    [Fact]
    public async Task ACardPaymentPlacesTheOrderOnceThePaymentIsVerified()
    {
        var (ctx, app) = await SignedInAsync(ServerFactory.Customer);
        await using var _ = ctx;
        var cartId = app.CartState.CartID!.Value;
        await app.CartState.SaveCartDisplay(new CartDisplay { Material = "MCD10010", Color = "BLK", NewQtyTable = { "MCD10010BLK_M_0010_5" } });
        var page = await ToShippingStepAsync(ctx, app);
        await ToPaymentStepAsync(page);
        await page.ActAsync(() => page.Find("#credit-card-payment").ChangeAsync(new()));
        page.Until(() => Assert.Contains("/apis/SnapAPI/pay/", page.Find("iframe").GetAttribute("src")));
        // Choosing a card only loads the payment page in the iframe; no order exists yet.
        Assert.Null(ctx.Server.Get<OrderStore>().FindWebOrder(cartId));

        // The payment provider has taken the card (the stand-in never does), and its page sends the
        // browser back to /Cart/VerifyPayment: a fresh start of the app.
        ctx.Server.Get<CartStore>().MarkPaid(cartId);
        // A second harness on the same server stands for the browser returning from the payment
        // provider; it signs in as the same customer.
        await using var back = await ClientHarness.CreateAsync(ServerFactory.Customer, ctx.Server);
        var left = new TaskCompletionSource<string>();
        back.Services.GetRequiredService<NavigationManager>().LocationChanged += (_, e) => left.TrySetResult(e.Location);
        var verify = back.RenderPage<TeltaZa.Client.Pages.Cart>(new Dictionary<string, object?> { ["Action"] = "VerifyPayment" });
        // WaitAsync throws a TimeoutException when VerifyPayment does not navigate within
        // PageSteps.Wait.
        Assert.EndsWith("/OrderSummary", await left.Task.WaitAsync(PageSteps.Wait));
        // It shows no cart steps on the way, and nothing fails once it has gone.
        verify.Until(() => Assert.DoesNotContain("collapseStep", verify.Markup));
        var summary = back.RenderPage<OrderSummary>();
        summary.Until(() => Assert.Equal(new[] { "MCD10010BLK M Seattle, WA 5 24.00 120.00" },
            summary.FindAll(".order-lines tbody tr").Select(r => string.Join(" ", r.Children.Select(c => c.TextContent)))));
        // The order placed after verification carries the card terms CCD.
        Assert.Equal("CCD", ctx.Server.Get<OrderStore>().FindWebOrder(cartId)!.OrderHeader.PaymentTerms);
    }
}

using System.Net;
using System.Net.Http.Json;
using ApiServer.Store;
using TeltaZa.Shared.Models.Cart;
using TeltaZa.Shared.Models.General;
using TeltaZa.Shared.Models.Orders;
using TeltaZa.Tests.Server;

namespace TeltaZa.Tests.Cart;

/// <summary>The cart rules the stand-in server applies: promo codes, freight, validation, payment.</summary>
public class CartServerTests : IClassFixture<ServerFactory>
{
    private readonly ServerFactory server;
    public CartServerTests(ServerFactory server) => this.server = server;

    private async Task<(HttpClient http, decimal cart)> CartWithAsync(string login, params string[] entries)
    {
        var http = await server.SignedInClientAsync(login);
        var cart = decimal.Parse(await http.GetStringAsync("/apis/cart/cart/cartid/0/ex_cus"));
        await http.DeleteAsync($"/apis/cart/cart/{cart}");
        var display = new CartDisplay { Material = entries[0][..8], Color = entries[0][8..11], NewQtyTable = entries.ToList() };
        (await http.PostAsJsonAsync($"/apis/cart/cart/{cart}/CartDisplay/0/ex_cus", display)).EnsureSuccessStatusCode();
        return (http, cart);
    }

    [Fact]
    public async Task PromoCodesApplyOnlyWithinTheirRulesAndUnlockTheirFreight()
    {
        var (http, cart) = await CartWithAsync(ServerFactory.Customer, "MCD10010BLK_M_0010_5");
        async Task<string> Apply(string code) => await (await http.PostAsync($"/apis/cart/ApplyPromo/{cart}/{code}", null)).Content.ReadAsStringAsync();
        async Task<List<string>> Freight() => (await http.GetFromJsonAsync<List<FreightOptionRecord>>($"/apis/cart/FreightOptions/{cart}"))!.Select(f => f.SAPShipVia).ToList();

        Assert.StartsWith("Error", await Apply("NOSUCH"));
        Assert.StartsWith("Error", await Apply("SPRING"));
        Assert.Contains("at least 12", await Apply("FREESHIP"));
        Assert.DoesNotContain("FG", await Freight());
        Assert.DoesNotContain("TP", await Freight());

        (await http.PutAsJsonAsync($"/apis/cart/cart/{cart}/CartDisplays/0/ex_cus", new[] { new CartDisplay { Material = "MCD10010", Color = "BLK", NewQtyTable = { "MCD10010BLK_M_0010_12" } } })).EnsureSuccessStatusCode();
        Assert.Equal("", await Apply("freeship"));
        Assert.Contains("FG", await Freight());
        var header = await http.GetFromJsonAsync<ExtranetCartHeader>($"/apis/cart/cart/{cart}/CartHeader");
        Assert.Equal(("FG", 1), (header!.ShipViaCode, header.FreightOptionKey));

        (await http.DeleteAsync($"/apis/cart/RemovePromo/{cart}/1")).EnsureSuccessStatusCode();
        Assert.DoesNotContain("FG", await Freight());
        Assert.Equal("", (await http.GetFromJsonAsync<ExtranetCartHeader>($"/apis/cart/cart/{cart}/CartHeader"))!.ShipViaCode);
    }

    [Fact]
    public async Task SavedDisplaysGiveOneLinePerSizeAndPlantAndValidationFlagsMissingStock()
    {
        var (http, cart) = await CartWithAsync(ServerFactory.Customer, "MCD10010RED_S_0010_61", "MCD10010RED_M_0010_0", "MCD10010RED_L_0010_2");
        var display = (await http.GetFromJsonAsync<List<CartDisplay>>($"/apis/cart/cart/{cart}/cartdisplays"))!.Single();
        Assert.Equal(new[] { "MCD10010RED_S_0010_61", "MCD10010RED_L_0010_2" }, display.NewQtyTable);
        Assert.Equal((61, 0, 2, 63), (display.QtyTable["S"], display.QtyTable["M"], display.QtyTable["L"], display.TotalUnits));

        var errors = await http.GetFromJsonAsync<List<CartValidationError>>($"/apis/cart/cart/{cart}/ValidateCart/0/ex_cus");
        Assert.Equal(display.CartDisplayID, Assert.Single(errors!).CartDisplayID);
        Assert.Contains("61 ordered, 60 available", errors![0].Message);
    }

    [Fact]
    public async Task CardPaymentStaysUnpaidAndPlacesNoOrderUntilATestMarksItPaid()
    {
        var (http, cart) = await CartWithAsync(ServerFactory.SalesRep, "MCD10010BLK_M_0010_5");
        var header = (await http.GetFromJsonAsync<ExtranetCartHeader>($"/apis/cart/cart/{cart}/CartHeader"))!;
        header.SoldTo = header.ShipTo = "0000200200";
        header.ShipViaCode = "UG";
        header.PaymentTerms = "CCD";
        (await http.PutAsJsonAsync("/apis/cart/cart/CartHeader", header)).EnsureSuccessStatusCode();
        var token = await http.GetFromJsonAsync<ApiResponseResult<SSOResp>>($"/apis/SnapAPI/reqID/0000200200/ex_cus/-/0/{cart}");
        var frame = await http.GetStringAsync(await http.GetStringAsync("/api/Site/PayUrl") + token!.Result!.requestid);
        Assert.Contains("stays unpaid", frame);

        async Task<string> Verify() => (await (await http.PostAsync($"/apis/SnapAPI/verify/cart/{cart}", null)).Content.ReadFromJsonAsync<ApiResponseResult<PayDetailsResp>>())!.Result!.status;
        Assert.Equal("N", await Verify());
        Assert.Equal(HttpStatusCode.NotFound, (await http.GetAsync($"/apis/cart/order/{cart}")).StatusCode);

        server.Get<CartStore>().MarkPaid(cart);
        Assert.Equal("Y", await Verify());
        var order = await http.GetFromJsonAsync<ExtranetOrderHeader>($"/apis/cart/order/{cart}");
        Assert.Equal(("CCD", "0000200200"), (order!.PaymentTerms, order.SoldTo));
        Assert.Contains(server.Get<OrderStore>().WebOrders, o => o.OrderHeader.CartID == cart);
    }

    [Fact]
    public async Task OrderTypesFollowTheCallersMenuUserType()
    {
        async Task<List<string>> Reasons(string login) => (await (await server.SignedInClientAsync(login))
            .GetFromJsonAsync<ApiResponseResult<List<OrderReason>>>("/api/OrderReasons/0000100100"))!.Result!.Select(r => r.OrderReasonNumber).ToList();
        var customer = await Reasons(ServerFactory.Customer);
        Assert.Contains("001", customer);
        Assert.DoesNotContain("S01", customer);
        Assert.Contains("S01", await Reasons(ServerFactory.SalesRep));
    }
}

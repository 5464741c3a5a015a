// Stand-in backend, cart and checkout: the signed-in user's open cart (displays, header, start
// date, availability, pricing and validation from the seeded catalogue and stock), promo codes,
// freight options, the accounts a cart may order for, order reasons, address books and share-ship
// defaults, third-party shipping accounts, and the web order a cart becomes (appended to
// OrderStore.WebOrders). Two outside services get plain stand-ins here: address validation (valid
// when complete and the zip fits the country, else a corrected suggestion) and card payment, which
// is a billing service: it never takes a payment, verify answers unpaid unless a test marked the
// cart paid (CartStore.MarkPaid), and its iframe shows the payment stand-in's plain page (/api/Site/PayUrl).
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;
using ApiServer.Store;
using TeltaZa.Shared;
using TeltaZa.Shared.Authorization;
using TeltaZa.Shared.Models.Account;
using TeltaZa.Shared.Models.Addresses;
using TeltaZa.Shared.Models.Cart;
using TeltaZa.Shared.Models.General;
using TeltaZa.Shared.Models.Orders;
using TeltaZa.Shared.Models.Products;
using TeltaZa.Shared.Models.YunIO;

namespace ApiServer.Endpoints;

public static class CartEndpoints
{
    public static void AddServices(IServiceCollection services) => services.AddSingleton(_ => CartStore.Load());

    public static void Map(WebApplication app)
    {
        MapCatalog(app);
        var api = app.MapGroup(string.Empty).RequireAuthorization();
        MapCart(api);
        MapCheckout(api);
        MapAccounts(api);
        MapAddresses(api);
        MapPayment(api);
    }

    /// <summary>Calls the add-to-cart form makes signed out too: stock, colours, fast-entry search.</summary>
    private static void MapCatalog(WebApplication app)
    {
        app.MapGet("/api/Availability/{materialColor}/{plant}", (string materialColor, string plant, CatalogStore catalog) =>
            Results.Ok(Stock(catalog, materialColor, plant)));

        app.MapGet("/apis/product/ProductColors/{baseProduct}", (string baseProduct, string? plants, CatalogStore catalog) =>
        {
            var wanted = Enumerable.Range(0, (plants ?? "").Length / 4).Select(i => plants!.Substring(i * 4, 4)).ToList();
            var style = catalog.FindStyle(baseProduct);
            if (style is null) return Results.NotFound();
            return Results.Ok(style.Colors
                .Where(c => wanted.Count == 0 || wanted.Any(p => Stock(catalog, style.StyleNumber + c.Code, p).Any(x => x.AvailableQty > 0)))
                .Select(c => new ProductColor { ColorKey = c.Code, ColorName = c.Name, ColorHex = c.Hex.TrimStart('#'), ColorFamily = c.BaseColor }).ToList());
        });

        app.MapGet("/apis/product/Products/Search", (string? keywords, string? site, string? siteID, string? channel, HttpContext context, CatalogStore catalog) =>
        {
            // Fast entry rewrites Basics style numbers to a size variant (MRK01001); find their style.
            var words = (keywords ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .Select(w => catalog.FindStyle(w) is { } s ? s.StyleNumber + w[8..] : w);
            var org = ProductEndpoints.SalesOrg(context, site, siteID, channel) ?? "0010";
            return Results.Ok(catalog.Search(string.Join(' ', words)).Select(style => style.Colors.Select(c =>
            {
                var material = CatalogStore.MaterialsOf(style, c).First();
                var price = catalog.Price(material.Material, style.Sizes[0], org) ?? 0;
                return new ProductSearchResult
                {
                    MaterialNumber = material.Material, StyleNumber = style.StyleNumber, BaseMaterial = style.StyleNumber, ColorCode = c.Code,
                    ColorDescription = c.Name, MaterialDescription = material.Description, Image = material.Image, Price = price,
                    PriceText = price.ToString("C", CultureInfo.GetCultureInfo("en-US")), DefaultColor = c.IsDefault, IsNew = style.IsNew,
                };
            }).ToList()).ToList());
        });

        app.MapGet("/apis/cart/cart/NewCartDisplay", (string style, string colorCode, string? logo, decimal? cartID, string? siteID, HttpContext context, CatalogStore catalog, CartStore carts, CoreStore core) =>
        {
            var catalogStyle = catalog.FindStyle(style);
            var color = catalogStyle?.Colors.FirstOrDefault(c => c.Code == colorCode);
            if (catalogStyle is null || color is null) return Results.NotFound();
            var cart = cartID is { } id ? carts.Find(id) : null;
            var display = new CartDisplay
            {
                // A Basics size variant (MRK01001) is keyed on its variant-0 seed, which holds every size.
                Material = catalogStyle.IsBasics ? catalogStyle.StyleNumber : style, Color = colorCode, MaterialDescription = catalogStyle.Name + ", " + color.Name, Image = catalogStyle.StyleNumber + "_" + colorCode,
                QtyTable = catalogStyle.Sizes.ToDictionary(s => s, _ => 0),
                Logos = string.IsNullOrEmpty(logo) ? new() : JsonSerializer.Deserialize<List<LineLogo>>(logo) ?? new(),
                Price = catalog.Price(style, catalogStyle.Sizes[0], SalesOrg(cart, context.CurrentUser(), core, siteID)) ?? 0,
            };
            return Results.Ok(display);
        });
    }

    private static void MapCart(RouteGroupBuilder api)
    {
        api.MapGet("/apis/cart/cart/cartid/{accountId}/{siteId}", (string accountId, string siteId, HttpContext context, CartStore carts, OrderStore orders) =>
        {
            lock (orders) lock (carts) return Results.Text(carts.OpenCart(context.CurrentUser()!.AccountID, siteId, orders.WebOrders.Select(o => o.OrderHeader.CartID)).Header.CartID.ToString(CultureInfo.InvariantCulture));
        });

        api.MapGet("/apis/cart/cart/{cartId:decimal}/CartHeader", (decimal cartId, HttpContext context, CartStore carts) =>
            Mine(carts, cartId, context) is { } cart ? Results.Ok(cart.Header) : Results.NotFound());

        api.MapPut("/apis/cart/cart/CartHeader", (ExtranetCartHeader header, HttpContext context, CartStore carts) =>
        {
            lock (carts)
            {
                var cart = Mine(carts, header.CartID, context);
                if (cart is null) return Results.NotFound();
                if (cart.Header.CartStatus != CartStore.OpenStatus) return Results.BadRequest("The cart is already submitted.");
                header.CartStatus = cart.Header.CartStatus;
                cart.Header = header;
                return Results.Ok();
            }
        });

        api.MapGet("/apis/cart/cart/{cartId:decimal}/cartdisplays", (decimal cartId, HttpContext context, CartStore carts) =>
            Mine(carts, cartId, context) is { } cart ? Results.Ok(cart.Displays) : Results.NotFound());

        api.MapPost("/apis/cart/cart/{cartId:decimal}/CartDisplay/{accountId}/{siteId}", (decimal cartId, CartDisplay display, HttpContext context, CartStore carts, CatalogStore catalog, CoreStore core) =>
            SaveDisplays(cartId, new[] { display }, context, carts, catalog, core));
        api.MapPut("/apis/cart/cart/{cartId:decimal}/CartDisplay/{displayId:int}/{accountId}/{siteId}", (decimal cartId, CartDisplay display, HttpContext context, CartStore carts, CatalogStore catalog, CoreStore core) =>
            SaveDisplays(cartId, new[] { display }, context, carts, catalog, core));
        api.MapPut("/apis/cart/cart/{cartId:decimal}/CartDisplays/{accountId}/{siteId}", (decimal cartId, List<CartDisplay> displays, HttpContext context, CartStore carts, CatalogStore catalog, CoreStore core) =>
            SaveDisplays(cartId, displays, context, carts, catalog, core));

        api.MapDelete("/apis/cart/cart/{cartId:decimal}/CartDisplay/{displayId:int}", (decimal cartId, int displayId, HttpContext context, CartStore carts) =>
        {
            lock (carts) return Open(carts, cartId, context) is { } cart && cart.Displays.RemoveAll(d => d.CartDisplayID == displayId) > 0 ? Results.Ok() : Results.NotFound();
        });

        api.MapDelete("/apis/cart/cart/{cartId:decimal}", (decimal cartId, HttpContext context, CartStore carts) =>
        {
            lock (carts)
            {
                if (Open(carts, cartId, context) is not { } cart) return Results.NotFound();
                cart.Displays.Clear();
                return Results.Ok();
            }
        });

        api.MapGet("/apis/cart/cart/{cartId:decimal}/CartComponents", (decimal cartId, HttpContext context, CartStore carts, CatalogStore catalog, CoreStore core) =>
            Mine(carts, cartId, context) is { } cart
                ? Results.Ok(new ApiResponseResult<List<CartDisplayComponents>> { Success = true, Result = cart.Displays.Select(d => Components(cart, d, catalog, core)).ToList() })
                : Results.NotFound());

        api.MapGet("/apis/cart/cart/{cartId:decimal}/Components/{displayId:int}", (decimal cartId, int displayId, HttpContext context, CartStore carts, CatalogStore catalog, CoreStore core) =>
            Mine(carts, cartId, context) is { } cart && cart.Displays.FirstOrDefault(d => d.CartDisplayID == displayId) is { } display
                ? Results.Ok(new ApiResponseResult<CartDisplayComponents> { Success = true, Result = Components(cart, display, catalog, core) })
                : Results.NotFound(new ApiResponseResult<CartDisplayComponents> { Message = "No such cart display." }));

        api.MapGet("/apis/cart/cart/pricing/{cartId:decimal}", (decimal cartId, int cartDisplayID, HttpContext context, CartStore carts, CatalogStore catalog, CoreStore core) =>
            Price(carts, cartId, cartDisplayID, context, catalog, core));
        api.MapPost("/apis/cart/cart/pricing/{cartId:decimal}/{displayId:int}", (decimal cartId, int displayId, HttpContext context, CartStore carts, CatalogStore catalog, CoreStore core) =>
            Price(carts, cartId, displayId, context, catalog, core));

        api.MapGet("/apis/cart/cart/{cartId:decimal}/CartSummary", (decimal cartId, HttpContext context, CartStore carts, CatalogStore catalog, CoreStore core) =>
        {
            if (Mine(carts, cartId, context) is not { } cart) return Results.NotFound();
            var lines = Priced(cart, catalog, core).ToList();
            return Results.Ok(new ApiResponseResult<CartSummaryData>
            {
                Success = true,
                Result = new CartSummaryData { ItemCount = cart.Displays.Count, UnitCount = lines.Sum(l => l.Quantity), ProductSubTotal = lines.Sum(l => l.Quantity * l.ItemValue) },
            });
        });

        api.MapGet("/apis/cart/cart/{cartId:decimal}/SetStartDate/{startDate}", (decimal cartId, string startDate, HttpContext context, CartStore carts, CatalogStore catalog) =>
        {
            if (!DateTime.TryParseExact(startDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)) return Results.BadRequest();
            lock (carts)
            {
                if (Open(carts, cartId, context) is not { } cart) return Results.NotFound();
                cart.Header.CustomerStartDate = Max(date, EarliestShipDate(cart, catalog)).ToString("yyyyMMdd");
                return Results.Ok();
            }
        });

        api.MapGet("/apis/cart/cart/{cartId:decimal}/UpdateStartCancelDate", (decimal cartId, HttpContext context, CartStore carts, CatalogStore catalog) =>
        {
            lock (carts)
            {
                if (Open(carts, cartId, context) is not { } cart) return Results.NotFound();
                var stored = DateTime.TryParseExact(cart.Header.CustomerStartDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : DateTime.Today;
                cart.Header.CustomerStartDate = Max(stored, EarliestShipDate(cart, catalog)).ToString("yyyyMMdd");
                return Results.Ok();
            }
        });

        // Days from today until each display's quantities are in stock.
        api.MapGet("/apis/cart/{cartId:decimal}/CheckCartAvailability", (decimal cartId, HttpContext context, CartStore carts, CatalogStore catalog) =>
            Mine(carts, cartId, context) is { } cart
                ? Results.Ok(cart.Displays.Select(d => CartRecord.Entries(d).Select(e => ShipDays(catalog, e.Material, e.Size, e.Plant, e.Qty) ?? -1).DefaultIfEmpty(0).Max()).ToList())
                : Results.NotFound());

        api.MapGet("/apis/cart/cart/{cartId:decimal}/ValidateCart/{accountId}/{siteId}", (decimal cartId, HttpContext context, CartStore carts, CatalogStore catalog, OrderStore orders) =>
            Mine(carts, cartId, context) is { } cart ? Results.Ok(Validate(cart, catalog, orders)) : Results.NotFound());
    }

    private static void MapCheckout(RouteGroupBuilder api)
    {
        api.MapPost("/apis/cart/ApplyPromo/{cartId:decimal}/{code}", (decimal cartId, string code, HttpContext context, CartStore carts, OrderStore orders) =>
        {
            lock (carts)
            {
                if (Open(carts, cartId, context) is not { } cart) return Results.NotFound();
                var promo = carts.PromoCodes.FirstOrDefault(p => string.Equals(p.PromoCodeName, code.Trim(), StringComparison.OrdinalIgnoreCase));
                var units = cart.Displays.Sum(d => CartRecord.Entries(d).Sum(e => e.Qty));
                var error = promo switch
                {
                    null => "Error: that promo code does not exist.",
                    { ExpiresOnDate: { } end } when end < DateTime.Today => "Error: that promo code has expired.",
                    { MinUnits: { } min } when units < min => $"Error: the promo code needs at least {min} units in the cart.",
                    { MaxUnits: { } max } when units > max => $"Error: the promo code allows at most {max} units in the cart.",
                    { MaxUses: { } uses } when carts.Carts.Count(c => c.PromoCodeKey == promo.PromoCodeKey && c.Header.CartStatus != CartStore.OpenStatus) >= uses => "Error: the promo code has been used up.",
                    _ => null,
                };
                if (error is not null) return Results.Text(error);
                cart.PromoCodeKey = promo!.PromoCodeKey;
                if (promo.FreightOptionKey is { } key && carts.FreightOptions.FirstOrDefault(f => f.FreightOptionKey == key) is { } freight)
                {
                    cart.Header.FreightOptionKey = key;
                    cart.Header.ShipViaCode = freight.SAPShipVia;
                }
                if (promo.OrderReasonId is { } reasonId && orders.OrderReasons.FirstOrDefault(r => r.Id == reasonId) is { } reason)
                    cart.Header.OrderReason = reason.OrderReasonNumber;
                return Results.Text(string.Empty);
            }
        });

        api.MapGet("/apis/cart/GetPromo/{cartId:decimal}", (decimal cartId, HttpContext context, CartStore carts) =>
            Mine(carts, cartId, context) is { } cart
                ? Results.Ok((WebPromoCode?)carts.PromoCodes.FirstOrDefault(p => p.PromoCodeKey == cart.PromoCodeKey) ?? new WebPromoCode())
                : Results.NotFound());

        api.MapDelete("/apis/cart/RemovePromo/{cartId:decimal}/{key:int}", (decimal cartId, int key, HttpContext context, CartStore carts) =>
        {
            lock (carts)
            {
                if (Open(carts, cartId, context) is not { } cart || cart.PromoCodeKey != key) return Results.NotFound();
                var promo = carts.PromoCodes.First(p => p.PromoCodeKey == key);
                cart.PromoCodeKey = null;
                // The promotion's freight method goes with it.
                if (promo.FreightOptionKey is { } freight && cart.Header.FreightOptionKey == freight)
                {
                    cart.Header.FreightOptionKey = null;
                    cart.Header.ShipViaCode = string.Empty;
                }
                return Results.Ok();
            }
        });

        // Promotion methods only with the promo code that unlocks them; Purolator only to Canada.
        api.MapGet("/apis/cart/FreightOptions/{cartId:decimal}", (decimal cartId, HttpContext context, CartStore carts) =>
        {
            if (Mine(carts, cartId, context) is not { } cart) return Results.NotFound();
            var promo = carts.PromoCodes.FirstOrDefault(p => p.PromoCodeKey == cart.PromoCodeKey);
            return Results.Ok(carts.FreightOptions
                .Where(f => f.Disabled != true && (!f.UsePromoCode || promo?.FreightOptionKey == f.FreightOptionKey))
                .Where(f => f.Company != "PUR" || cart.Header.ShipCountry == "CA")
                .Select(f => f with { SiteID = cart.Header.SiteID ?? "" }).ToList());
        });

        api.MapGet("/api/OrderReasons/{soldTo}", (string soldTo, HttpContext context, CoreStore core, OrderStore orders) =>
        {
            var account = CustomerAccountOf(core, soldTo) ?? new CustomerAccount();
            var userType = core.AudienceTypeOf(context.CurrentUser()!.Role);
            var reasons = orders.OrderReasons.Where(r => !r.UsePromoCode && r.SalesOrgs.Contains(account.SalesOrg) && r.CustomerGroups.Contains(account.CustomerGroup)
                && r.CustomerTypes.Contains(account.CustomerType) && r.MenuUserTypes.Contains(userType)
                && (r.ValidOnDate is null || r.ValidOnDate <= DateTime.Today) && (r.ExpiresOnDate is null || r.ExpiresOnDate >= DateTime.Today)).ToList();
            return Results.Ok(new ApiResponseResult<List<OrderReason>> { Success = true, Result = reasons });
        });

        api.MapGet("/api/OrderReason/{id:int}", (int id, OrderStore orders) =>
            orders.OrderReasons.FirstOrDefault(r => r.Id == id) is { } reason
                ? Results.Ok(new ApiResponseResult<OrderReason> { Success = true, Result = reason })
                : Results.NotFound(new ApiResponseResult<OrderReason> { Message = "No such order reason." }));

        api.MapGet("/api/Orders/simulate/{cartId:decimal}/{salesOrg}", (decimal cartId, HttpContext context, CartStore carts, CatalogStore catalog, OrderStore orders) =>
            Mine(carts, cartId, context) is { } cart && Validate(cart, catalog, orders) is var errors
                ? Results.Ok(new ApiResponse { Success = errors.Count == 0, Message = string.Join(" ", errors.Select(e => e.Message)) })
                : Results.NotFound());

        // The order a cart became. The first read of an open cart that checkout has put on account,
        // or that is paid by card, places the order.
        api.MapGet("/apis/cart/order/{cartId:decimal}", (decimal cartId, HttpContext context, CartStore carts, OrderStore orders, CatalogStore catalog, CoreStore core) =>
            WebOrder(cartId, context, carts, orders, catalog, core) is { } order ? Results.Ok(order.OrderHeader) : Results.NotFound());
        api.MapGet("/apis/cart/order/{cartId:decimal}/Lines", (decimal cartId, HttpContext context, CartStore carts, OrderStore orders, CatalogStore catalog, CoreStore core) =>
            WebOrder(cartId, context, carts, orders, catalog, core) is { } order ? Results.Ok(order.OrderLines) : Results.NotFound());

        api.MapGet("/api/orders/cartid/{reference}", (string reference, OrderStore orders) =>
            orders.FindWebOrderByReference(reference) is { } order ? Results.Text(order.OrderHeader.CartID.ToString(CultureInfo.InvariantCulture)) : Results.NotFound());
    }

    private static void MapAccounts(RouteGroupBuilder api)
    {
        // The site's own accounts first: the cart page takes the first as its main account.
        api.MapGet("/apis/cart/cart/SoldTos/{accountId}/{siteId}", (string siteId, HttpContext context) =>
            Results.Ok(context.CurrentUser()!.CustomerAccounts.Where(a => a.AllowOrder).OrderBy(a => a.SiteId != siteId).Select(a => new SoldTo { SoldToNumber = a.SAPCustomerNumber }).ToList()));

        // The sold-to itself first, then its ship-tos; a customer gets only the ones of their login.
        api.MapGet("/apis/cart/ShipTos/{accountId:int}/{soldTo}", (int accountId, string soldTo, CoreStore core) =>
            Results.Ok(core.SAPAccounts.Where(a => a.SAPNumber == soldTo).Concat(core.ShipTos(soldTo))
                .Where(a => accountId == 0 || string.IsNullOrEmpty(a.AccountId) || a.AccountId == accountId.ToString())
                .Select(a => new ShipTo { ShipToNumber = a.SAPNumber, CustomerName1 = a.AccountName }).ToList()));

        // A sales rep's number gives the sold-tos on the rep's access list; any other account
        // number gives the sold-to it belongs to.
        api.MapGet("/apis/crm/AccountAccess/Accounts", (string? id, CoreStore core) =>
        {
            var soldTos = core.SAPAccounts.Where(a => a.SAPNumber == a.BaseAccount);
            var baseAccount = core.SAPAccounts.FirstOrDefault(a => a.SAPNumber == id)?.BaseAccount;
            return Results.Ok(soldTos.Where(a => a.AccessListKey == id || a.SAPNumber == baseAccount).ToList());
        });

        api.MapGet("/api/SAPAccount/{sapNumber}", (string sapNumber, CoreStore core, CartStore carts) =>
        {
            var sap = core.SAPAccounts.FirstOrDefault(a => a.SAPNumber == sapNumber);
            if (sap is null) return Results.NotFound(new ApiResponseResult<SAPCustomerM> { Message = $"Unknown SAP account {sapNumber}." });
            var terms = carts.SapTerms.FirstOrDefault(t => t.SapNumber == sap.BaseAccount) ?? new SapTerms();
            return Results.Ok(new ApiResponseResult<SAPCustomerM>
            {
                Success = true,
                Result = new SAPCustomerM
                {
                    CustomerNumber = sap.SAPNumber, CustomerName1 = sap.AccountName, Address1 = sap.Address1, City = sap.City, StateProvince = sap.State,
                    PostalCode = sap.PostalCode, CountryCode = sap.CountryCode, SalesOrganization = CustomerAccountOf(core, sap.SAPNumber)?.SalesOrg,
                    TermsOfPaymentCode = terms.TermsOfPaymentCode, CustomerGrp = terms.CustomerGrp, Distribution = terms.Distribution,
                },
            });
        });

        api.MapGet("/api/SAPAddress/{sapNumber}", (string sapNumber, CoreStore core) =>
            core.SAPAccounts.FirstOrDefault(a => a.SAPNumber == sapNumber) is { } sap
                ? Results.Ok(new ApiResponseResult<Address>
                {
                    Success = true,
                    Result = new Address
                    {
                        AccountId = sap.AccountId, NameOne = sap.AccountName, NameTwo = sap.CoName, AddressOne = sap.Address1, AddressTwo = sap.Address2, City = sap.City,
                        State = sap.State, Zip = sap.PostalCode, Country = sap.CountryCode, Classification = "C", Verified = true, IsSAPAddress = true,
                    },
                })
                : Results.NotFound(new ApiResponseResult<Address> { Message = $"Unknown SAP account {sapNumber}." }));
    }

    private static void MapAddresses(RouteGroupBuilder api)
    {
        api.MapGet("/api/AccountAddresses", (HttpContext context, CartStore carts) =>
            Results.Ok(new ApiResponseResult<List<Address>> { Success = true, Result = Book(carts, carts.AccountBooks, context.CurrentUser()!.AccountID.ToString()) }));

        api.MapPost("/api/AccountAddresses/{addressId:decimal}", (decimal addressId, HttpContext context, CartStore carts) =>
        {
            lock (carts)
            {
                if (carts.Addresses.All(a => a.AddressId != addressId)) return Results.NotFound();
                var book = Ids(carts.AccountBooks, context.CurrentUser()!.AccountID.ToString());
                if (!book.Contains(addressId)) book.Add(addressId);
                return Results.Ok(new ApiResponse { Success = true });
            }
        });

        api.MapDelete("/api/AccountAddresses/{addressId:decimal}", (decimal addressId, HttpContext context, CartStore carts) =>
        {
            lock (carts) return Ids(carts.AccountBooks, context.CurrentUser()!.AccountID.ToString()).Remove(addressId) ? Results.Ok() : Results.NotFound();
        });

        // Saves a new address or a changed one (by AddressId) and answers its id.
        api.MapPost("/api/Address", (Address address, HttpContext context, CartStore carts) =>
        {
            lock (carts)
            {
                var index = carts.Addresses.FindIndex(a => a.AddressId == address.AddressId && address.AddressId > 0);
                if (index < 0) address.AddressId = carts.NextAddressId();
                address.AccountId ??= context.CurrentUser()!.AccountID.ToString();
                if (index < 0) carts.Addresses.Add(address); else carts.Addresses[index] = address;
                return Results.Ok(new ApiResponseResult<decimal> { Success = true, Result = address.AddressId });
            }
        });

        api.MapGet("/api/BookAddressesByName/{country}", (string country, CartStore carts) =>
            Results.Ok(new ApiResponseResult<List<Address>> { Success = true, Result = Book(carts, carts.SharedBooks, country).OrderBy(a => a.NameOne).ToList() }));

        api.MapGet("/api/SSDefault/{shipTo}", (string shipTo, CartStore carts) =>
            carts.ShareShipDefaults.TryGetValue(shipTo, out var id) && carts.Addresses.FirstOrDefault(a => a.AddressId == id) is { } address
                ? Results.Ok(new ApiResponseResult<Address> { Success = true, Result = address })
                : Results.Ok(new ApiResponseResult<Address> { Message = "No share-ship default." }));

        api.MapPut("/api/SSDefault/{shipTo}/{addressId:decimal}", (string shipTo, decimal addressId, CartStore carts) =>
        {
            lock (carts)
            {
                if (carts.SharedBooks.Values.All(ids => !ids.Contains(addressId))) return Results.NotFound();
                carts.ShareShipDefaults[shipTo] = addressId;
                return Results.Ok();
            }
        });

        api.MapPost("/apis/cart/ValidateAddy", (AddressKey key) => Results.Ok(ValidateAddress(key)));

        api.MapPost("/apis/cart/BadAddyEmail/{accountId}", (string accountId, AddressKey key, ILoggerFactory logs) =>
        {
            logs.CreateLogger("ApiServer.Cart").LogInformation("Address of account {Account} corrected to {Address}", accountId, string.Join(", ", key.AddressLine));
            return Results.Ok();
        });

        api.MapGet("/api/ShipAccount", (HttpContext context, CartStore carts) =>
            Results.Ok(new ApiResponseResult<List<ShipAcct>> { Success = true, Result = carts.ShipAccounts.Where(s => s.AccountId == context.CurrentUser()!.AccountID).Select(s => s.ShipAcct).ToList() }));
        api.MapPost("/api/ShipAccount", (ShipAcct account, HttpContext context, CartStore carts) => SaveShipAccount(account, context, carts));
        api.MapPut("/api/ShipAccount", (ShipAcct account, HttpContext context, CartStore carts) => SaveShipAccount(account, context, carts));
        api.MapDelete("/api/ShipAccount/{id:decimal}", (decimal id, HttpContext context, CartStore carts) =>
        {
            lock (carts) return carts.ShipAccounts.RemoveAll(s => s.AccountId == context.CurrentUser()!.AccountID && s.ShipAcct.ShipAcctId == id) > 0 ? Results.Ok() : Results.NotFound();
        });
    }

    private static void MapPayment(RouteGroupBuilder api)
    {
        api.MapGet("/apis/SnapAPI/reqID/{shipTo}/{siteId}/-/{userId}/{cartId:decimal}", (decimal cartId, HttpContext context, CartStore carts) =>
        {
            lock (carts)
            {
                if (Open(carts, cartId, context) is not { } cart) return Results.NotFound(new ApiResponseResult<SSOResp> { Message = "No such cart." });
                cart.PayRequestId = $"REQ{cartId}-{Guid.NewGuid():N}"[..20];
                return Results.Ok(new ApiResponseResult<SSOResp> { Success = true, Result = new SSOResp { requestid = cart.PayRequestId } });
            }
        });
        api.MapGet("/apis/SnapAPI/ssoToken/{accountId}/{siteId}", (string accountId) =>
            Results.Ok(new ApiResponseResult<SSOResp> { Success = true, Result = new SSOResp { token = "SSO" + accountId } }));
        // The iframe page is the payment stand-in's plain page (CreditAppEndpoints: /api/Site/PayUrl).
        api.MapGet("/api/Site/PaySSOUrl", () => Results.Text("/apis/SnapAPI/pay/"));

        api.MapPost("/apis/SnapAPI/verify/cart/{cartId:decimal}", (decimal cartId, HttpContext context, CartStore carts) =>
            Mine(carts, cartId, context) is { } cart
                ? Results.Ok(new ApiResponseResult<PayDetailsResp> { Success = true, Result = new PayDetailsResp { status = cart.Paid ? "Y" : "N" } })
                : Results.NotFound(new ApiResponseResult<PayDetailsResp> { Message = "No such cart." }));
    }

    private static CartRecord? Mine(CartStore carts, decimal cartId, HttpContext context) =>
        carts.Find(cartId) is { } cart && cart.AccountId == context.CurrentUser()?.AccountID ? cart : null;

    private static CartRecord? Open(CartStore carts, decimal cartId, HttpContext context) =>
        Mine(carts, cartId, context) is { Header.CartStatus: CartStore.OpenStatus } cart ? cart : null;

    /// <summary>Stock rows; a Basics material of any size variant stands, as its variant-0 seed, for all its variants.</summary>
    private static List<OrderedAvailItem> Stock(CatalogStore catalog, string materialColor, string plant) =>
        materialColor.Length > 8 && materialColor.IsBasicsStyle() && catalog.FindStyle(materialColor) is { } style
            && style.Colors.FirstOrDefault(c => c.Code == materialColor[8..]) is { } color
            ? CatalogStore.MaterialsOf(style, color).SelectMany(m => catalog.Stock(m.Material, plant)).OrderBy(x => x.AvailableDate).ThenBy(x => x.SortOrder).ToList()
            : catalog.Stock(materialColor, plant);

    /// <summary>Days from today until the plant has the quantity of a size in stock, or null.</summary>
    private static int? ShipDays(CatalogStore catalog, string material, string size, string plant, int qty)
    {
        var total = 0.0;
        foreach (var row in Stock(catalog, material, plant).Where(x => x.Size == size).OrderBy(x => x.AvailableDate))
            if ((total += row.AvailableQty) >= qty) return (row.AvailableDate - DateTime.Today).Days;
        return null;
    }

    private static DateTime EarliestShipDate(CartRecord cart, CatalogStore catalog) => DateTime.Today.AddDays(
        cart.Displays.SelectMany(CartRecord.Entries).Select(e => ShipDays(catalog, e.Material, e.Size, e.Plant, e.Qty) ?? 0).DefaultIfEmpty(0).Max());

    private static DateTime Max(DateTime a, DateTime b) => a > b ? a : b;

    /// <summary>The sales org of the cart's sold-to, else of the login's account the cart's (or
    /// the request's) site ID names, else of the login's first account.</summary>
    private static string SalesOrg(CartRecord? cart, UserLogin? user, CoreStore core, string? siteId = null) =>
        (cart?.Header.SoldTo is { Length: > 0 } soldTo ? CustomerAccountOf(core, soldTo)?.SalesOrg : null)
        ?? user?.CustomerAccounts.FirstOrDefault(a => a.SiteId == (cart?.Header.SiteID ?? siteId))?.SalesOrg
        ?? user?.CustomerAccounts.FirstOrDefault()?.SalesOrg ?? "0010";

    /// <summary>The customer account of a sold-to or of the sold-to a ship-to belongs to.</summary>
    private static CustomerAccount? CustomerAccountOf(CoreStore core, string sapNumber)
    {
        var soldTo = core.SAPAccounts.FirstOrDefault(a => a.SAPNumber == sapNumber)?.BaseAccount ?? sapNumber;
        return core.Logins.SelectMany(l => l.CustomerAccounts).FirstOrDefault(a => a.SAPCustomerNumber == soldTo);
    }

    /// <summary>
    /// Stores displays as the add-to-cart form sends them: zero entries dropped, the quantity per
    /// size (every size of the style, ordered or not) summed over the plants, units, unit price
    /// and description from the catalogue. A display without an id is added with a new one.
    /// </summary>
    private static IResult SaveDisplays(decimal cartId, IEnumerable<CartDisplay> displays, HttpContext context, CartStore carts, CatalogStore catalog, CoreStore core)
    {
        lock (carts)
        {
            if (Open(carts, cartId, context) is not { } cart) return Results.NotFound();
            foreach (var display in displays)
            {
                var style = catalog.FindStyle(display.Material);
                if (style is null) return Results.BadRequest($"Unknown style {display.Material}.");
                var entries = CartRecord.Entries(display).ToList();
                display.NewQtyTable = entries.Select(e => $"{e.Material}_{e.Size}_{e.Plant}_{e.Qty}").ToList();
                display.QtyTable = style.Sizes.ToDictionary(s => s, s => entries.Where(e => e.Size == s).Sum(e => e.Qty));
                display.TotalUnits = entries.Sum(e => e.Qty);
                display.Price = catalog.Price(display.Material, style.Sizes[0], SalesOrg(cart, context.CurrentUser(), core)) ?? 0;
                if (style.Colors.FirstOrDefault(c => c.Code == display.Color) is { } color)
                {
                    display.MaterialDescription = style.Name + ", " + color.Name;
                    display.Image = style.StyleNumber + "_" + color.Code;
                }
                var index = cart.Displays.FindIndex(d => d.CartDisplayID == display.CartDisplayID && display.CartDisplayID > 0);
                if (index >= 0) cart.Displays[index] = display;
                else
                {
                    display.CartDisplayID = carts.Carts.SelectMany(c => c.Displays).Select(d => d.CartDisplayID).DefaultIfEmpty(0).Max() + 1;
                    cart.Displays.Add(display);
                }
            }
            return Results.Ok();
        }
    }

    /// <summary>The cart's lines with their unit price in the cart's sales org.</summary>
    private static IEnumerable<ExtranetCartLine> Priced(CartRecord cart, CatalogStore catalog, CoreStore core)
    {
        var org = SalesOrg(cart, core.FindAccount(cart.AccountId), core);
        return cart.Lines().Select(l => { l.ItemValue = catalog.Price(l.ItemMaterialNumber, l.ItemSize!, org) ?? 0; return l; });
    }

    private static CartDisplayComponents Components(CartRecord cart, CartDisplay display, CatalogStore catalog, CoreStore core) =>
        new() { CartDisplayID = display.CartDisplayID, CartLines = Priced(cart, catalog, core).Where(l => l.CartDisplayID == display.CartDisplayID).ToList() };

    private static IResult Price(CartStore carts, decimal cartId, int displayId, HttpContext context, CatalogStore catalog, CoreStore core)
    {
        if (Mine(carts, cartId, context) is not { } cart) return Results.NotFound();
        var total = Priced(cart, catalog, core).Where(l => l.CartDisplayID == displayId).Sum(l => l.Quantity * l.ItemValue);
        return Results.Ok(new Pricing { ProductTotal = total, SubTotal = total });
    }

    /// <summary>Lines that ask for more than their plant stocks, materials no longer sold, and the
    /// order reason's limit of style/colours.</summary>
    private static List<CartValidationError> Validate(CartRecord cart, CatalogStore catalog, OrderStore orders)
    {
        var errors = new List<CartValidationError>();
        foreach (var display in cart.Displays)
            foreach (var e in CartRecord.Entries(display))
            {
                var stock = (int)Stock(catalog, e.Material, e.Plant).Where(x => x.Size == e.Size).Sum(x => x.AvailableQty);
                if (catalog.FindMaterial(e.Material) is null)
                    errors.Add(new() { CartDisplayID = display.CartDisplayID, Message = $"{e.Material} is no longer available." });
                else if (e.Qty > stock)
                    errors.Add(new() { CartDisplayID = display.CartDisplayID, Message = $"{e.Material} size {e.Size}: {e.Qty} ordered, {stock} available at {e.Plant.ToPlantName()}." });
            }
        var reason = orders.OrderReasons.FirstOrDefault(r => r.OrderReasonNumber == cart.Header.OrderReason);
        if (reason is { UseStyleColorBucketLimitRule: true } && cart.Displays.Count > reason.StyleColorBucketLimit)
            errors.Add(new() { Message = $"{reason.Description} allows at most {reason.StyleColorBucketLimit} style/colours." });
        return errors;
    }

    /// <summary>The web order of a cart; an open cart ready for it (accounts, shipping, items, and
    /// payment on account or a verified card payment) is placed first.</summary>
    private static OrderDetail? WebOrder(decimal cartId, HttpContext context, CartStore carts, OrderStore orders, CatalogStore catalog, CoreStore core)
    {
        var user = context.CurrentUser()!;
        lock (orders)
        {
            if (orders.FindWebOrder(cartId) is { } existing)
                return existing.OrderHeader.AccountID == user.AccountID || user.Role != RoleType.Customer ? existing : null;
            lock (carts)
            {
                var cart = Open(carts, cartId, context);
                var h = cart?.Header;
                if (cart is null || h is null || cart.Displays.Count == 0 || string.IsNullOrEmpty(h.SoldTo) || string.IsNullOrEmpty(h.ShipTo) || string.IsNullOrEmpty(h.ShipViaCode)
                    || !(h.PaymentTerms == "OA" || (h.PaymentTerms == "CCD" && cart.Paid)) || Validate(cart, catalog, orders).Count > 0)
                    return null;
                var lines = Priced(cart, catalog, core).ToList();
                var reference = orders.WebOrders.Select(o => o.OrderHeader.ExtranetOrderReferenceNo).DefaultIfEmpty(1000).Max() + 1;
                var order = new OrderDetail
                {
                    OrderHeader = new ExtranetOrderHeader
                    {
                        ExtranetOrderReferenceNo = reference, ShipCustomerReference = "WX" + reference.ToString("0", CultureInfo.InvariantCulture),
                        CartID = cartId, AccountID = cart.AccountId, SiteID = h.SiteID, DateSubmitted = DateTime.Now, OrderStatus = 100, PaymentTerms = h.PaymentTerms,
                        OrderType = "ZOR", ShipViaCode = h.ShipViaCode, OrderReason = h.OrderReason, DistributionValue = h.DistributionValue, CustomerStartDate = h.CustomerStartDate,
                        SoldTo = h.SoldTo, ShipTo = h.ShipTo, ShipName = h.ShipName, ShipName2 = h.ShipName2, ShipAddress1 = h.ShipAddress1, ShipAddress2 = h.ShipAddress2,
                        ShipCity = h.ShipCity, ShipStateRegion = h.ShipStateRegion, ShipPostalCode = h.ShipPostalCode, ShipCountry = h.ShipCountry,
                        PurchaseOrderNumber = h.PurchaseOrderNumber, ConfirmationEmails = h.ConfirmationEmails, ThirdPartyAccountNumber = h.ThirdPartyAccountNumber,
                        BillingCountry = h.BillingCountry, RewardsID = h.RewardsID ?? 0, OrderSubTotal = lines.Sum(l => l.Quantity * l.ItemValue).ToString("0.00", CultureInfo.InvariantCulture),
                        OrderTaxSubTotal = "0.00", LineCount = lines.Count,
                    },
                    OrderLines = lines.Select(l => new ExtranetOrderLine
                    {
                        CartDetailID = l.CartDetailID, CartID = cartId, ItemMaterialNumber = l.ItemMaterialNumber!, ItemSize = l.ItemSize!, Quantity = l.Quantity, Plant = l.Plant!,
                        ItemValue = l.ItemValue.ToString("0.00", CultureInfo.InvariantCulture), LineSubTotal = (l.ItemValue * l.Quantity).ToString("0.00", CultureInfo.InvariantCulture), LineTax = "0.00",
                        ShipDate = Max(DateTime.Today.AddDays(ShipDays(catalog, l.ItemMaterialNumber!, l.ItemSize!, l.Plant!, l.Quantity) ?? 0),
                            DateTime.TryParseExact(h.CustomerStartDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var start) ? start : DateTime.Today),
                    }).ToList(),
                    OrderLogos = new(),
                };
                orders.WebOrders.Add(order);
                h.CartStatus = CartStore.SubmittedStatus;
                return order;
            }
        }
    }

    private static List<decimal> Ids(Dictionary<string, List<decimal>> books, string key) =>
        books.TryGetValue(key, out var ids) ? ids : books[key] = new();

    private static List<Address> Book(CartStore carts, Dictionary<string, List<decimal>> books, string key) =>
        (books.TryGetValue(key, out var ids) ? ids : new()).Select(id => carts.Addresses.FirstOrDefault(a => a.AddressId == id)).OfType<Address>().ToList();

    private static IResult SaveShipAccount(ShipAcct account, HttpContext context, CartStore carts)
    {
        var owner = context.CurrentUser()!.AccountID;
        lock (carts)
        {
            var existing = carts.ShipAccounts.FirstOrDefault(s => s.AccountId == owner && s.ShipAcct.ShipAcctId == account.ShipAcctId && account.ShipAcctId > 0);
            if (existing is not null) existing.ShipAcct = account;
            else
            {
                account.ShipAcctId = carts.ShipAccounts.Select(s => s.ShipAcct.ShipAcctId).DefaultIfEmpty(0).Max() + 1;
                carts.ShipAccounts.Add(new OwnedShipAcct { AccountId = owner, ShipAcct = account });
            }
            return Results.Ok(new ApiResponseResult<decimal> { Success = true, Result = account.ShipAcctId });
        }
    }

    private static readonly Dictionary<string, Regex> PostalCodes = new()
    {
        ["US"] = new(@"^\d{5}$"), ["PR"] = new(@"^\d{5}$"), ["CA"] = new(@"^[A-Z]\d[A-Z] ?\d[A-Z]\d$"),
    };

    /// <summary>
    /// The address-validation stand-in: an address whose street, city, state and zip are given and
    /// whose zip fits the country is valid (its kind unknown); otherwise the answer suggests the
    /// address with its state upper-cased and its zip cut to the country's form, when that fits.
    /// </summary>
    private static AddressValidationResponse ValidateAddress(AddressKey key)
    {
        var country = key.CountryCode.Trim().ToUpperInvariant();
        bool Complete(AddressKey k) => !string.IsNullOrWhiteSpace(k.AddressLine.FirstOrDefault()) && !string.IsNullOrWhiteSpace(k.PoliticalDivision1)
            && !string.IsNullOrWhiteSpace(k.PoliticalDivision2) && PostalCodes.TryGetValue(country, out var zip) && zip.IsMatch(k.PostcodePrimaryLow)
            && (k.PostcodeExtendedLow.Length == 0 || Regex.IsMatch(k.PostcodeExtendedLow, @"^\d{4}$"));
        var response = new AddressValidationResponse();
        response.XAVResponse.Response.ResponseStatus.Code = "1";
        response.XAVResponse.AddressClassification = new AddressClassification { Code = "0", Description = "Unknown" };
        if (Complete(key))
        {
            response.XAVResponse.Response.ResponseStatus.AddressStatus = AddressStatus.Valid;
            return response;
        }
        var digits = new string(key.PostcodePrimaryLow.Where(char.IsDigit).ToArray());
        var suggestion = new AddressKey
        {
            AddressLine = key.AddressLine.Select(l => l?.Trim() ?? "").Where(l => l.Length > 0).ToList(),
            PoliticalDivision1 = key.PoliticalDivision1.Trim().ToUpperInvariant(),
            PoliticalDivision2 = CultureInfo.InvariantCulture.TextInfo.ToTitleCase(key.PoliticalDivision2.Trim().ToLowerInvariant()),
            PostcodePrimaryLow = country == "CA" ? key.PostcodePrimaryLow.Trim().ToUpperInvariant() : digits.Length >= 5 ? digits[..5] : digits,
            PostcodeExtendedLow = Regex.IsMatch(key.PostcodeExtendedLow, @"^\d{4}$") ? key.PostcodeExtendedLow : "",
            CountryCode = country,
        };
        suggestion.Region = $"{suggestion.PoliticalDivision2} {suggestion.PoliticalDivision1} {suggestion.PostcodePrimaryLow}";
        var fits = Complete(suggestion);
        response.XAVResponse.Response.ResponseStatus.AddressStatus = fits ? AddressStatus.Ambiguous : AddressStatus.NoCandidates;
        if (fits) response.XAVResponse.Candidate.Add(new Candidate { AddressKeyFormat = suggestion, AddressClassification = new AddressClassification { Code = "0", Description = "Unknown" } });
        return response;
    }
}

// Stand-in backend, orders: an order's detail and tracking, the My Orders search, the items an SAP
// account bought (My Items), an invoice as a plain generated text file, and the order item's
// images (logo art and the decorated garment are not available here: LiveEmbroiderMulti answers a
// placeholder PNG in the garment's colour, LogoImageForParent one in the logo's colour-up). The
// orders are the ERP's SAP orders and the submitted carts that have no SAP order yet (shown as
// Received, numbered by their web reference). A caller sees the orders of its own accounts, a
// sales rep also those on its access list, staff all.
using System.Globalization;
using System.Text;
using System.Text.Json;
using ApiServer.Store;
using TeltaZa.Shared.Models.MyItems;
using TeltaZa.Shared.Models.Orders;
using TeltaZa.Shared.Models.Shared;

namespace ApiServer.Endpoints;

public static class OrderEndpoints
{
    public static void Map(WebApplication app)
    {
        var api = app.MapGroup(string.Empty).RequireAuthorization();

        api.MapGet("/apis/orderhistory/OrderDetails/{orderNumber}", (string orderNumber, HttpContext context, OrderStore orders, CoreStore core, CatalogStore catalog) =>
            Visible(context, orders, core, catalog).FirstOrDefault(o => o.OrderNumber == orderNumber.PadLeft(10, '0')) is { } order
                ? Results.Ok(OrderStore.ToDetailedOrder(order, core, catalog))
                : Results.NotFound());

        api.MapPost("/apis/orderhistory/Search", (OrderSearchParameters search, HttpContext context, OrderStore orders, CoreStore core, CatalogStore catalog) =>
        {
            var found = Search(Visible(context, orders, core, catalog), search).ToList();
            var rows = search.RowsPerPage > 0 ? search.RowsPerPage : 50;
            var page = Math.Max(1, search.PageNumber);
            return Results.Ok(new OrderSearchPage
            {
                PageNumber = page, RowsPerPage = rows, TotalCount = found.Count,
                Orders = found.Skip((page - 1) * rows).Take(rows).Select(o => OrderStore.ToSearchResult(o, core)).ToList(),
            });
        });

        api.MapGet("/apis/orderhistory/MyItems", (string? sapNumber, string? search, int? pageNumber, int? pageSize, HttpContext context, OrderStore orders, CoreStore core, CatalogStore catalog) =>
        {
            if (string.IsNullOrEmpty(sapNumber) || !MaySee(context.CurrentUser()!, sapNumber, core)) return Results.Forbid();
            var items = orders.MyItems(sapNumber, catalog).Where(i => string.IsNullOrWhiteSpace(search)
                || $"{i.OrderNumber} {i.MaterialDescription} {i.MaterialLogo?.MaterialNum}".Contains(search.Trim(), StringComparison.OrdinalIgnoreCase)).ToList();
            var size = new MyItemsParameters { PageSize = pageSize ?? 20 }.PageSize;
            var pages = Math.Max(1, (int)Math.Ceiling(items.Count / (double)size));
            var page = Math.Clamp(pageNumber ?? 1, 1, pages);
            context.Response.Headers["x-pagination"] = JsonSerializer.Serialize(new PaginationInfo
            {
                CurrentPage = page, PageSize = size, TotalCount = items.Count, TotalPages = pages, HasPrevious = page > 1, HasNext = page < pages,
            });
            return Results.Ok(items.Skip((page - 1) * size).Take(size).ToList());
        });

        api.MapGet("/api/Orders/Invoice", (string? invoiceNum, HttpContext context, OrderStore orders, CoreStore core, CatalogStore catalog) =>
            Visible(context, orders, core, catalog).FirstOrDefault(o => !string.IsNullOrEmpty(invoiceNum) && o.Invoices.Contains(invoiceNum)) is { } order
                ? Results.File(Encoding.UTF8.GetBytes(Invoice(order, invoiceNum!, core, catalog)), "text/plain", $"Invoice_{invoiceNum}.txt")
                : Results.NotFound());

        // LogoString is "logo-placement," per logo; every logo must be on file.
        api.MapGet("/apis/logo/LiveEmbroiderMulti", (string? logoString, string? materialColor, int? width, CatalogStore catalog, LogoStore logos) =>
        {
            var material = catalog.FindMaterial(materialColor);
            var numbers = (logoString ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split('-')[0]).ToList();
            if (material is null || numbers.Count == 0 || numbers.Any(n => logos.Find(n) is null)) return Results.NotFound();
            var side = Math.Clamp(width ?? 150, 16, 600);
            return Results.File(PlaceholderPng.Solid(material.Color.Hex, side, side), "image/png");
        });

        // The logo as it is stitched on the garment colour: the colour-up for that colour (and
        // placement, when one is given), else the logo's own colour; 40 pixels an inch.
        api.MapGet("/apis/logo/LogoImageForParent", (string? logoNumber, string? colorCode, string? position, LogoStore logos) =>
        {
            if (logos.Find(logoNumber) is not { } logo) return Results.NotFound();
            var colorUp = logo.ColorUps.Where(c => c.Color == colorCode).OrderBy(c => c.Position == position ? 0 : 1).FirstOrDefault();
            return Results.File(PlaceholderPng.Solid(LogoStore.HexFor(logo, colorUp?.Id), (int)(logo.Width * 40), (int)(logo.Height * 40)), "image/png");
        });
    }

    /// <summary>May the caller see an SAP account's orders: its own sold-tos (and their ship-tos),
    /// a rep the accounts on its access list, staff every account.</summary>
    public static bool MaySee(UserLogin user, string sapAccount, CoreStore core)
    {
        var account = core.SAPAccounts.FirstOrDefault(a => a.SAPNumber == sapAccount);
        var soldTo = string.IsNullOrEmpty(account?.BaseAccount) ? sapAccount : account.BaseAccount;
        return AccountEndpoints.IsStaff(user) || user.CustomerAccounts.Any(a => a.SAPCustomerNumber == soldTo)
            || (!string.IsNullOrEmpty(user.RepSAPNumber) && account?.AccessListKey == user.RepSAPNumber);
    }

    /// <summary>The caller's orders, SAP orders and submitted carts not yet in SAP.</summary>
    private static IEnumerable<SapOrder> Visible(HttpContext context, OrderStore orders, CoreStore core, CatalogStore catalog)
    {
        var user = context.CurrentUser()!;
        List<OrderDetail> web;
        lock (orders) web = orders.WebOrders.Where(w => string.IsNullOrEmpty(w.OrderHeader.SapOrderDocument)).ToList();
        return orders.SapOrders.Concat(web.Select(FromWebOrder)).Where(o => MaySee(user, o.SoldTo, core));
    }

    /// <summary>A submitted cart as a Received order: one line per material and plant.</summary>
    private static SapOrder FromWebOrder(OrderDetail w)
    {
        var h = w.OrderHeader;
        return new SapOrder
        {
            OrderNumber = h.ExtranetOrderReferenceNo.ToString("0", CultureInfo.InvariantCulture).PadLeft(10, '0'), PONumber = h.PurchaseOrderNumber ?? "",
            WebReference = "WX" + h.ExtranetOrderReferenceNo.ToString("0", CultureInfo.InvariantCulture), CartId = h.CartID, AccountId = h.AccountID,
            SoldTo = h.SoldTo ?? "", ShipTo = h.ShipTo ?? h.SoldTo ?? "", EnteredDaysAgo = (DateTime.Today - h.DateSubmitted.Date).Days,
            Lines = w.OrderLines.GroupBy(l => (l.ItemMaterialNumber, l.Plant)).Select((g, i) => new SapOrderLine
            {
                Item = (i + 1) * 10, Material = g.Key.ItemMaterialNumber[..Math.Min(8, g.Key.ItemMaterialNumber.Length)],
                Color = g.Key.ItemMaterialNumber.Length > 8 ? g.Key.ItemMaterialNumber[8..] : "", Plant = g.Key.Plant, Status = 1, ShipDate = g.Max(l => l.ShipDate),
                Price = decimal.TryParse(g.First().ItemValue, CultureInfo.InvariantCulture, out var price) ? price : 0,
                Qty = g.GroupBy(l => l.ItemSize).ToDictionary(s => s.Key, s => (int)s.Sum(l => l.Quantity)),
                Logos = w.OrderLogos.Where(x => x.Notes == g.Key.ItemMaterialNumber)
                    .Select(x => new LogoDetail { LogoMaterial = x.LogoMaterial, Placement = x.LogoField1, ColorUp = x.LogoField2 }).ToList(),
            }).ToList(),
        };
    }

    /// <summary>The orders matching a search, newest first. Text matches the order number (with or
    /// without its zeros), PO or web reference; style text a line's material.</summary>
    public static IEnumerable<SapOrder> Search(IEnumerable<SapOrder> orders, OrderSearchParameters s)
    {
        var today = DateTime.Today;
        var text = s.SearchText?.Trim() ?? "";
        var style = s.StyleSearchText?.Trim() ?? "";
        bool InPeriod(DateTime entered)
        {
            var day = DateOnly.FromDateTime(entered);
            if (s.SearchPeriod == SearchPeriod.All) return true;
            if (s.SearchPeriod == SearchPeriod.CurrentYear) return entered.Year == today.Year;
            if (s.SearchPeriod == SearchPeriod.PreviousYear) return entered.Year == today.Year - 1;
            if (s.SearchPeriod == SearchPeriod.Last60Days) return entered >= today.AddDays(-60);
            if (s.SearchPeriod == SearchPeriod.OnEntryDate) return day == s.StartDate;
            return (s.StartDate is null || day >= s.StartDate) && (s.EndDate is null || day <= s.EndDate);
        }
        return orders.Where(o => InPeriod(o.EntryDate) && !s.ExcludedStatuses.Contains(o.Status)
                && (text == "" || o.OrderNumber.TrimStart('0').Contains(text.TrimStart('0')) || o.PONumber.Contains(text, StringComparison.OrdinalIgnoreCase)
                    || o.WebReference.Contains(text, StringComparison.OrdinalIgnoreCase))
                && (style == "" || o.Lines.Any(l => l.MaterialColor.Contains(style, StringComparison.OrdinalIgnoreCase))))
            .OrderByDescending(o => o.EntryDate).ThenByDescending(o => o.OrderNumber);
    }

    /// <summary>A plain text invoice: the order, its shipped lines per size and the total.</summary>
    private static string Invoice(SapOrder o, string invoiceNum, CoreStore core, CatalogStore catalog)
    {
        var soldTo = core.SAPAccounts.FirstOrDefault(a => a.SAPNumber == o.SoldTo);
        var text = new StringBuilder()
            .AppendLine($"INVOICE {invoiceNum}")
            .AppendLine($"Order {o.OrderNumber.TrimStart('0')}   PO {o.PONumber}   Entered {o.EntryDate:yyyy-MM-dd}")
            .AppendLine($"Sold-to {o.SoldTo.TrimStart('0')} {soldTo?.AccountName}")
            .AppendLine();
        var total = 0m;
        foreach (var line in o.Lines)
            foreach (var (size, qty) in line.Shipped.Where(s => s.Value > 0))
            {
                text.AppendLine(FormattableString.Invariant($"{line.MaterialColor,-14} {catalog.FindMaterial(line.MaterialColor)?.Description ?? "",-32} {size,-5} {qty,5} x {line.Price,8:0.00} = {qty * line.Price,10:0.00}"));
                total += qty * line.Price;
            }
        return text.AppendLine().AppendLine(FormattableString.Invariant($"Total {total:0.00}")).ToString();
    }
}

// Part of the stand-in backend: the orders side of the ERP — SAP order history of the seeded
// accounts (header, lines per material/colour/plant with sizes, logos, statuses, invoices, carrier
// tracking), the web orders (submitted carts; the cart area appends to WebOrders), monthly sales
// per SAP account and the order reasons — seeded from Data/orders.json. Dates are stored as days
// before today, so the history stays recent. One instance per host (DI singleton); endpoints that
// change the lists lock the store while they do.
using System.Text.Json;
using TeltaZa.Shared.Enums.Orders;
using TeltaZa.Shared.Models.Account;
using TeltaZa.Shared.Models.Cart;
using TeltaZa.Shared.Models.Invoice;
using TeltaZa.Shared.Models.MyItems;
using TeltaZa.Shared.Models.Orders;
using TeltaZa.Shared.OrderDetails.Models;

namespace ApiServer.Store;

public class OrderStore
{
    public List<SapOrder> SapOrders { get; set; } = new();
    /// <summary>Submitted carts. Seeded from the SAP orders that carry a web reference and CartId
    /// (OrderStatus 200, processed), after those in orders.json not yet sent to SAP (100); the web
    /// reference is "WX" + OrderHeader.ExtranetOrderReferenceNo.</summary>
    public List<OrderDetail> WebOrders { get; set; } = new();
    public List<AccountSales> Sales { get; set; } = new();
    public List<OrderReason> OrderReasons { get; set; } = new();

    public static OrderStore Load()
    {
        var store = SeedFile.Load<OrderStore>("orders.json");
        store.WebOrders.AddRange(store.SapOrders.Where(o => o.CartId.HasValue).Select(ToWebOrder));
        return store;
    }

    /// <summary>An SAP order by number, with or without its leading zeros.</summary>
    public SapOrder? FindOrder(string? orderNumber) =>
        string.IsNullOrEmpty(orderNumber) ? null : SapOrders.FirstOrDefault(o => o.OrderNumber == orderNumber.PadLeft(10, '0'));

    /// <summary>The SAP orders of an account, sold-to or ship-to.</summary>
    public IEnumerable<SapOrder> OrdersFor(string sapAccount) =>
        SapOrders.Where(o => o.SoldTo == sapAccount || o.ShipTo == sapAccount);

    public OrderDetail? FindWebOrder(decimal cartId) => WebOrders.FirstOrDefault(o => o.OrderHeader.CartID == cartId);

    /// <summary>A web order by its reference ("WX1001" or just its digits).</summary>
    public OrderDetail? FindWebOrderByReference(string reference)
    {
        var digits = new string(reference.Where(char.IsDigit).ToArray());
        return decimal.TryParse(digits, out var no) ? WebOrders.FirstOrDefault(o => o.OrderHeader.ExtranetOrderReferenceNo == no) : null;
    }

    /// <summary>Monthly sales cubes of an account (never null), from January two years ago to this month.</summary>
    public List<Cube> Cubes(string sapAccount)
    {
        var sales = Sales.FirstOrDefault(s => s.SapNumber == sapAccount);
        if (sales is null) return new();
        var start = new DateTime(DateTime.Today.Year - 2, 1, 1);
        return sales.Monthly.Select((subtotal, i) => (date: start.AddMonths(i), subtotal))
            .Where(x => x.date <= DateTime.Today)
            .Select(x => new Cube
            {
                CubeDate = x.date, Year = x.date.Year, Month = x.date.Month, Subtotal = x.subtotal,
                Tax = Math.Round(x.subtotal * sales.TaxRate, 2), Freight = sales.Freight,
                Total = x.subtotal + Math.Round(x.subtotal * sales.TaxRate, 2) + sales.Freight,
            }).ToList();
    }

    /// <summary>The order detail page's model: header with addresses and invoices, one detail per
    /// line (material/colour/plant) with its sizes and logos, and the carrier tracking.</summary>
    public static DetailedOrder ToDetailedOrder(SapOrder o, CoreStore core, CatalogStore catalog)
    {
        var soldTo = core.SAPAccounts.FirstOrDefault(a => a.SAPNumber == o.SoldTo) ?? new SAPAccount();
        var shipTo = core.SAPAccounts.FirstOrDefault(a => a.SAPNumber == o.ShipTo) ?? soldTo;
        return new DetailedOrder
        {
            Header = new DetailHeader
            {
                OrderNum = o.OrderNumber, SalesDocType = "ZOR", SearchOrder = long.Parse(o.OrderNumber),
                EntryDate = o.EntryDate, StartShipDate = o.EntryDate.AddDays(1), CloseShipDate = o.EntryDate.AddDays(14),
                PONumber = o.PONumber, SoldTo = o.SoldTo, SearchSoldTo = long.Parse(o.SoldTo), ShipTo = o.ShipTo, SearchShipTo = long.Parse(o.ShipTo),
                FirstName = o.FirstName, LastName = o.LastName, CustName = soldTo.AccountName, Hastracking = o.Tracking.Count > 0,
                TotalUnits = o.Units, OrderedQtySum = o.Units, InvoicedQtySum = o.Lines.Sum(l => l.ShippedQty),
                OpenQtySum = o.Lines.Sum(l => l.OpenQty), InvoiceNum = o.Invoices.FirstOrDefault() ?? string.Empty, InvoiceNumbers = o.Invoices.ToList(),
                Billto_Name1 = soldTo.AccountName, Billto_Address1 = soldTo.Address1, Billto_City = soldTo.City, Billto_State = soldTo.State,
                Billto_Zipcode = soldTo.PostalCode, Billto_Country = soldTo.CountryCode,
                Shipto_Name1 = shipTo.AccountName, Shipto_Address1 = shipTo.Address1, Shipto_City = shipTo.City, Shipto_State = shipTo.State,
                Shipto_Zipcode = shipTo.PostalCode, Shipto_Country = shipTo.CountryCode,
            },
            Details = o.Lines.Select(l => new OrderItemDetail
            {
                CartDisplayID = l.Item, Material = l.Material, Color = l.Color, Plant = l.Plant, TrackerStatus = l.Status,
                MaterialDescription = catalog.FindMaterial(l.MaterialColor)?.Description ?? l.MaterialColor,
                Image = catalog.FindMaterial(l.MaterialColor)?.Image ?? string.Empty,
                QtyTable = new(l.Qty), ShippedQtyTable = l.Shipped, OpenQtyTable = l.Open,
                Logos = l.LineLogos(), LogoAdditions = l.LineLogos(),
                Tracking = l.Tracking ?? string.Empty, ShipViaDesc = o.Tracking.FirstOrDefault(t => t.Number == l.Tracking)?.ShipType ?? string.Empty,
                CSRepName = "Jordan Service", CSREmail = "service@teltaza.test", DelBlk = string.Empty, EDTStatus = string.Empty, CreditStatus = string.Empty,
                SHIPSTREET = shipTo.Address1, SHIPTOCITY = shipTo.City, SHIPTOREGION = shipTo.State, SHIPTOPOST = shipTo.PostalCode, SHIPTOCOUNTRY = shipTo.CountryCode,
                ScheduleLineDelvDate = (l.ShipDate ?? o.EntryDate.AddDays(7)).ToString("yyyy-MM-dd"), Cartons = new(),
            }).ToList(),
            Tracking = o.Tracking.Select(t => new TrackingDetail
            {
                PHORDN = o.OrderNumber, CHTRKN = t.Number, Tracker = t.Carrier, ShipType = t.ShipType, ShippedDate = t.ShippedDate,
            }).ToList(),
        };
    }

    /// <summary>One row of the My Orders search.</summary>
    public static OrderSearchResult ToSearchResult(SapOrder o, CoreStore core) => new()
    {
        OrderNumber = o.OrderNumber, PONumber = o.PONumber, Invoices = o.Invoices.ToList(),
        AccountName = core.SAPAccounts.FirstOrDefault(a => a.SAPNumber == o.SoldTo)?.AccountName ?? o.SoldTo,
        ShipToName = core.SAPAccounts.FirstOrDefault(a => a.SAPNumber == o.ShipTo)?.AccountName ?? o.ShipTo,
        EntryDate = DateOnly.FromDateTime(o.EntryDate), StartShipDate = DateOnly.FromDateTime(o.EntryDate.AddDays(1)),
        Logos = o.Lines.SelectMany(l => l.Logos).Select(x => x.LogoMaterial ?? "").Distinct().ToList(),
        Units = o.Units, TrackerStatus = (TrackerStatus)o.Status, HasTracking = o.Tracking.Count > 0,
    };

    /// <summary>The ERP's per-size status rows of an order (one per line and size).</summary>
    public static List<SAPExtranetsOrderStatusDetails> StatusDetails(SapOrder o, CatalogStore catalog) =>
        o.Lines.SelectMany(l => l.Qty.Select((q, i) => new SAPExtranetsOrderStatusDetails
        {
            SalesDoc = o.OrderNumber, SalesDocItem = l.Item * 10 + i, MaterialNum = l.Material, ColorCode = l.Color, GridValue = q.Key,
            ShortTextSOI = catalog.FindMaterial(l.MaterialColor)?.Description ?? l.MaterialColor,
            ColorDescription = catalog.FindMaterial(l.MaterialColor)?.Color.Name ?? l.Color,
            OrderedQty = q.Value, InvoicedQty = l.Shipped[q.Key], OpenQty = l.Open[q.Key], NetPrice = l.Price, SortOrder = i,
            Plant = l.Plant, TrackerStatus = l.Status, Tracker2 = l.Status, Tracking = l.Tracking ?? string.Empty, Decoration = new(),
        })).ToList();

    /// <summary>The daily order report of a sales rep's accounts (AccessListKey = rep SAP number):
    /// orders entered that day, and units shipped that day per tracking number.</summary>
    public DailyOrderReport DailyReport(string repSap, DateTime day, CoreStore core)
    {
        var accounts = core.SAPAccounts.Where(a => a.AccessListKey == repSap).ToDictionary(a => a.SAPNumber, a => a.AccountName);
        var orders = SapOrders.Where(o => accounts.ContainsKey(o.SoldTo)).ToList();
        return new DailyOrderReport
        {
            ReceivedOrdersReport = orders.Where(o => o.EntryDate == day.Date).Select(o => new ReceivedOrder
            {
                OrderNumber = o.OrderNumber, SoldTo = o.SoldTo, Customer = accounts[o.SoldTo], PONumber = o.PONumber, VRLinkNumber = o.WebReference,
                Units = o.Units, Amount = o.Lines.Sum(l => l.Amount), EntryDate = o.EntryDate, SalesRepNumber = repSap,
            }).ToList(),
            ShippedOrdersReport = orders.SelectMany(o => o.Tracking.Where(t => t.ShippedDate == day.Date).Select(t => new ShippedOrder
            {
                OrderNumber = o.OrderNumber, SoldTo = o.SoldTo, Customer = accounts[o.SoldTo], PONumber = o.PONumber, SalesRepNumber = repSap,
                VRLinkNumber = o.WebReference, ShipDate = decimal.Parse(t.ShippedDate.ToString("yyyyMMdd")), ShipVia = t.ShipType,
                TrackingID = t.Carrier, TrackNumber = t.Number,
                UnitsShipped = o.Lines.Where(l => l.Tracking == t.Number).Sum(l => l.ShippedQty),
                Amount = o.Lines.Where(l => l.Tracking == t.Number).Sum(l => l.Amount),
            })).ToList(),
        };
    }

    /// <summary>Items an account bought (one per order line, newest first), as My Items lists them.</summary>
    public List<MyItem> MyItems(string sapAccount, CatalogStore catalog) =>
        OrdersFor(sapAccount).OrderByDescending(o => o.EntryDate).SelectMany(o => o.Lines.Select(l => new MyItem
        {
            OrderDate = o.EntryDate, OrderNumber = o.OrderNumber, Count = l.Qty.Values.Sum(),
            MaterialDescription = catalog.FindMaterial(l.MaterialColor)?.Description ?? l.MaterialColor,
            MaterialLogoJSON = JsonSerializer.Serialize(new ItemDetail
            {
                MaterialNum = l.MaterialColor, FileName = catalog.FindMaterial(l.MaterialColor)?.Image, Logos = l.Logos,
            }),
        })).ToList();

    private static OrderDetail ToWebOrder(SapOrder o)
    {
        var cartId = o.CartId!.Value;
        var detail = 0;
        return new OrderDetail
        {
            OrderHeader = new ExtranetOrderHeader
            {
                ExtranetOrderReferenceNo = decimal.Parse(new string(o.WebReference.Where(char.IsDigit).ToArray())), SapOrderDocument = o.OrderNumber,
                CartID = cartId, AccountID = o.AccountId, SiteID = "ex_cus", DateSubmitted = o.EntryDate, OrderStatus = 200,
                ShipCustomerReference = o.WebReference, CustomerStartDate = o.EntryDate.AddDays(1).ToString("yyyyMMdd"),
                CustomerCompleteDate = o.EntryDate.AddDays(14).ToString("yyyyMMdd"),
                PaymentTerms = "NT30", OrderType = "ZOR", SoldTo = o.SoldTo, ShipTo = o.ShipTo, PurchaseOrderNumber = o.PONumber,
                OrderSubTotal = o.Lines.Sum(l => l.Amount).ToString("0.00"), LineCount = o.Lines.Sum(l => l.Qty.Count),
            },
            OrderLines = o.Lines.SelectMany(l => l.Qty.Select(q => new ExtranetOrderLine
            {
                CartDetailID = ++detail, CartID = cartId, ItemMaterialNumber = l.MaterialColor, ItemSize = q.Key, ItemValue = l.Price.ToString("0.00"),
                Quantity = q.Value, LineSubTotal = (l.Price * q.Value).ToString("0.00"), LineTax = "0.00", ShipDate = o.EntryDate.AddDays(7), Plant = l.Plant,
            })).ToList(),
            OrderLogos = o.Lines.SelectMany(l => l.Logos.Select(x => new ExtranetOrderLineLogo
            {
                CartID = (int)cartId, LogoType = "EMB", LogoMaterial = x.LogoMaterial ?? "", LogoField1 = x.Placement ?? "", LogoField2 = x.ColorUp ?? "",
                LogoChargeCode = "", LogoField3 = "", Notes = l.MaterialColor,
            })).ToList(),
        };
    }
}

/// <summary>An SAP sales order. Status is derived from the lines: all shipped → 6 Shipped, some
/// shipped → 5 Partially Shipped, else the lowest line status (1 Received … 4 In Production).</summary>
public class SapOrder
{
    /// <summary>10 digits with leading zeros.</summary>
    public string OrderNumber { get; set; } = string.Empty;
    public string PONumber { get; set; } = string.Empty;
    /// <summary>"WX" + the web order's reference number, or empty for orders not entered on the web.</summary>
    public string WebReference { get; set; } = string.Empty;
    /// <summary>The cart the web order came from (seeds WebOrders).</summary>
    public decimal? CartId { get; set; }
    /// <summary>The extranet account (login) that placed it.</summary>
    public int AccountId { get; set; }
    public string SoldTo { get; set; } = string.Empty;
    public string ShipTo { get; set; } = string.Empty;
    public string SalesOrg { get; set; } = string.Empty;
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
    public int EnteredDaysAgo { get; set; }
    public List<string> Invoices { get; set; } = new();
    public List<SapOrderLine> Lines { get; set; } = new();
    public List<SapTracking> Tracking { get; set; } = new();

    public DateTime EntryDate => DateTime.Today.AddDays(-EnteredDaysAgo);
    public int Units => Lines.Sum(l => l.Qty.Values.Sum());
    public int Status => Lines.All(l => l.Status >= 6) ? 6 : Lines.Any(l => l.Status >= 6) ? 5 : Lines.Min(l => l.Status);
}

/// <summary>One order line: a material (8-character style part, Basics with their size variant)
/// and colour from one plant, quantities per size, all shipped once Status is 6.</summary>
public class SapOrderLine
{
    public int Item { get; set; }
    public string Material { get; set; } = string.Empty;
    public string Color { get; set; } = string.Empty;
    public string Plant { get; set; } = string.Empty;
    /// <summary>Tracker status (Extensions.ToTrackerStatus): 1 Received, 3 Confirmed, 4 In Production, 6 Shipped.</summary>
    public int Status { get; set; }
    public decimal Price { get; set; }
    public Dictionary<string, int> Qty { get; set; } = new();
    /// <summary>A placed web order's ship date, as the cart's start date and stock set it; else entry + 7 days.</summary>
    public DateTime? ShipDate { get; set; }
    /// <summary>The tracking number this line shipped under.</summary>
    public string? Tracking { get; set; }
    /// <summary>Logo number, placement code (Extensions.LogoPlacements) and colour instruction letter (Extensions.LogoColorUps).</summary>
    public List<LogoDetail> Logos { get; set; } = new();

    public string MaterialColor => Material + Color;
    public Dictionary<string, int> Shipped => Qty.ToDictionary(q => q.Key, q => Status >= 6 ? q.Value : 0);
    public Dictionary<string, int> Open => Qty.ToDictionary(q => q.Key, q => Status >= 6 ? 0 : q.Value);
    public int ShippedQty => Shipped.Values.Sum();
    public int OpenQty => Open.Values.Sum();
    public decimal Amount => Price * Qty.Values.Sum();

    public List<LineLogo> LineLogos() => Logos.Select(x => new LineLogo
    {
        MaterialColor = MaterialColor, LogoMaterial = x.LogoMaterial ?? "", LogoField1 = x.Placement, LogoField2 = x.ColorUp,
    }).ToList();
}

/// <summary>A shipment: tracking number, carrier (UPS, FEDEX, UNITED, PUROLATOR) and ship method.</summary>
public class SapTracking
{
    public string Number { get; set; } = string.Empty;
    public string Carrier { get; set; } = string.Empty;
    public string ShipType { get; set; } = string.Empty;
    public int ShippedDaysAgo { get; set; }
    public DateTime ShippedDate => DateTime.Today.AddDays(-ShippedDaysAgo);
}

/// <summary>Monthly invoiced subtotals of an SAP account from January two years ago, oldest first.</summary>
public class AccountSales
{
    public string SapNumber { get; set; } = string.Empty;
    public decimal TaxRate { get; set; }
    /// <summary>Freight per month.</summary>
    public decimal Freight { get; set; }
    public List<decimal> Monthly { get; set; } = new();
}

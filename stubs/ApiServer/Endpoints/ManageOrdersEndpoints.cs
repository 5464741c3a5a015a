// Stand-in backend, the administrator's order tools: the order reasons (listed, added or replaced
// by Id, deleted) and the web order lookup over the submitted carts in the OrderStore (search by
// field, one order's detail, an extranet account's name). Administrators only.
using ApiServer.Store;
using TeltaZa.Shared.Authorization;
using TeltaZa.Shared.Enums.Orders;
using TeltaZa.Shared.Models.General;
using TeltaZa.Shared.Models.Orders;

namespace ApiServer.Endpoints;

public static class ManageOrdersEndpoints
{
    public static void Map(WebApplication app)
    {
        var admin = app.MapGroup("").RequireAuthorization(PolicyType.IsAdmin);

        admin.MapGet("/api/OrderReasons", (OrderStore orders) => Ok(orders.OrderReasons.ToList()));

        admin.MapPost("/api/OrderReason", (OrderReason reason, OrderStore orders) =>
        {
            lock (orders)
            {
                var index = orders.OrderReasons.FindIndex(r => r.Id == reason.Id);
                if (reason.Id > 0 && index >= 0)
                    orders.OrderReasons[index] = reason;
                else
                {
                    reason.Id = orders.OrderReasons.Select(r => r.Id).DefaultIfEmpty().Max() + 1;
                    orders.OrderReasons.Add(reason);
                }
            }
            return Ok(reason);
        });

        admin.MapDelete("/api/OrderReason/{id:int}", (int id, OrderStore orders) =>
        {
            lock (orders)
            {
                if (orders.OrderReasons.RemoveAll(r => r.Id == id) == 0)
                    return Results.NotFound(new ApiResponse { Message = $"No order reason {id}." });
            }
            return Results.Ok(new ApiResponse { Success = true });
        });

        admin.MapGet("/api/Orders/OrdersSearch", (string? SearchTerm, OrderSearchType? SearchBy, OrderStore orders) =>
        {
            var term = (SearchTerm ?? "").Trim();
            List<ExtranetOrderHeader> found;
            lock (orders)
                found = orders.WebOrders.Where(o => term.Length > 0 && Matches(o.OrderHeader, term, SearchBy ?? OrderSearchType.None))
                    .OrderByDescending(o => o.OrderHeader.DateSubmitted)
                    .Select(o => { o.OrderHeader.LineCount = o.OrderLines.Count; return o.OrderHeader; })
                    .ToList();
            return Ok(found);
        });

        admin.MapGet("/api/Orders/OrderDetail/{reference}", (string reference, OrderStore orders) =>
            orders.FindWebOrderByReference(reference) is { } order
                ? Ok(order)
                : Results.NotFound(new ApiResponseResult<OrderDetail> { Message = $"No web order {reference}." }));

        admin.MapGet("/account/AccountName/{id:int}", (int id, CoreStore core) =>
            core.FindAccount(id) is { } login
                ? Ok(login.Name)
                : Results.NotFound(new ApiResponseResult<string> { Message = $"No account {id}." }));
    }

    private static IResult Ok<T>(T result) => Results.Ok(new ApiResponseResult<T> { Success = true, Result = result });

    /// <summary>Whether a web order matches the term in the chosen field (None: in any of them).
    /// A web reference matches on its digits ("WX1001" or "1001"), a PO on any part, a sold-to
    /// without its leading zeros.</summary>
    private static bool Matches(ExtranetOrderHeader h, string term, OrderSearchType by)
    {
        var digits = new string(term.Where(char.IsDigit).ToArray());
        bool Reference() => digits.Length > 0 && h.ExtranetOrderReferenceNo.ToString() == digits.TrimStart('0');
        bool Po() => h.PurchaseOrderNumber?.Contains(term, StringComparison.OrdinalIgnoreCase) == true;
        bool SoldTo() => (h.SoldTo ?? "").TrimStart('0') == term.TrimStart('0');
        bool Cart() => decimal.TryParse(term, out var cart) && h.CartID == cart;
        bool Account() => int.TryParse(term, out var account) && h.AccountID == account;
        return by switch
        {
            OrderSearchType.ExtranetOrderReferenceNo => Reference(),
            OrderSearchType.OriginatingOrderNo => Po(),
            OrderSearchType.SoldTo => SoldTo(),
            OrderSearchType.CartID => Cart(),
            OrderSearchType.AccountID => Account(),
            _ => Reference() || Po() || SoldTo() || Cart() || Account(),
        };
    }
}

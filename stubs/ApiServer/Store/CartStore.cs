// Part of the stand-in backend: the open carts (header, displays, promo code, card payment state),
// and the cart area's seeds from Data/cart.json — promo codes with their rules, freight options,
// the ERP's payment terms and customer groups per sold-to, the address books (per login, and the
// shared decorator books per country), share-ship defaults and third-party shipping accounts.
// Cart lines are computed from the displays ("{material}_{size}_{plant}_{qty}" entries). One
// instance per host (DI singleton); endpoints lock it while they change it.
using System.Globalization;
using TeltaZa.Shared.Models.Addresses;
using TeltaZa.Shared.Models.Cart;
using TeltaZa.Shared.Models.Orders;

namespace ApiServer.Store;

public class CartStore
{
    public const int OpenStatus = 100;
    public const int SubmittedStatus = 200;

    public List<SeedPromoCode> PromoCodes { get; set; } = new();
    public List<FreightOptionRecord> FreightOptions { get; set; } = new();
    public List<SapTerms> SapTerms { get; set; } = new();
    public List<Address> Addresses { get; set; } = new();
    /// <summary>Login account id → ids of the addresses in its book.</summary>
    public Dictionary<string, List<decimal>> AccountBooks { get; set; } = new();
    /// <summary>Country → ids of the share-ship decorators' addresses.</summary>
    public Dictionary<string, List<decimal>> SharedBooks { get; set; } = new();
    /// <summary>Ship-to → id of its default share-ship address.</summary>
    public Dictionary<string, decimal> ShareShipDefaults { get; set; } = new();
    public List<OwnedShipAcct> ShipAccounts { get; set; } = new();
    public List<CartRecord> Carts { get; set; } = new();

    public static CartStore Load()
    {
        var store = SeedFile.Load<CartStore>("cart.json");
        foreach (var promo in store.PromoCodes.Where(p => p.ExpiresInDays.HasValue))
            promo.ExpiresOnDate = DateTime.Today.AddDays(promo.ExpiresInDays!.Value);
        return store;
    }

    public CartRecord? Find(decimal cartId) => Carts.FirstOrDefault(c => c.Header.CartID == cartId);

    /// <summary>The account's open cart for a site, created when it has none with an id above
    /// every cart id in use (usedIds: those of the web orders).</summary>
    public CartRecord OpenCart(int accountId, string siteId, IEnumerable<decimal> usedIds)
    {
        var cart = Carts.FirstOrDefault(c => c.AccountId == accountId && c.Header.SiteID == siteId && c.Header.CartStatus == OpenStatus);
        if (cart is not null) return cart;
        cart = new CartRecord
        {
            AccountId = accountId,
            Header = new ExtranetCartHeader { CartID = usedIds.Concat(Carts.Select(c => c.Header.CartID)).DefaultIfEmpty(5000).Max() + 1, CartStatus = OpenStatus, SiteID = siteId, CartLogosJSON = "[]" },
        };
        Carts.Add(cart);
        return cart;
    }

    /// <summary>Marks a cart paid by card. Only tests call this: the payment stand-in never does.</summary>
    public void MarkPaid(decimal cartId) => Find(cartId)!.Paid = true;

    public decimal NextAddressId() => Addresses.Count == 0 ? 1 : Addresses.Max(a => a.AddressId) + 1;
}

/// <summary>An open or submitted cart.</summary>
public class CartRecord
{
    public int AccountId { get; set; }
    public ExtranetCartHeader Header { get; set; } = new();
    public List<CartDisplay> Displays { get; set; } = new();
    public int? PromoCodeKey { get; set; }
    public string PayRequestId { get; set; } = string.Empty;
    public bool Paid { get; set; }

    /// <summary>The cart lines: one per material, size and plant of each display.</summary>
    public IEnumerable<ExtranetCartLine> Lines() => Displays.SelectMany(d => Entries(d).Select(e => new ExtranetCartLine
    {
        CartID = Header.CartID, CartDisplayID = d.CartDisplayID, ItemMaterialNumber = e.Material, ItemSize = e.Size, Plant = e.Plant, Quantity = e.Qty,
    })).Select((l, i) => { l.CartDetailID = i + 1; return l; });

    /// <summary>The entries "{material}_{size}_{plant}_{qty}" of a display with a positive quantity.</summary>
    public static IEnumerable<(string Material, string Size, string Plant, int Qty)> Entries(CartDisplay display) => display.NewQtyTable
        .Select(x => x.Split('_'))
        .Where(x => x.Length == 4 && int.TryParse(x[3], NumberStyles.None, CultureInfo.InvariantCulture, out var q) && q > 0)
        .Select(x => (x[0], x[1], x[2], int.Parse(x[3], CultureInfo.InvariantCulture)));
}

/// <summary>A promo code; its expiry is seeded as days from today.</summary>
public class SeedPromoCode : WebPromoCode
{
    public int? ExpiresInDays { get; set; }
}

/// <summary>What the ERP holds for a sold-to beyond its address: payment terms ("CCD" means card
/// only), customer group and distribution channel.</summary>
public class SapTerms
{
    public string SapNumber { get; set; } = string.Empty;
    public string TermsOfPaymentCode { get; set; } = string.Empty;
    public string CustomerGrp { get; set; } = string.Empty;
    public string Distribution { get; set; } = string.Empty;
}

/// <summary>A third-party shipping account in a login's library.</summary>
public class OwnedShipAcct
{
    public int AccountId { get; set; }
    public ShipAcct ShipAcct { get; set; } = new();
}

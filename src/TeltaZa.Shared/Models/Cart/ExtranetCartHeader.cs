namespace TeltaZa.Shared.Models.Cart;

/// <summary>
/// The header of an open extranet cart: its accounts, ship-to address, shipping choice, purchase
/// order and the cart-level logos (as JSON). Only a cart at CartStatus 100 may be changed.
/// </summary>
public class ExtranetCartHeader
{
    public decimal CartID { get; set; }
    public int CartStatus { get; set; }
    public string? SiteID { get; set; }
    public string? SoldTo { get; set; }
    public string? ShipTo { get; set; }
    public string? ShipName { get; set; }
    public string? ShipName2 { get; set; }
    public string? ShipAddress1 { get; set; }
    public string? ShipAddress2 { get; set; }
    public string? ShipCity { get; set; }
    public string? ShipStateRegion { get; set; }
    public string? ShipPostalCode { get; set; }
    public string? ShipCountry { get; set; }
    public bool? DropShip { get; set; }
    public string? BillingCountry { get; set; }
    public string? ShipViaCode { get; set; }
    public int? FreightOptionKey { get; set; }
    public string? ThirdPartyAccountNumber { get; set; }
    public string? PurchaseOrderNumber { get; set; }
    public string? OrderReason { get; set; }
    public string? PaymentTerms { get; set; }
    public string? DistributionValue { get; set; }
    /// <summary>Start date as yyyyMMdd.</summary>
    public string? CustomerStartDate { get; set; }
    /// <summary>Extra order-status e-mail addresses, ";"-separated.</summary>
    public string? ConfirmationEmails { get; set; }
    public int? RewardsID { get; set; }
    /// <summary>The cart-level logo additions, serialized.</summary>
    public string? CartLogosJSON { get; set; }
}

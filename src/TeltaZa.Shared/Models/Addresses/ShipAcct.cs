namespace TeltaZa.Shared.Models.Addresses;

/// <summary>
/// A third-party shipping account (FedEx, UPS or Purolator) of an extranet account.
/// </summary>
public class ShipAcct
{
    public decimal ShipAcctId { get; set; }
    public string AccountNumber { get; set; } = string.Empty;
    public string Shipper { get; set; } = string.Empty;
    public string Zip { get; set; } = string.Empty;
    public string Country { get; set; } = string.Empty;
}

/*
 * Result row holding an order reason, a ship-to and a MatSizePlant value.
 */
namespace TeltaZa.Shared.Models.Orders;

public class PriceTaxSprocResult
{
	public string? OrderReason { get; set; }

	public string? ShipTo { get; set; }

	public string? MatSizePlant { get; set; }
}

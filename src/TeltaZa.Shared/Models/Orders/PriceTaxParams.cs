/*
 * Input for a price and tax lookup. OrderType, SalesOrg and DistChan start with fixed default
 * codes, while the materials text and ship-to start null.
 */
namespace TeltaZa.Shared.Models.Orders;

public class PriceTaxParams
{
	public string? strMaterials { get; set; }

	public string OrderType { get; set; } = "ZOR";

	public string SalesOrg { get; set; } = "0010";

	public string DistChan { get; set; } = "10";

	public string? ShipTo { get; set; }

	public string? OrderReason { get; set; }

	public DateTime StartDate { get; set; }

	public DateTime CancelDate { get; set; }
}

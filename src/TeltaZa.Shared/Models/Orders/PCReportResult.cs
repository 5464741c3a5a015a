/*
 * One report row: account login and email, sold-to, ship-to, subtotal, order number, date as text,
 * reason and type, all optional.
 */
namespace TeltaZa.Shared.Models.Orders;

public class PCReportResult
{
	public string? AccountLogin { get; set; }

	public string? AccountEmail { get; set; }

	public string? SoldTo { get; set; }

	public string? ShipTo{ get; set; }

	public double? OrderSubTotal { get; set; }

	public string? OrderNumber { get; set; }

	public string? OrderDate { get; set; }

	public string? OrderReason { get; set; }

	public string? OrderType { get; set; }
}

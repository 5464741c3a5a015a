/*
 * Shipping row for an order: an optional ship date plus PHORDN, CHTRKN, tracker and ship type,
 * with the strings starting empty.
 */
namespace TeltaZa.Shared.Models.Orders;

public class OrderTracking
{
	public DateTime? ShippedDate { get; set; }

	public string PHORDN { get; set; } = string.Empty;

	public string CHTRKN { get; set; } = string.Empty;

	public string Tracker { get; set; } = string.Empty;

	public string ShipType { get; set; } = string.Empty;
}

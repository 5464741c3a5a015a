/*
 * One order row for status display, with order, PO and invoice numbers, parties, entry and ship
 * dates, unit count, search keys and tracking flags. Its strings start empty.
 */
namespace TeltaZa.Shared.Models.Orders;

public class OrderStatus
{
	public long SearchOrder { get; set; }

	public string OrderNum { get; set; } = string.Empty;

	public string PONumber { get; set; } = string.Empty;

	public string SoldTo { get; set; } = string.Empty;

	public string ShipTo { get; set; } = string.Empty;

	public string CustName { get; set; } = string.Empty;

	public DateTime EntryDate { get; set; }

	public string InvoiceNum { get; set; } = string.Empty;

	public int TotalUnits { get; set; }

	public DateTime StartShipDate { get; set; }

	public DateTime CloseShipDate { get; set; }

	public long SearchSoldTo { get; set; }

	public long SearchShipTo { get; set; }

	/// <summary>
	/// Nullable but starts false, so it is null only if something sets it so.
	/// </summary>
	public Boolean? IsDecorated { get; set; } = false;

    public bool HasTracking { get; set; }

    public int TrackerStatus { get; set; }
}

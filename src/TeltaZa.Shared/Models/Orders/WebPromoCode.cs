/*
 * Promo code record with optional expiry, unit range, use and login limits, order type, and order
 * reason and freight option keys. The default! on these nullable members still leaves them null.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace TeltaZa.Shared.Models.Orders;

public class WebPromoCode
{
    public int PromoCodeKey { get; set; } = default;
	public string? PromoCodeName { get; set; } = default!;
    public int? OrderReasonKey { get; set; } = default!;
	public int? FreightOptionKey { get; set; } = default!;
    public DateTime? ExpiresOnDate { get; set; } = default!;
    public int? MinUnits { get; set; } = default!;
    public int? MaxUnits { get; set; } = default!;
    public int? MaxUses { get; set; } = default!;
    public int? MaxLogins { get; set; } = default!;
	public string? OrderType { get; set; } = default!;
	public int? OrderReasonId { get; set; }

	/// <summary>
	/// ShowDetails, OrderReason and FreightOption are not mapped, so they are never stored or
	/// loaded and hold only what code sets at run time.
	/// </summary>
	[NotMapped] 
	public bool ShowDetails { get; set; }
	[NotMapped] 
	public OrderReason? OrderReason{ get; set; }
	[NotMapped]
	public FreightOption? FreightOption { get; set; }
}

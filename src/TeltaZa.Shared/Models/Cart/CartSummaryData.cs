namespace TeltaZa.Shared.Models.Cart;

/// <summary>
/// The cart's totals: how many displays (items) and units it holds and their product subtotal.
/// </summary>
public class CartSummaryData
{
    public int ItemCount { get; set; }
    public int UnitCount { get; set; }
    public decimal? ProductSubTotal { get; set; }
}

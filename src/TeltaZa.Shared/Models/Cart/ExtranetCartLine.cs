namespace TeltaZa.Shared.Models.Cart;

/// <summary>
/// One size of one cart display at one plant.
/// </summary>
public class ExtranetCartLine
{
    public decimal CartDetailID { get; set; }
    public decimal CartID { get; set; }
    public int CartDisplayID { get; set; }
    public string? ItemMaterialNumber { get; set; }
    public string? ItemSize { get; set; }
    public int Quantity { get; set; }
    public decimal ItemValue { get; set; }
    public string? Plant { get; set; }
}

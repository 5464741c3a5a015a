namespace TeltaZa.Shared.Models.Cart;

/// <summary>
/// A cart display with the cart lines it is stored as.
/// </summary>
public class CartDisplayComponents
{
    public int CartDisplayID { get; set; }
    public List<ExtranetCartLine> CartLines { get; set; } = new();
}

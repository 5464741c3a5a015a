namespace TeltaZa.Shared.Models.Cart;

/// <summary>
/// A cart display with the cart lines it is stored as.
/// </summary>
public class CartDisplayComponents
{
    public List<ExtranetCartLine> CartLines { get; set; } = new();
}

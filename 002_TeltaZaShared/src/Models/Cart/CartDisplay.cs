namespace TeltaZa.Shared.Models.Cart;

/// <summary>
/// One style and color of a cart or order, with its quantity per size and its logos.
/// </summary>
public class CartDisplay
{
    public int CartDisplayID { get; set; }
    public string Material { get; set; } = string.Empty;
    public string Color { get; set; } = string.Empty;
    public string MaterialDescription { get; set; } = string.Empty;
    public string Image { get; set; } = string.Empty;
    /// <summary>Quantity per size.</summary>
    public Dictionary<string, int> QtyTable { get; set; } = new();
    public List<LineLogo> Logos { get; set; } = new();
}

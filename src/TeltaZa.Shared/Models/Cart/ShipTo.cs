namespace TeltaZa.Shared.Models.Cart;

/// <summary>
/// A ship-to (local) account of a sold-to.
/// </summary>
public class ShipTo
{
    public string ShipToNumber { get; set; } = string.Empty;
    public string CustomerName1 { get; set; } = string.Empty;
}

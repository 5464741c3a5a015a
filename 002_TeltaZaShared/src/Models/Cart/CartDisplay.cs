using TeltaZa.Shared.Models.Logos;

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
    /// <summary>Quantity per size and plant, each entry "{materialcolor}_{size}_{plant}_{qty}".</summary>
    public List<string> NewQtyTable { get; set; } = new();
    public List<LogoDevelopmentForm> LogoDevelopmentForms { get; set; } = new();
    public List<LogoLinkForm> LogoLinkForms { get; set; } = new();
    /// <summary>Unit price.</summary>
    public decimal Price { get; set; }
    public int TotalUnits => QtyTable.Values.Sum();
}

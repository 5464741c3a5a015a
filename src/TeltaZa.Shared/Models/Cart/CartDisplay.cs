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
    /// <summary>Units over all sizes and plants; the server sets it, the add-to-cart form refreshes it.</summary>
    public int TotalUnits { get; set; }
    /// <summary>A fan-shop line: a product card added it with its team logo (note "… : FanShop").</summary>
    public bool IsFanshopProduct => Logos.Any(l => l.Notes?.EndsWith(": FanShop") == true);

    public CartDisplay() { }

    /// <summary>A copy whose tables and lists can be edited without touching the source.</summary>
    public CartDisplay(CartDisplay source)
    {
        CartDisplayID = source.CartDisplayID;
        Material = source.Material;
        Color = source.Color;
        MaterialDescription = source.MaterialDescription;
        Image = source.Image;
        QtyTable = new Dictionary<string, int>(source.QtyTable);
        Logos = source.Logos.ToList();
        NewQtyTable = source.NewQtyTable.ToList();
        LogoDevelopmentForms = source.LogoDevelopmentForms.ToList();
        LogoLinkForms = source.LogoLinkForms.ToList();
        Price = source.Price;
        TotalUnits = source.TotalUnits;
    }

    public CartDisplay DeepCopy() => new(this);
}

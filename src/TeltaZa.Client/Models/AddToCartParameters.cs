namespace TeltaZa.Client.Models;

/// <summary>
/// What the add-to-cart form opens on: a new display of a material and color (MaterialColor is
/// the 8-character style followed by the color code) or an existing display of the cart.
/// </summary>
public class AddToCartParameters
{
    public int? CartDisplayID { get; set; }
    public decimal? CartId { get; set; }
    public string MaterialColor { get; set; } = string.Empty;
    public string MaterialDescription { get; set; } = string.Empty;
    public string SiteID { get; set; } = string.Empty;
    /// <summary>The logos as serialized LineLogo list, or empty.</summary>
    public string Logos { get; set; } = string.Empty;
    public bool ShowColorDropDown { get; set; } = true;
    public bool ShowSave { get; set; } = true;

    public string Material => MaterialColor.Length >= 8 ? MaterialColor[..8] : MaterialColor;
    public string ColorCode => MaterialColor.Length >= 8 ? MaterialColor[8..] : string.Empty;
}

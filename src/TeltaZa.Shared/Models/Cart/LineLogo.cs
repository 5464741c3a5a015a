namespace TeltaZa.Shared.Models.Cart;

/// <summary>
/// A logo on a cart or order line: the logo material, its placement (LogoField1) and its color
/// instruction code (LogoField2).
/// </summary>
public class LineLogo
{
    public decimal CartID { get; set; }
    public decimal CartDetailID { get; set; }
    public string MaterialColor { get; set; } = string.Empty;
    public string LogoMaterial { get; set; } = string.Empty;
    public string? LogoField1 { get; set; }
    public string? LogoField2 { get; set; }
    public string? Notes { get; set; }
}

namespace TeltaZa.Shared.Models.AvailabilitySearch;

/// <summary>
/// Sizes of a style that share one price.
/// </summary>
public class StylePriceGroup
{
    public string Style { get; set; } = string.Empty;
    public List<string> Sizes { get; set; } = new();
    public decimal Price { get; set; }
    /// <summary>True for the discounted (sale) price, false for the list price.</summary>
    public bool Discounted { get; set; }
}

namespace TeltaZa.Shared.Models.AvailabilitySearch;

/// <summary>
/// Sizes of a style that share one price.
/// </summary>
public class StylePriceGroup
{
    public string Style { get; set; } = string.Empty;
    public List<string> Sizes { get; set; } = new();
    public decimal Price { get; set; }
}

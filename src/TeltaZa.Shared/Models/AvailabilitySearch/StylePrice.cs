namespace TeltaZa.Shared.Models.AvailabilitySearch;

/// <summary>
/// The price of one size of a style.
/// </summary>
public class StylePrice
{
    public string Style { get; set; } = string.Empty;
    public string Size { get; set; } = string.Empty;
    public decimal Price { get; set; }
    /// <summary>True for the discounted (sale) price, false for the list price.</summary>
    public bool Discounted { get; set; }
}
